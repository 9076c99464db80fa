/*
 * Mirrors the inherited IsActivated state into the Animator's Activated bool. Awake fetches the
 * Animator before OnEnable runs, and OnEnable reapplies the stored state each time the object is
 * switched back on.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatedActivatableObject : ActivatableObject
{
    private const string ACTIVATED = "Activated";

    private Animator _animator;

    public override void Activate()
    {
        IsActivated = true;
        _animator.SetBool(ACTIVATED, true);

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;
        _animator.SetBool(ACTIVATED, false);
    }

    protected void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    protected void OnEnable()
    {
        if (IsActivated)
        {
            Activate();
        }
        else
        {
            DeactivateNow();
        }
    }
}
