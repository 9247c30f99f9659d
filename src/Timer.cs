/*
 * Counts down from a set value, or up from it when countDown is false, and is advanced by
 * HQ.deltaTime through the Activity update path. A countdown clamps at 0 and calls Finish. The
 * changed flag is raised only when time has moved by at least precision, so displays refresh only
 * then.
 */
using UnityEngine;

public class Timer : Activity {

		// if true, time becomes smaller
		public bool countDown = true;

		float time;

		public bool changed;
		public float precision = 0.2f; // mitigate the epsilon, so we have changes only when this is smaller the the difference

		/// <summary>
		/// Starting at infinity makes the first Update report changed.
		/// </summary>
		float lastTime = float.PositiveInfinity;
		float originalTime = float.PositiveInfinity;
		string formattedTime = string.Empty;

		public Timer() {

		}

		public float currentTime {
				get {
						return time;
				}
		}

		public void SetTime(float newTime) {
				time = newTime;
				originalTime = newTime;
				Start();
		}

		public override void Update() {
				base.Update();

				if (!stopped) {
						if (countDown && !finished) {
								time -= HQ.deltaTime;

								if (time <= 0f) {
										time = 0f;
										Finish();
								}
						} else {
								time += HQ.deltaTime;
						}
				}
				// Example: with lastTime 10.0 and time 9.85, the gap of 0.15 is under the 0.2
				// default, so changed stays false. At 9.8 the gap reaches 0.2, changed becomes
				// true and lastTime moves to 9.8.
				if (Mathf.Abs(time - lastTime) >= precision) {
						changed = true;
						lastTime = time;
				} else {
						changed = false;
				}

		}

		/// <summary>
		/// Under a minute, shows bare whole seconds; otherwise two-digit minutes and seconds.
		/// Example: 125.7 gives 02:05 and 45.3 gives 45.
		/// </summary>
		public string FormattedTime() {

				int minutes = (int)(time / 60f);

				float secondFloat = (time - (minutes * 60));

				int seconds = (int)secondFloat;

				if (minutes == 0) {
						formattedTime = seconds.ToString();
				} else {
						formattedTime = minutes.ToString("d2") + ":" + seconds.ToString("d2");
				}
				return formattedTime;
		}

		/// <summary>
		/// The percent is taken of the time passed to SetTime: 10 on a 60-second timer removes 6
		/// seconds. The result never goes below 0.
		/// </summary>
		public void DecreaseTimerInPercent(float percent) {
				// bigger percent => less time
				time = Mathf.Max(0f, time - ((percent / 100) * originalTime));
		}

		/// <summary>
		/// A fraction rather than 0 to 100: it is 1 right after SetTime and 0 when a countdown
		/// ends.
		/// </summary>
		public float percent {
				get {
						return time / originalTime;
				}
		}

		public void ResetTime() {
				time = 0f;
		}
	


}
