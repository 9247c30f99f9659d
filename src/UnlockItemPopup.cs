/*
 * Displays an unlocked item or hero. It fills the labels, picks either a hero portrait or a
 * regular icon sprite, then slides the popup in through the PopupSlideInSlideOut on
 * InGameUI.manager.unlockPopupShownPosition; the button handler slides it out again. The object
 * hides itself in Start until Show is called.
 */
using UnityEngine;

public class UnlockItemPopup : MonoBehaviour {
	public UILabel titleLabel;
	public UILabel itemNameLabel;
	public UILabel messageLabel;
	public UILabel descLabel;
	public UISprite iconSprite;
	public UISprite heroIconSprite;
	private float timer;
	public float startDelay = 1;

	
	// Use this for initialization
	void Start () {
		// Show activates the object, so a Show call made before this first Start runs would be
		// undone here.
		this.gameObject.SetActive(false);
	}
	
	public void Show(UnlockedItemData data) {
		this.gameObject.SetActive(true);
		
		timer = startDelay;
		
		titleLabel.text = data.title;
		itemNameLabel.text = data.displayName;
		
		messageLabel.text = data.messageText;
		descLabel.text = data.description;
		
		// Heroes use the portrait sprite named "PORTRAIT_" plus iconName; other kinds show
		// iconName directly. Exactly one of the two sprites stays visible.
		if (data.kind == UnlockedItemData.Kind.HERO) {
			iconSprite.gameObject.SetActive(false);
			heroIconSprite.gameObject.SetActive(true);
			heroIconSprite.spriteName = "PORTRAIT_" + data.iconName;
		}
		else {
			heroIconSprite.gameObject.SetActive(false);
			iconSprite.gameObject.SetActive(true);
			iconSprite.spriteName = data.iconName;
		}
		
		
		startOpening();
	}
	
	public void OnCoolClick() {
		startClosing();
	}
	
	public void startOpening(){
		InGameUI.manager.unlockPopupShownPosition.GetComponent<PopupSlideInSlideOut>().Show();
	}
	
	public void finalizeOpening(){
		
	}
	
	public void startClosing(){
		InGameUI.manager.unlockPopupShownPosition.GetComponent<PopupSlideInSlideOut>().Hide();
	}
	
	public void finalizeClosing(){
	}
	
	void Update () {
	}
}
