/*
 * Shakes the camera whenever the shared shake event fires, and exposes itself through
 * sharedControl. Shake saves the rest position only when no shake is running, so overlapping
 * shakes still return to the original spot. Update jitters the camera around that position each
 * frame and puts it back when time runs out.
 */
using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
	public static CameraCtrl sharedControl;

	public Transform orienter;
	public Transform gyroLocatorLeft;
	public Transform gyroLocatorRight;
	public Transform gyroLocatorRightAlert;
	public float shakeAmplitude = 0.05f;

	Vector3 restPosition;
	float shakeStrength;
	float shakeTimeLeft;

	void Awake()
	{
		sharedControl = this;
		EventManager.manager.cameraShakeDelegate += Shake;
	}

	void OnDestroy()
	{
		EventManager.manager.cameraShakeDelegate -= Shake;
	}

	void Shake(int level, float time)
	{
		if (shakeTimeLeft <= 0)
			restPosition = transform.localPosition;
		// Strength grows with level: an amplitude of 0.05 at level 3 gives up to 0.15 either way.
		shakeStrength = shakeAmplitude * level;
		shakeTimeLeft = time;
	}

	void Update()
	{
		if (shakeTimeLeft <= 0)
			return;
		shakeTimeLeft -= Time.deltaTime;
		transform.localPosition = restPosition;
		if (shakeTimeLeft > 0)
			transform.localPosition += new Vector3(Random.Range(-shakeStrength, shakeStrength), Random.Range(-shakeStrength, shakeStrength), 0);
	}
}
