using UnityEngine;

// the clouds over the unrevealed map; they glide to newLocalPosition
public class CoverClouds : MonoBehaviour
{
	[HideInInspector]
	public Vector3 newLocalPosition;
	public float speed = 400f;

	void Awake()
	{
		newLocalPosition = transform.localPosition;
	}

	void Update()
	{
		Vector3 delta = newLocalPosition - transform.localPosition;
		float step = speed * Time.deltaTime;
		transform.localPosition = delta.magnitude <= step ? newLocalPosition : transform.localPosition + delta.normalized * step;
	}
}
