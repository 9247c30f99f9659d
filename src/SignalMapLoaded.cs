/*
 * Runs the map-loaded handshake across two frames. The first LateUpdate greets HQ.center and
 * connects the islands. The next one measures the player base and tower animation sprites, then
 * signals both HQ.center and HQ.strategy. After that the component does nothing.
 */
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
				UISprite towerAnimationSprite = playerBaseSprite.transform.Find("towerBuildingAnim").GetComponent<UISprite>();
				
				HQ.center.templateTowerAnimationSprite = towerAnimationSprite;
				
				Transform rootTransform = HQ.center.uiManager.uiRoot.transform;
				Bounds towerBounds = NGUIMath.CalculateRelativeWidgetBounds( rootTransform, playerBaseSprite.transform );
				Bounds towerAnimationBounds = NGUIMath.CalculateRelativeWidgetBounds( rootTransform, towerAnimationSprite.transform );
				
				// This is a ratio of half-sizes: a base 100 units wide over a 50-unit animation
				// gives 2.
				HQ.center.towerToAnimationXRatio = towerBounds.extents.x / towerAnimationBounds.extents.x;
				HQ.center.towerToAnimationYRatio = towerBounds.extents.y / towerAnimationBounds.extents.y;
				
				HQ.center.signalMapLoaded();
				HQ.strategy.signalMapLoaded();
				
				frameExpired = true;
			}
		}
	}
}
