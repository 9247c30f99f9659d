/*
 * Moves one cloud diagonally across the map with depth-based parallax and wraps it around the
 * screen edges. Start reads depth limits, parallax ranges and wrap factors from Map, and Reset
 * picks a random speed. Each Update advances an unparallaxed position, moves the map camera target
 * by the map's scroll offset, and derives the drawn local position from both.
 */
using UnityEngine;

public class MapCloud : MonoBehaviour 
{
	private float minSpeed = 20f;
    private float maxSpeed = 70f;

	private Transform mytransform;
	
	public bool traveling = false;
	
	private float speed;
	private float screenScale = 1f;
	
	//How long can the screen be until the cloud resets
	private float screenWrapWidth;
	private float screenWrapHeight;
	
	//Who is my scroll view, don't want to wrap all the goddamn clouds with the stupid level
	private UIScrollView mapScrollView;
	
	private Map map;
	
	private float farZ;
	private float nearZ;
	private float zSpan;
	private float maxParalax;
	
	private MeshRenderer renderer;
	
	public Vector3 worldPos;
	public Vector3 perspPos;

	private Vector3 initialMapPosition;
	private GameObject cameraTarget;
	private Vector3 initialCameraPosition;

	private float wrapXFactor;
	private float wrapYFactor;
	
	void Awake () 
	{
		mytransform = transform;
		renderer = GetComponent<MeshRenderer>();

		// Clouds travel from the start; another script must clear traveling to stop one.
		traveling = true;
	}
	
	void Start()
	{	
		mapScrollView = HQ.center.uiManager.mapScrollPanel.GetComponent<UIScrollView>();
		map = mapScrollView.transform.Find("map").GetComponent<Map>();
		farZ = map.transform.parent.parent.Find("SkyPanel").Find("skyBg").transform.position.z;
		nearZ = map.transform.position.z;
		// Depth range for the parallax ratio; farZ equal to nearZ would make Update divide by
		// zero.
		zSpan = farZ - nearZ;
		maxParalax = transform.position.z < nearZ ? map.maxParalaxHighClouds : map.maxParalaxLowClouds;

		wrapXFactor = map.cloudWrapXFactor;
		wrapYFactor = map.cloudWrapYFactor;

		initialMapPosition = map.transform.position;
		cameraTarget = map.cameraTarget;

		// Computed once here, so later screen size changes are not picked up.
		screenWrapWidth = wrapXFactor * Screen.width;
		screenWrapHeight = wrapYFactor * Screen.height;
		
		initialCameraPosition = cameraTarget.transform.position;

		Reset();
	}
	
	/// <summary>
	/// Keeps the current position and only picks a new random speed, so the cloud carries on
	/// without a jump.
	/// </summary>
	void Reset()
	{
		//Do not flip direction, so that the reset is seamless
		float x = mytransform.localPosition.x;
		float y = mytransform.localPosition.y;
	
		if (traveling)
		{
			if (transform.position.z < nearZ)
			{
				speed = Random.Range(map.minSpeedHighClouds, map.maxSpeedHighClouds);
			}
			else
			{
				speed = Random.Range(map.minSpeedLowClouds, map.maxSpeedLowClouds);
			}
		}
			worldPos = new Vector3(x, y, mytransform.localPosition.z);
	}
	
	void Update()
	{
		if(traveling)
		{
			worldPos.x += speed * Time.deltaTime;
			worldPos.y -= speed * Time.deltaTime;
		}	

		if(HQ.center.uiManager == null || HQ.center.uiManager.uiCamera == null)
		{
			return;
		}

		Vector3 mapDelta = initialMapPosition - map.transform.position;
				// Every cloud sets the camera target to the same value: the initial camera
				// position shifted by the map's scroll.
				cameraTarget.transform.position =  initialCameraPosition - mapDelta;

		float factor = (farZ - transform.position.z) / zSpan;
		// Example: with minParalaxLowClouds 0.2, maxParalax 1 and the cloud halfway between farZ
		// and nearZ, factor 0.5 gives 0.6.
		float usedParalax = map.minParalaxLowClouds + factor * (maxParalax - map.minParalaxLowClouds);


		perspPos = new Vector3(usedParalax * (worldPos.x - mapDelta.x), usedParalax * (worldPos.y - mapDelta.y), worldPos.z);

		if(perspPos.x < -screenWrapWidth)
		{
			// Wraps by the overshoot: with screenWrapWidth 1000, x -1010 becomes 990. worldPos is
			// then recomputed so the next frame continues from the wrapped place.
			perspPos.x = screenWrapWidth - (-screenWrapWidth - perspPos.x);
			worldPos.x = perspPos.x / usedParalax + mapDelta.x;
		}
		else if(perspPos.x > screenWrapWidth)
		{
			perspPos.x = -screenWrapWidth + (perspPos.x - screenWrapWidth);
			worldPos.x = perspPos.x / usedParalax + mapDelta.x;
		}
		
		if(perspPos.y < -screenWrapHeight)
		{
			perspPos.y = screenWrapHeight - (-screenWrapHeight - perspPos.y );
			worldPos.y = perspPos.y / usedParalax + mapDelta.y;

		}
		else if(perspPos.y > screenWrapHeight)
		{
			perspPos.y = -screenWrapHeight + (perspPos.y - screenWrapHeight);
			worldPos.y = perspPos.y / usedParalax + mapDelta.y;
		}


		mytransform.localPosition = perspPos;
	}
}
