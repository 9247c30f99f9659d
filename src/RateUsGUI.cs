/*
 * Shows the rating dialog: it loads the RateUs prefab, anchors it under the UI root and slides it
 * in with a tween a few frames later. Each button reports its result and the never-show toggle to
 * the rating service and then slides the dialog out. The static rateUs field holds the shown
 * instance, and CloseRateUs destroys it only after HideRateUs has started the slide-out.
 */
using System;
using System.Collections;



using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random=UnityEngine.Random;
using TabTale;
using System.Security.Cryptography;



public class RateUsGUI : MonoBehaviour {
	static RateUsGUI rateUsGui;
	
	public UISprite chack;
	
	public TweenPosition moveRateUs;
	
	
	private bool showRateUs = false;
	private bool hideRateUs = false;
	
	static GameObject rateUs	= null;
	
	// Use this for initialization
	void Start () {
		chack.enabled = false;
		
		// Opening counts as a display and restarts the service's cooldown timer.
		HQ.center.rateUsModel.LastDisplayed = DateTime.Now;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public static void OpenRateUs(){
		int islandNumber = HQ.center.islandNumberOnTheBanner;
		// Only banner island numbers 9 and 20 open the dialog; any other value does nothing.
		if(islandNumber == 9){
			SendGAEvents.instanc.RateUsShowToUser();
			ShoweRateUsOnScreen();
		}else if(islandNumber == 20){
			SendGAEvents.instanc.RateUsShowToUser();
			ShoweRateUsOnScreen();
		}
	}
	
	public static void ShoweRateUsOnScreen(){
		GameObject prefab = Resources.Load("Prefabs/RateUs") as GameObject;
		rateUs = GameObject.Instantiate(prefab) as GameObject;
		rateUs.name = "RateUs";
		rateUs.transform.parent = RealMoneyShop.GetUIRootNGUI();
		rateUs.transform.localScale = RealMoneyShop.GetUIRootNGUI().localScale;
		
			rateUs.transform.localPosition = new Vector3(0, -660, 0);
		
		
		UIPanel uiPanel = rateUs.gameObject.GetComponent<UIPanel>();
		
		GameObject ui2dRoot = GameObject.Find("UI Root (2D)");
		
		// Anchors the panel to a band spanning 16.5% to 83.5% of the root's width and its full
		// height.
		uiPanel.SetAnchor(ui2dRoot);
		uiPanel.rightAnchor.target = ui2dRoot.transform;
		uiPanel.rightAnchor.relative = 0.835f;
		
		uiPanel.leftAnchor.target = ui2dRoot.transform;
		uiPanel.leftAnchor.relative = 0.165f;
		
		uiPanel.topAnchor.target = ui2dRoot.transform;
		uiPanel.topAnchor.relative = 1f;
		
		uiPanel.bottomAnchor.target = ui2dRoot.transform;
		uiPanel.bottomAnchor.relative = 0f;
		
		uiPanel.UpdateAnchors();
		
		rateUsGui = rateUs.gameObject.GetComponent<RateUsGUI>();
		
		rateUsGui.StartMyCorutin();
		
	}
	void StartMyCorutin(){
		StartCoroutine(WaitFrameToOpenRateUs());
		
	}
	IEnumerator WaitFrameToOpenRateUs() {
		
		// The slide-in tween starts three end-of-frame waits after the panel has been created and
		// anchored.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		moveRateUs.PlayForward();
	}

	public void onToggleButtonClick(){
		
		if(!showRateUs){
			chack.enabled = true;
			showRateUs = true;
		}else{
			chack.enabled = false;
			showRateUs = false;
		}
	}
	
	public void onCloseButtonClicked() {
		// The checkbox state is passed as neverShow, so a ticked box stops future prompts
		// whichever button is pressed.
		HQ.center.rateUsService.DialogResultEvent(RateUsDialogResult.Close, showRateUs);
		HideRateUs();
	}
	
	public void onRateUsButtonClick(){
		 SendGAEvents.instanc.UserClickedOnRateNow();
		HQ.center.rateUsService.DialogResultEvent(RateUsDialogResult.Rate, showRateUs);
		HideRateUs();
	}
	
	public void onLaterButtonClick(){
		SendGAEvents.instanc.UserClickedOnRateLater(showRateUs);
		HQ.center.rateUsService.DialogResultEvent(RateUsDialogResult.Later, showRateUs);
		HideRateUs();
	}
	
	void HideRateUs(){
		hideRateUs = true;
		moveRateUs.PlayReverse();
	}
	
	public void CloseRateUs()
	{
		if(hideRateUs){
			hideRateUs = false;
			Destroy(rateUs);
		}
	}

}
