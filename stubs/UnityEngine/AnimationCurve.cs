// Stand-in for the Unity engine: a curve through keyframes, evaluated by Hermite interpolation.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		internal float time, value, inTangent, outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] keys;

		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0;
			// End values hold outside the keys, as Unity's default does; this stub lacks Unity's
			// looping wrap modes.
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time >= b.time)
					continue;
				float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
