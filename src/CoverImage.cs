/*
 * When adjustToAspect is set, Awake scales this object to 7.6 on x and y, but only for screens in
 * a narrow aspect range.
 */
using UnityEngine;

using UnityEngine.UI;  	// Required when Using UI elements.

public class CoverImage : MonoBehaviour {

	public bool adjustToAspect;

	// Use this for initialization
	void Awake () {
		
		if(adjustToAspect)
		{
			float aspectRatioWidth = Screen.width ;
			float aspectRatioHeight = Screen.height;
			float aspectRatio = aspectRatioWidth/aspectRatioHeight;
			// Example: 1080/1920 gives 0.5625, which is inside the range; other ratios keep the
			// existing scale.
			if (aspectRatio > .562f && aspectRatio < .565f)
			{
				float new169scale = 7.6f;
				transform.localScale = new Vector3(new169scale, new169scale, 1);
			}
		}
	}

}
