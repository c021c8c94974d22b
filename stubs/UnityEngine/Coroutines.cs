// Stand-in for the Unity engine (UnityEngine): coroutines and what they wait on. A coroutine runs at once up
// to its first yield; then the frame loop resumes it: `null` the next frame, WaitForSeconds after that much
// scaled time, WaitForEndOfFrame at the end of the frame, a Coroutine or IEnumerator when that one finishes,
// an AsyncOperation or WWW when it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			Coroutine,
			Done
		}

		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal readonly string _methodName;
		internal bool _finished;
		internal bool _stopped;
		internal Wait _wait;
		internal int _waitFrame;
		internal int _waitPass;
		internal float _resumeTime;
		internal Coroutine _waitingOn;
		internal IDone _waitingFor;
		internal readonly List<Coroutine> _waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_routine = routine;
			_methodName = methodName;
		}

		internal bool Over { get { return _finished || _stopped; } }
	}

	/// <summary>Something a coroutine can wait on until it is done (AsyncOperation, WWW).</summary>
	internal interface IDone
	{
		bool Done { get; }
	}

	public class AsyncOperation : YieldInstruction, IDone
	{
		internal int _framesLeft;
		internal bool _isDone;

		public bool isDone { get { return _isDone; } }

		bool IDone.Done { get { return _isDone; } }
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>Runs the coroutines of all behaviours.</summary>
	internal static class CoroutineScheduler
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();
		static int s_pass;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null.");
				return null;
			}
			if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_running.ToArray())
			{
				if (c._owner == (object)owner && !c.Over && match(c))
				{
					c._stopped = true;
				}
			}
			s_running.RemoveAll(c => c.Over);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			Stop(owner, c => true);
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits on.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.Over)
			{
				bool more;
				try
				{
					more = c._routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (c.Over)
				{
					return;
				}
				if (!more)
				{
					Finish(c);
					return;
				}
				if (!SetWait(c, c._routine.Current))
				{
					return;
				}
			}
		}

		/// <summary>Records the wait; true when the coroutine can go on at once.</summary>
		static bool SetWait(Coroutine c, object yielded)
		{
			c._waitFrame = Time.frameCount;
			c._waitPass = s_pass;
			c._waitingOn = null;
			c._waitingFor = null;
			if (yielded is IEnumerator)
			{
				Coroutine nested = Start(c._owner, (IEnumerator)yielded, null);
				if (c.Over)
				{
					return false;
				}
				yielded = nested;
			}
			if (yielded is WaitForSeconds)
			{
				c._wait = Coroutine.Wait.Seconds;
				c._resumeTime = Time.time + ((WaitForSeconds)yielded)._seconds;
			}
			else if (yielded is WaitForEndOfFrame)
			{
				c._wait = Coroutine.Wait.EndOfFrame;
			}
			else if (yielded is Coroutine)
			{
				Coroutine other = (Coroutine)yielded;
				if (other._finished)
				{
					return true;
				}
				c._wait = Coroutine.Wait.Coroutine;
				c._waitingOn = other;
				other._waiters.Add(c);
			}
			else if (yielded is IDone)
			{
				c._wait = Coroutine.Wait.Done;
				c._waitingFor = (IDone)yielded;
			}
			else
			{
				c._wait = Coroutine.Wait.NextFrame;
			}
			return false;
		}

		static void Finish(Coroutine c)
		{
			c._finished = true;
			s_running.Remove(c);
			foreach (Coroutine waiter in c._waiters.ToArray())
			{
				if (!waiter.Over && waiter._waitingOn == c)
				{
					waiter._waitingOn = null;
					Advance(waiter);
				}
			}
			c._waiters.Clear();
		}

		/// <summary>After Update: resumes what waits on the next frame, on time or on an operation.</summary>
		internal static void RunFrame()
		{
			int pass = ++s_pass;
			int frame = Time.frameCount;
			foreach (Coroutine c in s_running.ToArray())
			{
				if (c.Over || c._waitPass >= pass || c._waitFrame >= frame)
				{
					continue;
				}
				bool due;
				switch (c._wait)
				{
					case Coroutine.Wait.NextFrame:
						due = true;
						break;
					case Coroutine.Wait.Seconds:
						due = Time.time >= c._resumeTime;
						break;
					case Coroutine.Wait.Done:
						due = c._waitingFor.Done;
						break;
					default:
						due = false;
						break;
				}
				if (due)
				{
					Advance(c);
				}
			}
		}

		/// <summary>At the end of the frame: resumes what waits on WaitForEndOfFrame.</summary>
		internal static void RunEndOfFrame()
		{
			int pass = ++s_pass;
			foreach (Coroutine c in s_running.ToArray())
			{
				if (!c.Over && c._wait == Coroutine.Wait.EndOfFrame && c._waitPass < pass)
				{
					Advance(c);
				}
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine c in s_running)
			{
				c._stopped = true;
			}
			s_running.Clear();
		}
	}
}
