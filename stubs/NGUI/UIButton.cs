// Stand-in for NGUI: a button that keeps whether it is enabled and its colours, tints its widget and runs onClick when clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public float duration = 0.2f;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// What NGUI keeps in the collider's enabled flag: whether clicks reach the object.
	internal bool clickable = true;
	bool mInit;
	Color mDefaultColor;

	UIWidget widget { get { return GetComponent<UIWidget>(); } }

	void Init ()
	{
		if (mInit) return;
		mInit = true;
		mDefaultColor = widget != null ? widget.color : Color.white;
	}

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; }
	}

	public bool isEnabled
	{
		get { return enabled && clickable; }
		set
		{
			clickable = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			UpdateColor(value, true);
		}
	}

	// The colour is set at once: there is no fade to watch.
	public void UpdateColor (bool shouldBeEnabled, bool immediate)
	{
		Init();
		if (widget != null) widget.color = shouldBeEnabled ? defaultColor : disabledColor;
	}

	void OnPress (bool isPressed)
	{
		Init();
		if (isEnabled && widget != null) widget.color = isPressed ? pressed : defaultColor;
	}

	void OnClick ()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
