/*
 * Shows the player's remaining daily attacks, the countdown to the next refill and a gem price for
 * refilling, and refreshes them every frame while active. The label texts set in the editor are
 * captured on the first Update and used as fixed prefixes. A refill slot event also triggers a
 * refresh. The refill timer is looked up by name each time the panel is enabled.
 */
using UnityEngine;

public class UIPermissionPanel : MonoBehaviour 
{
	public int gemsPerSecond;
	public float discountFactor;
	public UIButton closeButton;
	public UIButton buyButton;
	public UILabel princessConquestLabel;
	public UILabel timeTillNextPermissionLabel;
	public UILabel refillPermissionsLabel;
	public UILabel priceLabel;
	string princessConquestText;
	string timeTillNextPermissionText;
	string text;
	Timer refillingTimer;
	private UISprite buttonSprite;
	bool initialized = false;
	// Use this for initialization
		
	void Start () 
	{
		buttonSprite = closeButton.GetComponent<UISprite>();
		EventManager.manager.refillSlotChangedEvent += onRefillSlotChanged;
	}
	
	void OnDestroy()
	{
		EventManager.manager.refillSlotChangedEvent -= onRefillSlotChanged;
	}
		
	void onRefillSlotChanged(){
		// refreshButtonsAndTexts runs right after this and sets the buy button's visibility again
		// from the same counts.
		buyButton.gameObject.SetActive(HQ.center.playerState.remainingAttacks == Sheets.maxAttacksPerDay);
		refreshButtonsAndTexts();
	}
	
	void OnEnable(){
		refillingTimer = ActivityCenter.GetByName("PermissionRefill") as Timer;
	}
	
	void OnDisable(){
	}
	
	public void show(){
		this.gameObject.SetActive(true);
	} 
	
	public void onClose(){
		this.gameObject.SetActive(false);
	}
	// Update is called once per frame
	void Update () {
		if(!initialized){
			initialized = true;
			// Captured once, so later rewrites append to the editor text instead of compounding on
			// the previous frame's output.
			princessConquestText = princessConquestLabel.text;
			timeTillNextPermissionText = timeTillNextPermissionLabel.text;	 
		}
		refreshButtonsAndTexts();		
	}
	
	void refreshButtonsAndTexts(){
		
		// With no player state, the buy controls are hidden and the labels keep their last text.
		if(HQ.center.playerState == null){
			this.buyButton.gameObject.SetActive(false);
			timeTillNextPermissionLabel.gameObject.SetActive(false);
			this.refillPermissionsLabel.gameObject.SetActive(false);
			return;
		}
		
		princessConquestLabel.text = princessConquestText + " " + HQ.center.playerState.remainingAttacks.ToString() + "/" + Sheets.maxAttacksPerDay.ToString();
		// The price is computed only when the timer was found, since currentPrice reads its
		// percent whenever any attacks are missing.
		if(refillingTimer != null){
			timeTillNextPermissionLabel.text = timeTillNextPermissionText + refillingTimer.FormattedTime();
			
			priceLabel.text = currentPrice().ToString();
		}
		
		bool buyButtonActive = HQ.center.playerState.remainingAttacks < Sheets.maxAttacksPerDay;
		buyButton.gameObject.SetActive(buyButtonActive);
		timeTillNextPermissionLabel.gameObject.SetActive(buyButtonActive);
		this.refillPermissionsLabel.gameObject.SetActive(buyButtonActive);
	}
	
	public int currentPrice(){
		int numRefillTics = Sheets.maxAttacksPerDay - HQ.center.playerState.remainingAttacks;
		// Example: max 5, remaining 2 and gemsPerSecond 3 give 3 tics, so (3-1)*60*3 = 360, plus
		// round(0.5*60) = 30 at timer percent 0.5, for 390. With full attacks the price is 0.
		int price = numRefillTics == 0 ? 0 :  (numRefillTics -1) * 60 * gemsPerSecond;
		if(numRefillTics > 0){
			price += Mathf.RoundToInt(refillingTimer.percent * 60);
		}
		
		return Mathf.RoundToInt(price);
	}
	
	public void onBuy(){
		
	}
}
