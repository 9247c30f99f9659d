// Stand-in for the Unity engine: named clips that play for their length on scaled time; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	[Serializable]
	public class AnimationState
	{
		internal string name;
		internal AnimationClip clip;
		public float speed = 1, time;
		internal bool playing;

		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		List<string> queued = new List<string>();

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		public bool isPlaying { get { return states.Exists(s => s.playing); } }

		// The host gives an Animation its clips.
		public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState s in states)
				if (s != state)
					Rewind(s);
			queued.Clear();
			state.playing = true;
			return true;
		}

		// Plays once the ones playing now have finished.
		public void PlayQueued(string animation)
		{
			// Unity's PlayQueued returns the AnimationState it queues; this stub returns nothing
			// and queues only the name, so the same state can be queued more than once.
			if (isPlaying)
				queued.Add(animation);
			else
				Play(animation);
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public void Stop()
		{
			states.ForEach(Rewind);
			queued.Clear();
		}

		static void Rewind(AnimationState s)
		{
			s.playing = false;
			s.time = 0;
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.playing)
					continue;
				s.time += dt * s.speed;
				if (s.speed >= 0 ? s.time >= s.length : s.time <= 0)
					Rewind(s);
			}
			if (!isPlaying && queued.Count > 0)
			{
				Play(queued[0]);
				queued.RemoveAt(0);
			}
		}
	}
}
