// Stand-in for NGUI: UITweener.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private bool mForward = true;

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
        // Jumps straight to the end value and stops in one step, unlike NGUI, which eases over
        // duration.
        Finish();
    }

    protected void Update()
    {
        Finish();
    }

    private void Finish()
    {
        OnUpdate(mForward ? 1f : 0f, true);
        enabled = false;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
