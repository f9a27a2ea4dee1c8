/*
 * Looks up descendants by name and assigns the found GameObject or component to a ref field,
 * logging a warning and leaving the field unchanged when nothing matches.
 */
using UnityEngine;

public static class Binding
{
	public static void BindGameObject(Component me, ref GameObject obj, string name) {
		Transform transform = FindTransformRecursive(me, name);
		if (transform != null) {
			obj = transform.gameObject;
			return;
		}
		
		Debug.LogWarning(string.Format(
			"Could not bind GameObject `{0}` in component `{1}`!", 
			name, me.name));
	}
	
	public static void BindComponent<T>(Component me, ref T obj, string name = "") where T : Component {
		Transform transform;
		// A null or empty name, or the caller's own name, means the component is taken from the
		// caller's own transform.
		if (name == null || me.name == name || name == string.Empty) {
			transform = me.transform;
		} else {
			transform = FindTransformRecursive(me, name);	
		}
		
		if (transform != null) {
			T component = transform.GetComponent<T>();
			if (component != null) {
				obj = component;
				return;
			}				
			
			Debug.LogWarning(string.Format(
				"Could not bind component `{0}` of type `{1}` in component `{2}`! " +
				"Transform does not contain required component type.", 
				name, typeof(T), me.name));
			return;
		}		
		
		Debug.LogWarning(string.Format(
			"Could not bind component `{0}` of type `{1}` in component `{2}`! " +
			"Transform not found.", 
			name, typeof(T), me.name));
	}
	
	/// <summary>
	/// Depth-first: tests the direct children of me by name, then recurses into each child in order
	/// and returns the first match; me itself is never compared.
	/// </summary>
	public static Transform FindTransformRecursive(Component me, string name) {
		Transform transform = me.transform;
		
		Transform childMatch = transform.FindChild(name);		
		if (childMatch != null) {
			return childMatch;
		}
		
		foreach (Transform child in transform) {
			Transform match = FindTransformRecursive(child, name);
			if (match != null) {
				return match;
			}
		}
		
		return null;
	}
}
