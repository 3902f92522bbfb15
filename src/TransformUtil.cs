/*
 * Extension helpers on Transform: find children by name and add a component on demand, create a
 * child carrying a component, and switch every 3D and 2D collider under a transform on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TransformUtil
{
	public static T findChild<T> (this Transform trans, string name, bool addComponent = false) where T : Component
	{
		// Returns null when no direct child has this name, even with addComponent set, so a
		// component is only added to a child that exists.
		Transform childTrans = trans.FindChild (name);
		if (childTrans == null) {
			return null;
		}
		T component = childTrans.GetComponent<T> ();
		if (component == null && addComponent) {
			component = childTrans.addComponent<T> ();
		}
		return component;
	}

	public static T[] findChilds<T> (this Transform trans, string name, bool addComponent = false) where T : Component
	{
		List <T> components = new List<T > ();
		int childCount = trans.childCount;
		for (int i = 0; i < childCount; i++) {
			Transform childTrans = trans.GetChild (i);
			// Only direct children are scanned, in child order. A matching child without T adds a
			// null entry unless addComponent is set.
			if (childTrans.name.Equals (name)) {
				T component = childTrans.GetComponent<T> ();
				if (!component && addComponent) {
					component = childTrans.addComponent<T> ();
				}
				components.Add (component);
			}
		}
		return components.ToArray ();
	}

	public static T addComponent<T> (this Transform trans) where T : Component
	{
		return trans.gameObject.AddComponent<T> ();
	}

	public static T addChild<T> (this Transform trans, string name, Vector3 position) where T : Component
	{
		GameObject go = new GameObject ();
		go.name = name;
		// SetParent keeps world values by default, so the local position and scale are set
		// afterwards.
		go.transform.SetParent (trans);
		go.transform.localPosition = position;
		go.transform.localScale = Vector3.one;
		return go.AddComponent<T> ();
	}

	public static void enableCollider (this Transform trans)
	{
		// GetComponentsInChildren includes this transform itself but skips inactive objects, so
		// colliders on inactive children keep their state.
		Collider[] cs = trans.GetComponentsInChildren<Collider> ();
		foreach (var c in cs) {
			c.enabled = true;
		}

		Collider2D[] c2ds = trans.GetComponentsInChildren<Collider2D> ();
		foreach (var c2d in c2ds) {
			c2d.enabled = true;
		}
	}

	public static void disableCollider (this Transform trans)
	{
		Collider[] cs = trans.GetComponentsInChildren<Collider> ();
		foreach (var c in cs) {
			c.enabled = false;
		}

		Collider2D[] c2ds = trans.GetComponentsInChildren<Collider2D> ();
		foreach (var c2d in c2ds) {
			c2d.enabled = false;
		}
	}
}
