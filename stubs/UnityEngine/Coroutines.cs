// Stand-in for the Unity engine: coroutines and what they may wait for; not Unity.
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

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool stopped;
		internal bool done;
		internal bool running;
		internal int wait;
		internal int frame;
		internal int pass;
		internal double until;
		internal object waitOn;

		internal Coroutine()
		{
		}

		// The compiler names an iterator's class "<Method>d__N".
		internal string MethodName
		{
			get
			{
				string n = routine.GetType().Name;
				int open = n.IndexOf('<');
				int close = n.IndexOf('>');
				return open >= 0 && close > open ? n.Substring(open + 1, close - open - 1) : n;
			}
		}
	}

	internal static partial class Engine
	{
		private const int NextFrame = 0;
		private const int Seconds = 1;
		private const int EndOfFrame = 2;
		private const int Web = 3;

		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static int passCount;

		// Runs at once up to the first yield, as Unity does.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.destroyed || owner.dying || !owner.gameObject.IsActiveLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			owner.routines.Add(co);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co.done)
			{
				return;
			}
			co.stopped = true;
			// One that stops itself goes on to its next yield and ends there.
			if (!co.running)
			{
				Finish(co);
			}
		}

		internal static void StopAll(MonoBehaviour b)
		{
			if (b.routines.Count == 0)
			{
				return;
			}
			foreach (Coroutine co in b.routines.ToArray())
			{
				Stop(co);
			}
		}

		private static void Finish(Coroutine co)
		{
			if (co.done)
			{
				return;
			}
			co.done = true;
			coroutines.Remove(co);
			co.owner.routines.Remove(co);
		}

		private static void Step(Coroutine co)
		{
			co.pass = passCount;
			bool more;
			co.running = true;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			co.running = false;
			if (co.stopped || !more)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.frame = frameCount;
			co.waitOn = y;
			if (y is WaitForSeconds w)
			{
				co.wait = Seconds;
				co.until = time + w.seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				co.wait = EndOfFrame;
			}
			else if (y is WWW)
			{
				co.wait = Web;
			}
			else
			{
				co.wait = NextFrame;
			}
		}

		// One pass over the waiting coroutines: the frame's (null, seconds, WWW) or, with
		// endOfFrame, those waiting for the end of the frame. None runs twice in a pass.
		internal static void RunCoroutines(bool endOfFrame)
		{
			passCount++;
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.running || co.pass == passCount)
				{
					continue;
				}
				bool ready;
				if (co.wait == EndOfFrame || endOfFrame)
				{
					ready = co.wait == EndOfFrame && endOfFrame;
				}
				else if (co.frame >= frameCount)
				{
					ready = false;
				}
				else if (co.wait == Seconds)
				{
					ready = time + 1e-5 >= co.until;
				}
				else
				{
					if (co.wait == Web)
					{
						((WWW)co.waitOn).WaitDone();
					}
					ready = true;
				}
				if (ready)
				{
					Step(co);
				}
			}
		}
	}
}
