// Stand-in for NGUI: the UI camera's click and drag dispatch; a tap sends OnPress(true), OnPress(false) and OnClick to the object's scripts, a drag OnDrag.
using UnityEngine;

public static class UICamera
{
	// A tap on an active object whose collider (or button) takes clicks.
	public static void Tap (GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider c = go.GetComponent<Collider>();
		if (c != null && !c.enabled) return;
		UIButton b = go.GetComponent<UIButton>();
		if (b != null && !b.clickable) return;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick");
	}

	// A drag by delta over an active object.
	public static void Drag (GameObject go, Vector2 delta)
	{
		if (go != null && go.activeInHierarchy) Notify(go, "OnDrag", delta);
	}

	static void Notify (GameObject go, string message, params object[] args)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			if (mb != null) Engine.Call(mb, message, args);
	}
}
