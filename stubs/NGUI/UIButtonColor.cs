// Stand-in for NGUI: UIButtonColor.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    private bool mInitDone;
    private Color mDefaultColor;
    private bool mIsEnabled = true;

    public Color defaultColor
    {
        get
        {
            OnInit();
            return mDefaultColor;
        }
        set
        {
            OnInit();
            mDefaultColor = value;
            UpdateColor();
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            OnInit();
            mIsEnabled = value;
            UpdateColor();
        }
    }

    private void OnInit()
    {
        if (mInitDone)
        {
            return;
        }
        mInitDone = true;
        UIWidget widget = GetComponent<UIWidget>();
        mDefaultColor = widget != null ? widget.color : new Color(1f, 1f, 1f, 1f);
    }

    private void UpdateColor()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = mIsEnabled ? mDefaultColor : disabledColor;
        }
    }
}
