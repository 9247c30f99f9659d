using UnityEngine;

public class SignalMapLoaded : MonoBehaviour {
	
	bool loaded = false;
	bool frameExpired = true;
	
	void Start()
	{
		loaded = false;
		frameExpired = false;
	}
	
	void LateUpdate () {
		if ( !loaded )
		{
			HQ.center.SayHi();
			HQ.strategy.ConnectIslands();
			loaded = true;
		} else {
			if ( !frameExpired )
			{
				UISprite playerBaseSprite = HQ.center.uiManager.map.transform.Find("playerBase").Find("built").GetComponent<UISprite>();
				UISprite towerSprite = playerBaseSprite.transform.Find("towerBuildingAnim").GetComponent<UISprite>();
				
				HQ.center.templateTowerAnimationSprite = towerSprite;
				
				Transform cameraTransform = HQ.center.uiManager.uiRoot.transform;
				Bounds towerBounds = NGUIMath.CalculateRelativeWidgetBounds( cameraTransform, playerBaseSprite.transform );
				Bounds towerAnimationBounds = NGUIMath.CalculateRelativeWidgetBounds( cameraTransform, towerSprite.transform );
				
				HQ.center.towerToAnimationXRatio = towerBounds.extents.x / towerAnimationBounds.extents.x;
				HQ.center.towerToAnimationYRatio = towerBounds.extents.y / towerAnimationBounds.extents.y;
				
				HQ.center.signalMapLoaded();
				HQ.strategy.signalMapLoaded();
				
				frameExpired = true;
			}
		}
	}
}
