/*
 * Holds the process-wide lists of running and finished activities and updates the running ones
 * every frame. The first access to center creates the instance on a new GameObject that is kept
 * across scene loads. Remove only queues an activity, and the queue is applied at the start of the
 * next Update. This lets an activity remove itself from inside its own Update without changing the
 * list being enumerated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivityCenter : Atom {
		List<Activity> activities = new List<Activity>();
		/// <summary>
		/// Pending removals. GetUpdating treats an activity listed here as no longer updating, even
		/// though it is still in activities.
		/// </summary>
		List<Activity> removed = new List<Activity>();
		List<Activity> finished = new List<Activity>();

		public ActivityCenter() {

		}

		static ActivityCenter _instance = null;
		public static ActivityCenter center {

				get {
						if (_instance == null) {
								GameObject activityCenterGO = new GameObject();
								activityCenterGO.AddComponent<ActivityCenter>();
								activityCenterGO.name = "_ActivityCenter";
								_instance = activityCenterGO.GetComponent<ActivityCenter>();
								DontDestroyOnLoad(activityCenterGO);
						}
						return _instance;
				}
		}

		void OnDestroy() {
				foreach (Activity activity in activities) {
						Debug.Log(activity.name);
				}

				foreach (Activity removedActivity in removed) {
						Debug.Log(removedActivity.name);
				}

				foreach (Activity finishedActivity in finished) {
						Debug.Log(finishedActivity.name);
				}
		}

		void Update() {
				foreach (Activity activity in removed) {
						activities.Remove(activity);
				}
				removed.Clear();
				foreach (Activity activity in activities) {
						activity.Update();
				}
		}

		public static void Add(Activity activity) {
				center.activities.Add(activity);
		}

		public static void Remove(Activity activity) {
				center.removed.Add(activity);
		}

		public static void MoveToFinished(Activity activity) {
				center.finished.Add(activity);
		}

		/// <summary>
		/// Removes the activity from the finished list only. If it is also in activities, it keeps
		/// being updated.
		/// </summary>
		public static void Release(Activity activity) {
				center.finished.Remove(activity);
		}

		/// <summary>
		/// Searches running activities before finished ones and returns the first name match, or
		/// null if none matches.
		/// </summary>
		public static Activity GetByName(string name) {
				foreach (Activity activity in center.activities) {
						if (activity.name == name)
								return activity;
				}
				foreach (Activity finishedActivity in center.finished) {
						if (finishedActivity.name == name)
								return finishedActivity;
				}
				return null;
		}
		public static Activity GetUpdating(Activity activity) {
				return center.activities.Contains(activity) && !center.removed.Contains(activity) ? activity : null;
		}
		public static Activity GetFinishedByName(string name) {
				foreach (Activity finishedActivity in center.finished) {
						if (finishedActivity.name == name)
								return finishedActivity;
				}
				return null;
		}

}
