// Stand-in for Unity's AnimationCurve: keys sorted by time, evaluated linearly and clamped at the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		readonly List<Keyframe> k = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { }

		public Keyframe[] keys
		{
			get { return k.ToArray(); }
			set { k.Clear(); if (value != null) foreach (Keyframe f in value) AddKey(f); }
		}
		public int length { get { return k.Count; } }

		// Returns the new key's index, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < k.Count && k[i].time < key.time) i++;
			if (i < k.Count && k[i].time == key.time) return -1;
			k.Insert(i, key);
			return i;
		}

		public float Evaluate(float time)
		{
			if (k.Count == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			for (int i = 1; i < k.Count; i++)
				if (time <= k[i].time)
					return Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
			return k[k.Count - 1].value;
		}
	}
}
