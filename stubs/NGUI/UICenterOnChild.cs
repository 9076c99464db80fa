// Stand-in for NGUI: UICenterOnChild.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject
    {
        get
        {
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
}
