// Stand-in for NGUI: a call set up in the inspector (a method of a component, by name) or in code.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback ();

	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	EventDelegate () { }
	public EventDelegate (Callback call) { mCallback = call; }
	public EventDelegate (MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute ()
	{
		if (mCallback != null) { mCallback(); return; }
		if (target == null) return;
		// Parameterless methods only; NGUI's EventDelegate can also pass parameters.
		MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m != null) m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
	}

	public static void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}
