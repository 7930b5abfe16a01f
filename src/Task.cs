/*
 * Wraps a TaskManager coroutine state, forwarding control calls to it and re-raising its finish
 * event, which passes a manual flag.
 */
using System.Collections;
using UnityEngine;


public class Task {
	private TaskManager.TaskState task;

	public bool Running { get { return task.Running; } }
	public bool Paused { get { return task.Paused; } }

	public delegate void FinishedHandler(bool manual);
	public event FinishedHandler Finished;

	public Task(IEnumerator c, bool autoStart = true) {
		task = TaskManager.CreateTask(c);
		// The finish event is subscribed before the coroutine is started.
		task.Finished += TaskFinished;
		if (autoStart)
			Start();
	}

	public void Start() {
		task.Start();
	}

	public void Stop() {
		task.Stop();
	}

	public void Pause() {
		task.Pause();
	}

	public void Unpause() {
		task.Unpause();
	}

	void TaskFinished(bool manual) {
		// The event is copied to a local, so a listener leaving between the check and the call
		// cannot cause a null invocation.
		FinishedHandler handler = Finished;
		if (handler != null) handler(manual);
	}

}
