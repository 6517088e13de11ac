/*
 * Defines two marker objects and extension methods that start a coroutine through a Task: the
 * routine is wrapped in a Task, and Unity's StartCoroutine runs that Task.
 */
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		/// <summary>
		/// Two distinct objects created once in the static constructor; only their identity tells
		/// them apart.
		/// </summary>
		public static readonly object JumpToUnity;

		public static readonly object JumpBack;

		static Ninja()
		{
			JumpToUnity = new object();
			JumpBack = new object();
		}
	}
	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
		{
			// The Task goes straight to StartCoroutine, so it must itself be an IEnumerator; the
			// out parameter lets callers keep hold of it.
			task = new Task(routine);
			return behaviour.StartCoroutine(task);
		}

		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			Task task;
			return behaviour.StartCoroutineAsync(routine, out task);
		}
	}
}
