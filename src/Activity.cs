/*
 * Base unit of stateful work, tracked through its flags and optionally updated each frame by
 * ActivityCenter. With autoUpdate set, Start registers the activity with the center for per-frame
 * updates. A finished activity is moved to the center's finished list on its next Update. A later
 * Start of an activity with the same name releases that finished entry.
 */
using UnityEngine;


public class Activity  {

		public delegate void OnFinished();
		public OnFinished OnFinishedEvent;

		public string name = string.Empty;

		public bool autoUpdate;
		public bool forgetAfterFinish = true;

		public bool started;
		public bool finished;
		public bool stopped;
		public bool justFinished; // used to remove from ActivityCenter

		public Activity() {

		}

		/// <summary>
		/// A named activity first releases an earlier finished activity with the same name. It then
		/// registers with the center only if GetByName finds no match among running or finished
		/// activities, or, when unnamed, only if this instance isn't already updating.
		/// </summary>
		public virtual void Start() {
				finished = false;
				if (name != string.Empty) {
						Activity activity = ActivityCenter.GetFinishedByName(name);
						if (activity != null) {
								ActivityCenter.Release(activity);
						}
				}
				justFinished = false;
				started = true;
				stopped = false;
				if (autoUpdate) {
						Activity activity = name != string.Empty ? ActivityCenter.GetByName(name) : ActivityCenter.GetUpdating(this);
						if (activity == null) {
								ActivityCenter.Add(this);
						}
				}
		}

		public virtual void Stop() {
				started = false;
				stopped = true;

				if (autoUpdate) {
						ActivityCenter.Remove(this);
				}
				if (!forgetAfterFinish) {
						ActivityCenter.MoveToFinished(this);
				}
		}

		public virtual void Finish() {
				finished = true;
				justFinished = true;
				started = false;
				// With both autoUpdate and forgetAfterFinish set, the removal is queued here.
				// Otherwise Update does it on the next frame.
				if (forgetAfterFinish && autoUpdate) {
						ActivityCenter.Remove(this);
				}

				if (OnFinishedEvent != null) {
						OnFinishedEvent();
				}
		}

		public virtual void Release() {
				ActivityCenter.Release(this);
		}

		public virtual void Update() {
				// justFinished is cleared immediately, so this step runs once per finish.
				if (finished && justFinished) {
						justFinished = false;
						ActivityCenter.Remove(this);
						ActivityCenter.MoveToFinished(this);
				}
		}

}
