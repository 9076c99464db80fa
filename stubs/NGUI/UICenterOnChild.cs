// Stand-in for NGUI: UICenterOnChild.
// centeredObject is the item that CenterOn was last given while it is active, else the first active child.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    private Transform _target;

    public GameObject centeredObject
    {
        get
        {
            if (_target != null && _target.gameObject.activeInHierarchy)
            {
                return _target.gameObject;
            }
            Transform t = transform;
            for (int i = 0; i < t.childCount; ++i)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                {
                    return child.gameObject;
                }
            }
            return null;
        }
    }

    public void CenterOn(Transform target)
    {
        _target = target;
    }
}
