/*
 * Drives single components through SendMessage and host frame steps, with no booted game. An
 * auto-deactivating door turns itself off after its delay, and a torch put out and re-enabled
 * relights in its own colour. A bandage end point sticks only to colliders on layers in its mask.
 */
using UnityEngine;
using Xunit;

public class EngineDrivenTests : GameTest
{
    [Fact]
    public void AutoDeactivatingObjectSwitchesOffAfterItsDelay()
    {
        GameObject gameObject = new GameObject("Door");
        // The object stays inactive until the delay and flag are set, so its components start with
        // them in place.
        gameObject.SetActive(false);
        gameObject.AddComponent<BoxCollider>();
        ActivatableInvisibleObject door = gameObject.AddComponent<ActivatableInvisibleObject>();
        door._autoDeactivate = true;
        door._deactivationDelay = 0.5f;
        gameObject.SetActive(true);

        door.Activate();
        // The 0.5 s delay ends between the 20th and the 30th step, so the door is still on after
        // 20 steps and off by 30.
        Host.Step(20);
        Assert.True(door.IsActivated);

        Host.Step(10);
        Assert.False(door.IsActivated);
    }

    [Fact]
    public void TorchPutOutAndReEnabledLightsInItsOwnColour()
    {
        Color flame = new Color(1f, 0.5f, 0f, 1f);
        GameObject torch = new GameObject("Torch");
        torch.SetActive(false);
        Light light = Child(torch, "Flame", typeof(ParticleSystem), typeof(Light)).GetComponent<Light>();
        ClickSound(torch);
        torch.AddComponent<DynamicTorch>()._torchColour = flame;
        torch.SetActive(true);
        Host.Step(5);
        torch.SetActive(false);
        torch.SetActive(true);
        Assert.True(Host.RunUntil(() => !light.enabled, 2000));

        torch.SetActive(false);
        torch.SetActive(true);
        Host.Step(5);
        torch.GetComponent<DynamicTorch>().Activate();
        Assert.True(Host.RunUntil(() => light.color == flame, 2000));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void BandageEndPointSticksOnlyToItsLayers()
    {
        BandageEndPoint endPoint = new GameObject("EndPoint").AddComponent<BandageEndPoint>();
        // Only the Poles layer's bit is set, so the wall, left on the default layer, is ignored
        // and the pole is reported.
        endPoint._sticksTo = 1 << LayerMask.NameToLayer("Poles");
        GameObject stuckTo = null;
        endPoint.OnStickBandage = (point, target) => stuckTo = target;
        GameObject wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>();
        GameObject pole = new GameObject("Pole");
        pole.layer = LayerMask.NameToLayer("Poles");
        pole.AddComponent<BoxCollider>();

        endPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(wall.collider));
        Assert.Null(stuckTo);

        endPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(pole.collider));
        Assert.Same(pole, stuckTo);
    }
}
