// Stand-in for the Unity engine (UnityEngine): the base of the game's scripts. Its messages (Awake, Start,
// Update, ...) are called by name by the frame loop (UnityEngine.StandIn.Engine); coroutines run on it.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Start has run.</summary>
		[NonSerialized] internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CoroutineScheduler.Start(this, routine, null);
		}

		/// <summary>Starts the script's coroutine method of that name; StopCoroutine(name) can stop it.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Messages.Find(GetType(), methodName, 0);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)method.Invoke(this, null);
			return CoroutineScheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			CoroutineScheduler.Stop(this, c => c._methodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			CoroutineScheduler.Stop(this, c => c._routine == routine);
		}

		public void StopAllCoroutines()
		{
			CoroutineScheduler.Stop(this, c => true);
		}
	}
}
