/*
 * Extension helpers for Unity objects: 2D/3D vector conversion, a downward-ray ground test for
 * rigidbodies, name and tag searches over a GameObject's hierarchy, and component lookups that can
 * include inactive objects. The sibling lookups take the transform's parent and pass it to the
 * child lookups. Every hierarchy search here goes through GetComponentsInChildren, which visits
 * the starting object itself as well as all of its descendants.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Extentions
{

    public static Vector3 ToVector3(this Vector2 obj)
    {
        // The z component is always set to 0, so a 2D point lands on the z = 0 plane.
        return new Vector3(obj.x, obj.y, 0);
    }

    public static Vector2 ToVector2(this Vector3 obj)
    {
        // Drops z; converting back with ToVector3 gives z = 0, not the original depth.
        return new Vector2(obj.x, obj.y);
    }

    public static bool IsGrounded(this Rigidbody obj)
    {
        var collider = obj.collider;
        Vector3 halfHeight = collider.bounds.extents;
        float extraDistance = 0.1f;
        // Casts from the collider's bounds centre straight down for half the bounds height plus
        // 0.1; for a collider 1 unit tall the ray is 0.5 + 0.1 = 0.6 long, so ground counts only
        // within 0.1 below the bottom of the bounds.
        return Physics.Raycast(collider.bounds.center, -Vector3.up, halfHeight.y + extraDistance);
    }

    public static GameObject FindChild(this GameObject obj, string name)
    {
        // GetComponentsInChildren with no argument skips inactive objects and includes obj itself,
        // so obj is returned when its own name matches; the first match in hierarchy order wins,
        // and null means no match.
        List<Transform> allChildren = new List<Transform>(obj.GetComponentsInChildren<Transform>());
        foreach (var item in allChildren)
        {
            if (item.name == name)
            {
                return item.gameObject;
            }
        }

        return null;
    }

    public static GameObject FindChildByTag(this GameObject obj, string tag)
    {
        List<Transform> allChildren = new List<Transform>(obj.GetComponentsInChildren<Transform>());
        foreach (var item in allChildren)
        {
            if (item.tag == tag)
            {
                return item.gameObject;
            }
        }
        return null;
    }

    public static GameObject[] FindChildrenByTag(this GameObject obj, string tag)
    {
        List<GameObject> tagObjList = new List<GameObject>();
        List<Transform> allChildren = new List<Transform>(obj.GetComponentsInChildren<Transform>());
        foreach (var item in allChildren)
        {
            if (item.tag == tag)
            {
                tagObjList.Add(item.gameObject);
            }
        }
        // Returns an empty array, not null, when nothing in the hierarchy carries the tag.
        return tagObjList.ToArray();
    }

    public static T GetComponentInChildren<T>(this GameObject gameObject, bool includeInactive) where T : Component
    {
        if (includeInactive == false)
        {
            // Instance methods take precedence over extension methods, so this calls Unity's own
            // GetComponentInChildren and searches only active objects.
            return gameObject.GetComponentInChildren<T>();
        }
        else
        {
            // With includeInactive true, inactive descendants are searched too, and the first
            // element of the result is returned, or null when the array is empty.
            T[] componentArray = gameObject.GetComponentsInChildren<T>(true);
            if (componentArray.Length > 0)
            {
                return gameObject.GetComponentsInChildren<T>(true)[0];
            }
            else
            {
                return null;
            }
        }
    }

    public static T GetComponentInSiblings<T>(this GameObject gameObject, bool includeInactive) where T : Component
    {
        return GetComponentInSiblings<T>(gameObject.transform, includeInactive);
    }

    public static T[] GetComponentsInSiblings<T>(this GameObject gameObject,  bool includeInactive) where T : Component
    {
        return GetComponentsInSiblings<T>(gameObject.transform, includeInactive);
    }

    public static T GetComponentInChildren<T>(this Transform transform, bool includeInactive) where T : Component
    {
        if (includeInactive == false)
        {
            return transform.GetComponentInChildren<T>();
        }
        else
        {
            T[] componentArray = transform.GetComponentsInChildren<T>(true);
            if (componentArray.Length > 0)
            {
                return transform.GetComponentsInChildren<T>(true)[0];
            }
            else
            {
                return null;
            }
        }
    }

    public static T GetComponentInSiblings<T>(this Transform transform, bool includeInactive) where T : Component
    {
        Transform parent = transform.parent;
        if (parent == null)
        {
            return null;
        }
        // Calls this class's Transform overload on the parent, so the search covers the parent,
        // this object and all their descendants, not only direct siblings.
        return GetComponentInChildren<T>(parent, includeInactive);
    }

    public static T[] GetComponentsInSiblings<T>(this Transform transform, bool includeInactive) where T : Component
    {
        Transform parent = transform.parent;
        if (parent == null)
        {
            return null;
        }
        // The array can hold components on the parent and on this object itself as well as on
        // deeper descendants; a root transform yields null rather than an empty array.
        return parent.GetComponentsInChildren<T>(includeInactive);
    }
    public static T GetComponentInChildren<T>(this Component component, bool includeInactive) where T : Component
    {
        if (includeInactive == false)
        {
            return component.GetComponentInChildren<T>();
        }
        else
        {
            T[] componentArray = component.GetComponentsInChildren<T>(true);
            if (componentArray.Length > 0)
            {
                return component.GetComponentsInChildren<T>(true)[0];
            }
            else
            {
                return null;
            }
        }
    }

    public static T GetComponentInSiblings<T>(this Component component, bool includeInactive) where T : Component
    {
        Transform parent = component.transform.parent;
        if (parent == null)
        {
            return null;
        }
        return GetComponentInChildren<T>(parent, includeInactive);
    }

    public static T[] GetComponentsInSiblings<T>(this Component component, bool includeInactive) where T : Component
    {
        Transform parent = component.transform.parent;
        if (parent == null)
        {
            return null;
        }
        return parent.GetComponentsInChildren<T>(includeInactive);
    }
}
