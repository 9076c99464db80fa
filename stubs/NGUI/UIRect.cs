// Stand-in for NGUI: UIRect.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public UIRect parent
    {
        get
        {
            Transform t = transform.parent;
            while (t != null)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                {
                    return rect;
                }
                t = t.parent;
            }
            return null;
        }
    }

    public abstract float alpha { get; set; }
}
