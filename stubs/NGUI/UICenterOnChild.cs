// Stand-in for NGUI: UICenterOnChild.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    private GameObject mCenteredObject;

    public GameObject centeredObject
    {
        get
        {
            if (mCenteredObject != null && mCenteredObject.activeInHierarchy && mCenteredObject.transform.parent == transform)
            {
                return mCenteredObject;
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
        mCenteredObject = target != null ? target.gameObject : null;
    }
}
