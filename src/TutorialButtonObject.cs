/*
 * Makes a button a tutorial step. Activate adds a configured GlowingEffect to every child
 * MeshRenderer. It then polls each physics step until the AnimatedActivatableObject on this object
 * reports IsActivated, and then raises OnStepCompleted. Deactivate disables the glows, destroys
 * them half a second later and removes this component.
 */
using System.Collections;
using UnityEngine;

public class TutorialButtonObject : TutorialElementBase 
{
    public float _frequency = 0.0f;
    public float _maxGlow = 0.0f;
    public float _minGlow = 0.0f;
    public Color32 _glowColor;

    #region Methods
	public override void Activate()
    {
        foreach(MeshRenderer rend in GetComponentsInChildren<MeshRenderer>())
        {
            GlowingEffect glow = rend.gameObject.AddComponent<GlowingEffect>();

            glow._frequency = _frequency;
            glow._glowColor = _glowColor;
            glow._minGlow = _minGlow;
            glow._maxGlow = _maxGlow;
            glow.Initialize();
        }

        StartCoroutine(ButtonPress());
	}

    public override void Deactivate()
    {
        foreach(MeshRenderer rend in GetComponentsInChildren<MeshRenderer>())
        {
            // Disabling stops the glow at once, before the delayed Destroy.
            rend.gameObject.GetComponent<GlowingEffect>().enabled = false;
            Destroy(rend.gameObject.GetComponent<GlowingEffect>(), 0.5f);
        }

        Destroy(gameObject.GetComponent<TutorialButtonObject>());
    }

    public override void TutorialStepComplete()
    {
        if (OnStepCompleted != null)
        {
            OnStepCompleted();
        }
    }

    IEnumerator ButtonPress()
    {
        // Looked up again each step; the coroutine finishes only once IsActivated is true.
        while(!GetComponent<AnimatedActivatableObject>().IsActivated)
        {
            yield return new WaitForFixedUpdate();
        }

        TutorialStepComplete();
    }
    #endregion
}
