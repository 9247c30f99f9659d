/*
 * Spawns an icicle at a random waypoint on an inner floor of the shared tower, then runs it
 * through a grow animation, a random wait and a fall animation before destroying its object.
 */
using UnityEngine;

public class Icicle : MonoBehaviour {
	public enum State {
		GROW,
		STAY,
		FALL,
		SHRINK,
	}

	public float growSpeed = 0.5f;
	public float stayTimeMin = 1.0f;
	public float stayTimeMax = 3.0f;

	public Animation anim;
	public GameObject breakEffect;

	private Transform mytransform;
	private State state;
	private float time;

	void Awake () {
		anim["grow"].speed = growSpeed;
		anim.Play("grow");
		mytransform = transform;
		// Random.Range with ints excludes the upper bound, so the first and last floors are never
		// chosen; with 5 floors the index is 1 to 3.
		Floor floor = Tower.sharedTower.floors[UnityEngine.Random.Range(1, Tower.sharedTower.floors.Count - 1)];
		Waypoint point = floor.waypoints[UnityEngine.Random.Range(0, floor.waypoints.Count)];
		// Placing it on the vertical axis at the waypoint's height before LookAt turns it to face
		// outward toward the waypoint.
		mytransform.position = new Vector3(0, point.transform.position.y, 0);
		mytransform.LookAt(point.transform.position);
        mytransform.position = point.transform.position;
		state = State.GROW;
		breakEffect.SetActive(false);
	}

	void Update() {
		if (state == State.GROW) {
			if (!anim.isPlaying) {
				// Float Random.Range picks a wait between stayTimeMin and stayTimeMax, counted
				// down with Game.deltaTime below.
				time = UnityEngine.Random.Range(stayTimeMin, stayTimeMax);
				state = State.STAY;
				anim.Play("stay");
			}
		} else if (state == State.STAY) {
			time -= Game.deltaTime;
			if (time <= 0) {
				state = State.FALL;
				anim.Play("fall");
				breakEffect.SetActive(true);
			}
		} else if (state == State.FALL) {
			if (!anim.isPlaying) {
				Destroy(gameObject);
			}
		}
	}
}
