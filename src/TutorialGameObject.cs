/*
 * Makes a single object a tutorial step. Activate adds a configured GlowingEffect to the object
 * itself. The step completes whenever something on the "Bandages" layer collides with it.
 * Deactivate disables the glow, destroys it after 0.5 seconds and removes this component.
 */
using UnityEngine;

public class TutorialGameObject : TutorialElementBase 
{
    public float _frequency = 0.0f;
    public float _maxGlow = 0.0f;
    public float _minGlow = 0.0f;
    public Color32 _glowColor;

    #region Methods
	public override void Activate()
    {
        GlowingEffect glow = gameObject.AddComponent<GlowingEffect>();

        glow._frequency = _frequency;
        glow._glowColor = _glowColor;
        glow._minGlow = _minGlow;
        glow._maxGlow = _maxGlow;
        glow.Initialize();
	}

    public override void Deactivate()
    {
        GetComponent<GlowingEffect>().enabled = false;
        Destroy(gameObject.GetComponent<GlowingEffect>(), 0.5f);
        Destroy(gameObject.GetComponent<TutorialGameObject>());
    }

    protected void OnCollisionEnter(Collision collision)
    {
        // The layer index is looked up by name on every collision.
        if(collision.gameObject.layer == LayerMask.NameToLayer("Bandages"))
        {
            TutorialStepComplete();
        }
    }

    public override void TutorialStepComplete()
    {
        if(OnStepCompleted != null)
        {
            OnStepCompleted();
        }
    }
    #endregion
}
