// Stand-in for the Unity engine: the base of game scripts; the frame loop finds their messages (Awake, Start, Update...) by name.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, startQueued, started;
		internal int epoch;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }

		public static void print(object message) { Debug.Log(message); }
	}
}
