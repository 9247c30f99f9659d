// Stand-in for the Unity engine: coroutines and what they wait for (a frame, seconds of scaled time, the frame's end, another routine, a load).
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int epoch, frame;
		internal bool done, atEnd;
		internal double until = -1;
		internal object wait;
		internal Coroutine parent;

		internal void Step()
		{
			try
			{
				if (!routine.MoveNext())
				{
					Finish();
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish();
				return;
			}
			object y = routine.Current;
			wait = null;
			until = -1;
			atEnd = y is WaitForEndOfFrame;
			frame = Time.frameCount + (atEnd && !Engine.endOfFrame ? 0 : 1);
			if (y is WaitForSeconds)
				until = Time.timeD + ((WaitForSeconds)y).seconds - 1e-6;
			else if (y is IEnumerator)
				wait = Engine.StartRoutine(owner, (IEnumerator)y);
			else if (y is Coroutine || y is AsyncOperation || y is WWW)
				wait = y;
			if (wait is Coroutine)
				((Coroutine)wait).parent = this;
		}

		// A routine waiting for this one goes on at once.
		void Finish()
		{
			done = true;
			if (parent != null && parent.wait == this && !parent.done && !parent.owner.destroyed && parent.owner.epoch == parent.epoch)
				parent.Step();
		}

		internal bool Ready(bool endPhase)
		{
			if (atEnd != endPhase || Time.frameCount < frame)
				return false;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			if (wait is WWW)
				return ((WWW)wait).isDone;
			return Time.timeD >= until;
		}
	}
}
