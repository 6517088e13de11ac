using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
	/// <summary>
	/// The coroutine that runs a routine for StartCoroutineAsync. After Ninja.JumpBack the routine
	/// goes on on a background thread, after Ninja.JumpToUnity on Unity's thread again; any other
	/// value it yields on Unity's thread is handed to Unity as a coroutine's would be.
	/// </summary>
	public class Task : IEnumerator
	{
		private readonly IEnumerator _innerRoutine;
		private volatile bool _inBackground;
		private volatile TaskState _state = TaskState.Init;
		private object _current;

		public TaskState State { get { return _state; } }

		public Exception Exception { get; private set; }

		public Task(IEnumerator routine)
		{
			_innerRoutine = routine;
		}

		public object Current { get { return _current; } }

		public void Reset()
		{
			throw new NotSupportedException("A task can't be reset.");
		}

		/// <summary>
		/// Unity calls this once a frame; while the routine runs in the background it only waits.
		/// </summary>
		public bool MoveNext()
		{
			_current = null;
			if (_state == TaskState.Init)
				_state = TaskState.Running;
			if (_inBackground)
				return true;
			while (_state == TaskState.Running)
			{
				if (!Step())
					return false;
				object yielded = _innerRoutine.Current;
				if (yielded == Ninja.JumpBack)
				{
					_inBackground = true;
					ThreadPool.QueueUserWorkItem(_ => RunInBackground());
					return true;
				}
				if (yielded != Ninja.JumpToUnity)
				{
					_current = yielded;
					return true;
				}
			}
			return false;
		}

		private void RunInBackground()
		{
			// Values yielded off Unity's thread are ignored, up to the jump back to Unity.
			while (Step() && _innerRoutine.Current != Ninja.JumpToUnity)
			{
			}
			_inBackground = false;
		}

		/// <summary>
		/// Runs the routine to its next yield; false once it is done or has thrown.
		/// </summary>
		private bool Step()
		{
			try
			{
				if (_innerRoutine.MoveNext())
					return true;
				_state = TaskState.Done;
			}
			catch (Exception e)
			{
				Exception = e;
				_state = TaskState.Error;
				Debug.LogException(e);
			}
			return false;
		}
	}
}
