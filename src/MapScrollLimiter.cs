using UnityEngine;

// a segment of the map, reached once unlocksAfterIsland is conquered; PullUpClouds lifts the moving cover clouds off the next one
public class MapScrollLimiter : MonoBehaviour
{
	public GameObject unlocksAfterIsland;
	public float pullUpTime = 2f;

	[HideInInspector]
	public bool cloudsRemoved = false;

	Transform clouds;
	float startY;
	float distance;
	float elapsed = -1f;

	public void PullUpClouds()
	{
		UISprite movingClouds = Map.manager.movingCoverClouds;
		clouds = movingClouds.transform;
		startY = transform.localPosition.y;
		distance = movingClouds.height;
		clouds.localPosition = new Vector3(0f, startY, clouds.localPosition.z);
		cloudsRemoved = false;
		elapsed = 0f;
	}

	void Update()
	{
		if (elapsed < 0f) return;

		elapsed += Time.deltaTime;
		float t = Mathf.Min(elapsed / pullUpTime, 1f);
		clouds.localPosition = new Vector3(clouds.localPosition.x, startY + distance * t, clouds.localPosition.z);
		if (t >= 1f)
		{
			elapsed = -1f;
			clouds.gameObject.SetActive(false);
			cloudsRemoved = true;
		}
	}
}
