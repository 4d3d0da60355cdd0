// Stand-in for Unity's coroutine types: YieldInstruction, WaitForSeconds (game time), Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		readonly string name;
		bool done;
		int frame;
		double wakeAt;
		object waitOn;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string name) { this.owner = owner; this.routine = routine; this.name = name; }

		// Runs the routine up to its first yield now, as Unity does; the rest runs after Update in later frames.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null || owner.destroyed) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, name);
			all.Add(c);
			c.Advance();
			return c;
		}

		// Stops the owner's coroutines started under name, or all of them when name is null.
		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in all)
				if (ReferenceEquals(c.owner, owner) && (name == null || c.name == name)) c.done = true;
		}

		internal static void RunFrame()
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) c.done = true;
				if (c.done || c.frame == Time.frameCount || Time.t + 1e-6 < c.wakeAt) continue;
				if (c.waitOn is Coroutine && !((Coroutine)c.waitOn).done || c.waitOn is AsyncOperation && !((AsyncOperation)c.waitOn).isDone) continue;
				c.Advance();
			}
			all.RemoveAll(c => c.done);
		}

		void Advance()
		{
			frame = Time.frameCount;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { done = true; return; }
			object y = routine.Current;
			wakeAt = y is WaitForSeconds ? Time.t + ((WaitForSeconds)y).seconds : 0;
			waitOn = y;
		}
	}
}
