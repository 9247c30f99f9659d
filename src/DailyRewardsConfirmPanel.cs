/*
 * Builds and runs a daily-reward confirmation popup. ShowDRConfirmPanel loads the prefab under the
 * NGUI root, anchors it, keeps its component in a static field and starts a delayed slide-in.
 * OpenDRConfirmPanel then sets the icon and labels from the reward item. The close button or a
 * consumed rewarded ad collects the reward and reverses the tween. DestroyPanel removes the object
 * only if one of those close paths ran first.
 */
using UnityEngine;
using TabTale.Publishing;

public class DailyRewardsConfirmPanel : MonoBehaviour
{
   /// <summary>
   /// Overwritten by each ShowDRConfirmPanel call with the newest instance; OpenDRConfirmPanel
   /// relies on it right after showing.
   /// </summary>
   private static DailyRewardsConfirmPanel dRPanel;
	public TweenPosition movedRPanel;
	public UISprite 	itemIcon;
	public UILabel		amountOnIcon;
	public UILabel		amountLabel;
	public UILabel coinsLabel, gemsLabel;
	/// <summary>
	/// Set true by both close paths; DestroyPanel checks it and resets it to false before
	/// destroying.
	/// </summary>
	bool closingPanel;
	
	
	Color gemsColore = new Color(0.185f, 0.83f, 0.97f);
	Color coinsColore = new Color(0.985f, 0.82f, 0.21f);
	
	void Start () {
		closingPanel = false;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public static void OpenDRConfirmPanel(TabTale.GameElementData item)
	{
		ShowDRConfirmPanel();
		dRPanel.SetIconAndLabel(item.key,item.value);
	}
	public static GameObject dRPanelObj = null;
	public static void ShowDRConfirmPanel()
	{
		Object prefab = Resources.Load("Prefabs/DailyRewardsConfirmPanel") as GameObject;
		dRPanelObj = Instantiate (prefab) as GameObject;
		dRPanelObj.name = "DailyRewardsConfirmPanel";
		dRPanelObj.transform.parent = RealMoneyShop.GetUIRootNGUI();

		dRPanelObj.transform.localScale = RealMoneyShop.GetUIRootNGUI().localScale;
		// Starting local position before the anchors are applied and the tween plays.
		dRPanelObj.transform.localPosition = new Vector3(0f,-660f,0f);

		UIPanel panel = dRPanelObj.gameObject.GetComponent<UIPanel>();
		GameObject uiRoot2D =  GameObject.Find("UI Root (2D)");
		
		// Left 0.165 and right 0.835 span the middle 67% of the root's width; top 1 and bottom 0
		// span its full height.
		panel.SetAnchor(uiRoot2D);
		
		panel.rightAnchor.target = uiRoot2D.transform;
		panel.rightAnchor.relative = (0.835f);
		
		panel.leftAnchor.target = uiRoot2D.transform;
		panel.leftAnchor.relative = (0.165f);
		
		panel.topAnchor.target = uiRoot2D.transform;
		panel.topAnchor.relative = (1);

		panel.bottomAnchor.target = uiRoot2D.transform;
		panel.bottomAnchor.relative = (0f);
		
		panel.UpdateAnchors();
		dRPanel = dRPanelObj.GetComponent<DailyRewardsConfirmPanel>();
		dRPanel.StartSlideIn();
	}
	
	
	
	void StartSlideIn ()
	{
		StartCoroutine (WaitFramesToSlideIn ());
	}
	
	/// <summary>
	/// The tween starts only after three end-of-frame waits, not on the frame the panel is created.
	/// </summary>
	System.Collections.IEnumerator WaitFramesToSlideIn ()
	{
		yield return new WaitForEndOfFrame ();
		
		yield return new WaitForEndOfFrame ();
		
		yield return new WaitForEndOfFrame ();
		
		movedRPanel.PlayForward ();
	}
	
	public void onCloseClickButton()
	{
		closingPanel = true;
		movedRPanel.PlayReverse ();
		DailyReward.CollectReward(DailyReward.rewardList);
		SendGAEvents.instanc.DailyRewardPopUp(DailyRewardGUI.dailyrewardGUI.fbState, "rv_available", "rv_not_watched");
	}
	
	public void onWatchClockLabel()
	{
		SendGAEvents.instanc.DailyRewardPopUp(DailyRewardGUI.dailyrewardGUI.fbState, "rv_available", "rv_watched");
		TabTale.GameApplication.Instance.RewardedAds.Show (TabTale.ApplicationLocation.RewardedAds, OnRewardedAdsResult, true);
	}

	/// <summary>
	/// Only ContentConsumed collects and closes; any other result leaves the panel open with
	/// nothing collected.
	/// </summary>
	private void OnRewardedAdsResult (TabTale.IModalHandle handle, PopupResult result) {

		Debug.Log("Received Rewarded Ads result");
		if(result.Result == PopupEndResult.ContentConsumed)
		{
			Debug.Log("Consume content");
			closingPanel = true;
			// The factor is activated before CollectReward, so that collection runs after it.
			DailyReward.ActivateRVFactor(DailyReward.rewardList);
			DailyReward.CollectReward(DailyReward.rewardList);
			movedRPanel.PlayReverse ();
		}
	}
	
	/// <summary>
	/// Gem tiers: below 6 pouch, 6 to 10 bag, 11 to 20 chest, 21 and up mountain, so 15 gems shows
	/// a chest. Any type other than "GEMS" uses coin tiers: below 501 pouch, 501 to 2000 bag, 2001
	/// to 3999 chest, 4000 and up mountain.
	/// </summary>
	public void SetIconAndLabel(string type, int amount)
	{
		if (type == "GEMS")
		{
			coinsLabel.enabled = false;
			gemsLabel.enabled = true;
			if(amount < 6){
				itemIcon.spriteName = "pouch_of_gems";
			}else if(amount < 11){
				itemIcon.spriteName = "bag_of_gems";
			}else if(amount < 21){
				itemIcon.spriteName = "chest_of_gems";
			}else{
				itemIcon.spriteName = "mountain_of_gems";
			}
			
		}
		else
		{
			coinsLabel.enabled = true;
			gemsLabel.enabled = false;
			
			if(amount < 501){
				itemIcon.spriteName = "pouch_of_coins";
			}else if(amount < 2001){
				itemIcon.spriteName = "bag_of_coins";
			}else if(amount < 4000){
				itemIcon.spriteName = "chest_of_coins";
			}else{
				itemIcon.spriteName = "mountain_of_coins";
			}
		}
		
		amountOnIcon.text = "+" + amount.ToString();
		amountLabel.text = "+" + amount.ToString();
		// Only "COINS" gets the coin colour, so a type that is neither gets coin icons but the gem
		// colour.
		amountOnIcon.color = (type == "COINS") ? coinsColore : gemsColore ;
		amountLabel.color = (type == "COINS") ? coinsColore : gemsColore ;
	}
	
	public void DestroyPanel ()
	{
		if (closingPanel) {
			closingPanel = false;
			Destroy (this.gameObject);
		}
	}
}
