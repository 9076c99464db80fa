/*
 * Makes an enemy a tutorial step. Activate puts a configured GlowingEffect on every child
 * SkinnedMeshRenderer. It then starts a coroutine that waits each physics step while this object's
 * EnemyHitPoints reports IsAlive, and raises OnStepCompleted once the enemy is dead. Deactivate
 * switches the glows off, destroys them after 0.5 seconds and removes this component.
 */
using System.Collections;
using UnityEngine;

public class TutorialEnemy : TutorialElementBase
{
    #region Variables
    public float _frequency = 0.0f;
    public float _maxGlow = 0.0f;
    public float _minGlow = 0.0f;
    public Color32 _glowColor;
    #endregion Variables

    #region Methods
	public override void Activate()
    {
        foreach(SkinnedMeshRenderer rend in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            GlowingEffect glow = rend.gameObject.AddComponent<GlowingEffect>();

            glow._frequency = _frequency;
            glow._glowColor = _glowColor;
            glow._minGlow = _minGlow;
            glow._maxGlow = _maxGlow;
            glow.Initialize();
        }

        StartCoroutine(EnemyDie());
	}

    public override void Deactivate()
    {
        foreach(SkinnedMeshRenderer rend in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            rend.gameObject.GetComponent<GlowingEffect>().enabled = false;
            // The glow is already disabled, so the delay only postpones removing it.
            Destroy(rend.gameObject.GetComponent<GlowingEffect>(), 0.5f);
        }

        Destroy(gameObject.GetComponent<TutorialEnemy>());
    }

    public override void TutorialStepComplete()
    {
        if (OnStepCompleted != null)
        {
            OnStepCompleted();
        }
    }

    IEnumerator EnemyDie()
    {
        // Checked once per FixedUpdate; the step completes on the first check that finds the enemy
        // dead.
        while(GetComponent<EnemyHitPoints>().IsAlive)
        {
            yield return new WaitForFixedUpdate();
        }

        TutorialStepComplete();
    }
    #endregion Methods
}
