/*
 * Scrolls a map scroll view vertically toward a target object with an accelerate-then-decelerate
 * motion, and keeps the last reached segment widget from sinking below the top of the UI root.
 * scrollMap precomputes how many acceleration frames cover half the distance. Update then moves
 * the view one step per frame: speeding up, holding for one frame, then slowing down. An instant
 * jump can be chosen instead, and the clamp in Update runs every frame whether or not a scroll is
 * in progress.
 */
using UnityEngine;

public class UIScrollMap : MonoBehaviour {

	// constant
	public float springStrengthParam;
	UIScrollView mapPanelScrollView;
	UIPanel mapPanelPanel;
	Vector3 initialScrollViewPosition;
	bool scrollViewInitialized = false;
	
	// non-cons
	GameObject targetMarker;
	GameObject targetObject;
	Vector3 startPos;
	Vector3 targetPos;
	Vector3 prevPos;
	float cameraAcceleration = 0.001f;
	Vector3 fullTrajectory;
	Vector3 frameMovement;
	Vector3 direction;
	float speed;
	int numAccelerationFrames;
	int currentScrollFrame;
	bool instantJumpAtTheBeginning = false;
	[HideInInspector]
	public bool scrollingStarted = false;
	[HideInInspector]
	public bool reachedTarget = false;
	GameObject zeppelin;
	
	
	// Use this for initialization
	void Start () {
		targetMarker = transform.Find("TargetMarker").gameObject;
		targetMarker.SetActive(false);
		
		zeppelin = transform.Find("Zeppelin").gameObject;
		
		
		// initialize scrollView and panel
		mapPanelScrollView = transform.GetComponent<UIScrollView>();
		mapPanelPanel = transform.GetComponent<UIPanel>();
	}
	
	public void setMarker(GameObject targetObject){
		targetMarker.transform.position = targetObject.transform.position;
	}
	
	public void scrollMap(GameObject targetObject, bool instant, bool markObject){
		mapPanelScrollView = transform.GetComponent<UIScrollView>();
		targetMarker = transform.Find("TargetMarker").gameObject;
		targetMarker.SetActive(false);
		
		// Both positions are taken relative to the scroll view, so their difference is how far the
		// camera must travel to reach the target.
		startPos = HQ.center.uiManager.uiCamera.transform.position - mapPanelScrollView.transform.position;
		this.targetObject = targetObject;
		targetPos = targetObject.transform.position - mapPanelScrollView.transform.position;
		
		fullTrajectory = targetPos - startPos;
		
		Vector3 halfTrajectory = fullTrajectory/2;
		float escapeMagnitude = halfTrajectory.magnitude;
		float magnitudeSoFar = escapeMagnitude;
		direction = fullTrajectory.normalized;

		speed = cameraAcceleration;
		magnitudeSoFar = 0;
		numAccelerationFrames = 0;
		// Counts the frames needed to cover half the trajectory while speed grows by
		// cameraAcceleration each frame. Example with a half distance of 0.0055: covered distance
		// goes 0.001, 0.003, then 0.006 would overshoot, so numAccelerationFrames is 2.
		while(magnitudeSoFar + speed < escapeMagnitude){
			magnitudeSoFar += speed;
			speed = speed + cameraAcceleration;
			++numAccelerationFrames;
		}
		speed = 0;
		currentScrollFrame = 0;
		
		if(markObject){
			setMarker(targetObject);
		}
		
		if(instant){
			// The instant jump moves only along y, opposite to the trajectory. The flag makes the
			// next clamp apply its whole correction at once instead of springing.
			Vector3 pos = new Vector3(mapPanelScrollView.transform.position.x, mapPanelScrollView.transform.position.y - fullTrajectory.y, mapPanelScrollView.transform.position.z);
			mapPanelScrollView.transform.position = pos;
			
			instantJumpAtTheBeginning = true;
			return;
		}
		
		// else
		
		if(fullTrajectory.magnitude < ( cameraAcceleration * 10 ) ){
			scrollingStarted = false;
			reachedTarget = true;
		}else{
			scrollingStarted = true;
			reachedTarget = false;
		}
	}
	
	public void removeMarker(){
		targetMarker.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(scrollingStarted && !reachedTarget){
			// The view moves opposite to the camera's path, using the step computed at the end of
			// the previous frame.
			Vector3 scrollPos = new Vector3(mapPanelScrollView.transform.position.x, mapPanelScrollView.transform.position.y - frameMovement.y, mapPanelScrollView.transform.position.z);
			mapPanelScrollView.transform.position = scrollPos;
			
			// Speed rises while the frame count is below numAccelerationFrames, holds for exactly
			// that frame, and then falls.
			if(currentScrollFrame < numAccelerationFrames){
				speed = speed + cameraAcceleration;
			}else if(currentScrollFrame > numAccelerationFrames ){
				speed = speed - cameraAcceleration;
			}
			
			frameMovement = direction * speed;
			++currentScrollFrame;
			// The scroll ends after 2n+3 frames. Both flags are then reset, so reachedTarget reads
			// true only when scrollMap skipped a short trajectory.
			reachedTarget = currentScrollFrame == numAccelerationFrames*2 + 3;
			if(reachedTarget){
				scrollingStarted = false;
				reachedTarget = false;
			}
		}
		
		// limit wave to be inside uiRoot
		UIWidget waveWidget = HQ.center.uiManager.mapScript.lastReachedSegmentWidget;
		
		if(waveWidget != null){
			float totalHeight = waveWidget.CalculateBounds(HQ.center.uiManager.uiRoot.transform).max.y;
			// The widget's top edge in UI root space, minus half the active height, gives how far
			// it sits above the screen top; a negative value means it is below the top edge.
			float heightAboveTheScreen = totalHeight - HQ.center.uiManager.uiRoot.activeHeight/2;
			
			if(heightAboveTheScreen < 0){
				// Dragging stays off while the view is being pulled back, and momentum dragging
				// returns once the widget top is above the screen.
				if(mapPanelScrollView.dragEffect != UIScrollView.DragEffect.None){
					mapPanelScrollView.dragEffect = UIScrollView.DragEffect.None;
				}
				
				// Each frame the view closes a springStrengthParam fraction of the gap, or the
				// whole gap right after an instant jump. The offset is converted to world space
				// through the root's transform before being subtracted.
				float moveDistance = instantJumpAtTheBeginning ? heightAboveTheScreen : heightAboveTheScreen * springStrengthParam;
				Vector3 pos = new Vector3(0, moveDistance, 0);
				pos = HQ.center.uiManager.uiRoot.transform.localToWorldMatrix.MultiplyPoint3x4(pos);
				
				mapPanelScrollView.transform.position = mapPanelScrollView.transform.position - pos;
				instantJumpAtTheBeginning = false;
			}else{
				if(mapPanelScrollView.dragEffect == UIScrollView.DragEffect.None){
					mapPanelScrollView.dragEffect = UIScrollView.DragEffect.Momentum;
				}
			}
		}
	}
}
