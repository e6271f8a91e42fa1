// Stand-in for UnityEngine's Coroutine, YieldInstruction and WaitForSeconds (the coroutine scheduler; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object waitFor;
		int waitFrame;
		double waitUntil;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		// Runs the routine to its next yield.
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
				Engine.LogException(e);
				Finish();
				return;
			}
			waitFor = routine.Current;
			waitFrame = Time.frameCount;
			if (waitFor is WaitForSeconds w) waitUntil = Time.time + w.seconds;
			else if (waitFor is IEnumerator nested) waitFor = owner.StartCoroutine(nested);
		}

		bool Ready
		{
			get
			{
				if (waitFor is WaitForSeconds) return Time.time >= waitUntil;
				if (waitFor is Coroutine c) return c.done;
				if (waitFor is WWW www) return www.isDone;
				return Time.frameCount > waitFrame;
			}
		}

		void Finish()
		{
			done = true;
			running.Remove(this);
		}

		// One pass after Update: resumes every routine whose wait is over.
		internal static void RunAll()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeCached) c.Finish();
				else if (c.Ready) c.Step();
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running.ToArray())
				if (ReferenceEquals(c.owner, owner)) c.Finish();
		}
	}
}
