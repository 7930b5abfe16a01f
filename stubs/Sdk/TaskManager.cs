// Stand-in for the common TaskManager helper (coroutines as tasks that can be paused, resumed and
// stopped, and report when they finish): each task runs through StartCoroutine on a hidden
// MonoBehaviour made on first use.
using System.Collections;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
	public class TaskState
	{
		public delegate void FinishedHandler(bool manual);
		public event FinishedHandler Finished;

		readonly IEnumerator coroutine;
		bool running, paused, stopped;

		internal TaskState(IEnumerator coroutine)
		{
			this.coroutine = coroutine;
		}

		public bool Running { get { return running; } }
		public bool Paused { get { return paused; } }

		public void Pause() { paused = true; }

		public void Unpause() { paused = false; }

		// The coroutine runs at once up to its first yield, as StartCoroutine does.
		public void Start()
		{
			if (running) return;
			running = true;
			singleton.StartCoroutine(CallWrapper());
		}

		// Ends the task at its next step; Finished then reports manual = true.
		public void Stop()
		{
			stopped = true;
			running = false;
		}

		IEnumerator CallWrapper()
		{
			while (running)
			{
				if (paused) yield return null;
				else if (coroutine != null && coroutine.MoveNext()) yield return coroutine.Current;
				else running = false;
			}
			FinishedHandler handler = Finished;
			if (handler != null) handler(stopped);
		}
	}

	static TaskManager singleton;

	public static TaskState CreateTask(IEnumerator coroutine)
	{
		if (singleton == null)
		{
			GameObject go = new GameObject("TaskManager");
			DontDestroyOnLoad(go);
			singleton = go.AddComponent<TaskManager>();
		}
		return new TaskState(coroutine);
	}
}
