/*
 * Adds lookups and walks over Unity's object hierarchy. Null tests compare raw references, and
 * component helpers return what they find or null. The descendant collectors recurse through
 * Transform children, so each child comes before its own subtree, and that subtree before the next
 * sibling. Parent searches go upward through transform.parent instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class GameObjectExtension{

	/// <summary>
	/// The cast to object skips UnityEngine.Object's overloaded equality, so only the C# reference
	/// is tested. A destroyed object that is still referenced reads as not null.
	/// </summary>
	public static bool isNotNull(this UnityEngine.Object go){
		return null != (object)go;
	}

	public static bool isNull(this UnityEngine.Object go){
		return null == (object)go;
	}

	public static T addOrGetComponent<T>(this GameObject go) where T:Component{
		T comp = go.GetComponent<T>();
		if (comp == null){
			return go.AddComponent<T>();
		}
		return comp;
    }

    /// <summary>
    /// Looks only at the object and its direct parent, never further up. FindInParents walks the
    /// whole chain.
    /// </summary>
    public static T getComponentInSelfOrParent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            if (go.transform.parent == null)
            {
                return null;
            }
            return go.transform.parent.GetComponent<T>();
        }
        return comp;
    }

    public static bool tryGetComponent<T>(this Component go, out T component) where T:Component{
        component = go.GetComponent<T>();
        return component != null;
    }

	public static bool tryGetComponent<T>(this GameObject go, out T component) where T:Component{
		component = go.GetComponent<T>();
		return component != null;
	}
	 
	/// <summary>
	/// Returns an empty array for a childless object. Grandchildren are gathered by recursion on
	/// each child that has children.
	/// </summary>
	public static GameObject[] GetAllDescendants(this GameObject go){
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < go.transform.childCount; i++){
			Transform child = go.transform.GetChild(i);
			list.Add(child.gameObject);
			if (child.childCount > 0){
				list.AddRange(GetAllDescendants(child.gameObject));
			}
		}
		return list.ToArray();
	}



	public static void setLayerRecursive(this GameObject go, int layer){
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; i++){
			setLayerRecursive(go.transform.GetChild(i).gameObject, layer);	
		}
	}

	/// <summary>
	/// A matching child is added, and its subtree is still searched, so tagged transforms nested
	/// under tagged ones are all returned.
	/// </summary>
	public static List<Transform> getChildWithTag(this Transform t, string tag){
		List<Transform> ret = new List<Transform>();
		for (int i = 0; i < t.childCount; i++){
			Transform child = t.GetChild(i);
			if (child.CompareTag(tag)){
				ret.Add(child);
			}
			if (child.childCount > 0){
				ret.AddRange(getChildWithTag(child, tag));
			}
		}
		return ret;
	}

	/// <summary>
	/// Descent stops at any child that has a T, so a T nested below another T is not collected.
	/// Only children without one are searched further.
	/// </summary>
	public static List<T> getFirstGenDescendantComponents<T>(this GameObject go) where T:Component{
		List<T> ret = new List<T>();
		foreach (Transform t in go.transform){
			T comp = t.GetComponent<T>();
			if (comp != null){
				ret.Add(comp);
			}
			else {
				ret.AddRange(getFirstGenDescendantComponents<T>(t.gameObject));
			}
		}	
		return ret;
	}

	public static List<GameObject> GetChildren(this GameObject go) {
		List<GameObject> children = new List<GameObject>();
		Transform tf = go.transform;
		for(int i = 0; i < tf.childCount; i++)
        {
			children.Add(tf.GetChild(i).gameObject);
        }
		return children;
	}
	
	public static List<Transform> GetAllDescendants(this Transform t){
		List<Transform> retList = new List<Transform>();
		for (int i = 0; i < t.childCount ; i++) {
			retList.Add(t.GetChild(i));
			if (t.GetChild(i).childCount > 0){
				retList.AddRange(GetAllDescendants(t.GetChild(i)));
			}
		}
		return retList;
	}
	
	public static void CopyPasteTransform(this GameObject copyFrom, GameObject pasteTo, bool copyLayer = true){
		copyFrom.transform.CopyPasteTransform(pasteTo.transform, copyLayer);
	}
	
	/// <summary>
	/// Reparenting comes first so the local values that follow are read in copyFrom's parent space.
	/// This gives pasteTo the same placement.
	/// </summary>
	public static void CopyPasteTransform(this Transform copyFrom, Transform pasteTo, bool copyLayer = true){
		if (copyLayer) pasteTo.gameObject.layer = copyFrom.gameObject.layer;
		pasteTo.parent = copyFrom.parent;
		pasteTo.localPosition = copyFrom.localPosition;
		pasteTo.localRotation = copyFrom.localRotation;
		pasteTo.localScale = copyFrom.localScale;
		pasteTo.localEulerAngles = copyFrom.localEulerAngles;
	}

	/// <summary>
	/// The first T on t or up its parents, or null.
	/// </summary>
	public static T FindInParents<T>(this Transform t) where T : Component{
		for (; t != null; t = t.parent){
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// A transform is never its own descendant. With a null ancestor, the walk reaches the root and
	/// returns false.
	/// </summary>
	public static bool isDescendantOf(this Transform descendant, Transform ancestor){
		if (descendant.parent == null)
			return false;
		if (descendant.parent == ancestor)
			return true;
		return descendant.parent.isDescendantOf(ancestor);
	}
}
