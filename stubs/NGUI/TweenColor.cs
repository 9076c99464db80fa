// Stand-in for NGUI: TweenColor.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = new Color(1f, 1f, 1f, 1f);
    public Color to = new Color(1f, 1f, 1f, 1f);

    private Color mColor = new Color(1f, 1f, 1f, 1f);

    public Color value
    {
        get
        {
            UIWidget widget = GetComponentInChildren<UIWidget>();
            return widget != null ? widget.color : mColor;
        }
        set
        {
            UIWidget widget = GetComponentInChildren<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
            }
            mColor = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float f = 1f - factor;
        value = new Color(from.r * f + to.r * factor, from.g * f + to.g * factor, from.b * f + to.b * factor, from.a * f + to.a * factor);
    }
}
