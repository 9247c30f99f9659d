/*
 * Drives the progress bar shown on a shop item button while that item upgrades. It fills the bar,
 * shows the remaining time as hh:mm:ss, and shows a rush price that falls linearly from the next
 * level's rushCost to zero as the upgrade advances. Initialize must run first, because it caches
 * the sprite, the labels and the ItemShopGUI found by walking up the hierarchy, and the other
 * methods use those caches. Each refresh writes the new rush price into the shared ShopItemState
 * and then asks ItemShopGUI to refill the owning button from it.
 */
using System;
using UnityEngine;

public class ItemShopUpgradeBarGUI : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
	}

    /// <summary>
    /// Shared with ItemShopGUI and the confirm panel; its currentRushPrice is overwritten on every
    /// refresh.
    /// </summary>
    [HideInInspector] public ShopItemState itemState;

    private UISprite uiProgressSprite;
    private ItemShopGUI itemShopGUI;
    private GameObject rushLabel;
    private GameObject rushPriceLabel;
    private UILabel priceLabel;
    private UILabel uiRushPriceLabel;
    private UILabel uiTimerLabel;

    public void Initialize(ShopItemState itemState) {
        uiProgressSprite = GetComponent<UISprite>();
        Transform buyButtonTransform = transform.parent.Find("BuyButton");
        // These lookups assume a fixed nesting: ItemShopGUI sits four parents up and
        // ItemShopButtonGUI two parents up, so moving this object in the hierarchy breaks them.
        itemShopGUI = transform.parent.parent.parent.parent.GetComponent<ItemShopGUI>();
        rushLabel = transform.Find("RushLabel").gameObject;
        rushPriceLabel = transform.Find("RushPriceLabel").gameObject;
        priceLabel = transform.parent.parent.GetComponent<ItemShopButtonGUI>().priceLabel;
        uiRushPriceLabel = rushPriceLabel.GetComponent<UILabel>();
        uiTimerLabel = transform.FindChild("TimerBg/TimerLabel").GetComponent<UILabel>();

        this.itemState = itemState;

        // Only an item that is already upgrading gets a rush price; otherwise the bar is simply
        // hidden.
        if (itemState.upgrading) {
            itemState.currentRushPrice = calculateRushPrice(-1);
            uiRushPriceLabel.text = itemState.currentRushPrice.ToString();
        }
        gameObject.SetActive(itemState.upgrading);
    }
    public void StartUpgradeGUIUpdate() {
        itemState.currentRushPrice = calculateRushPrice(-1);
        uiRushPriceLabel.text = itemState.currentRushPrice.ToString();
        gameObject.SetActive(true);
        itemShopGUI.FillButtonData(transform.parent.parent.gameObject, itemState);
    }

    /// <summary>
    /// A negative timeParam means progress comes from the wall clock: seconds elapsed since
    /// upgradeStartTime divided by the next level's upgradeTime, capped at 1. Example: rushCost
    /// 100, upgradeTime 60 and 15 s elapsed give progress 0.25 and a price of 75; at or past 60 s
    /// the price is 0. A zero upgradeTime returns 0 before any division.
    /// </summary>
    public int calculateRushPrice(float timeParam = -1) {
        ShopItemLevel nextLevel = itemState.getNextLevelDefinition();
        if (nextLevel.upgradeTime == 0) {
            return 0;
        }

        TimeSpan diff = DateTime.Now - itemState.upgradeStartTime;

        if (timeParam < 0) {
            timeParam = (float)diff.TotalSeconds / nextLevel.upgradeTime;
            if (timeParam > 1) {
                timeParam = 1;
            }
        }

        // Truncation drops the fraction, so 100 * (1 - 0.333) = 66.7 is shown as 66.
        double result = nextLevel.rushCost * (1- timeParam);
        return (int)Math.Truncate(result);
    }

    public void RefreshOnUpgradeFinish() {
        gameObject.SetActive(false);
        itemShopGUI.FillButtonData(transform.parent.parent.gameObject, itemState);

        //refresh confirm panel if opened
        if (itemShopGUI.confirmPanel.activeSelf) {
            ItemShopConfirmPanelGUI confirmPanel = itemShopGUI.confirmPanel.GetComponent<ItemShopConfirmPanelGUI>();

            //again, same item
            if (itemState == confirmPanel.chosenItemState) {
                confirmPanel.announceUpgradeComplete();
            }
        }

    }

    /// <summary>
    /// Progress is supplied by the caller here, so calculateRushPrice uses that value instead of
    /// DateTime.Now.
    /// </summary>
    public void RefreshOnUpdate(float secondsPassed, float secondsInUpgradeDuration) {
        float progress = secondsPassed / secondsInUpgradeDuration;

        itemState.currentRushPrice = calculateRushPrice(progress);
        uiRushPriceLabel.text = itemState.currentRushPrice.ToString();
        itemShopGUI.FillButtonData(transform.parent.parent.gameObject, itemState);
        uiProgressSprite.fillAmount = progress;
        float secondsLeft = secondsInUpgradeDuration - secondsPassed;
        string timeText = "";
        float numberOfSecondsInDay = 1 * 24 * 60 * 60;
        float numberOfSecondsInHour = 1 * 60 * 60;
        float numberOfSecondsInMinute = 1 * 60;

        // days stays 0, so whole days fold into the hour field; "d2" pads each part to at least
        // two digits. Example: 90061 s left gives hours 25, minutes 1 and seconds 1, shown as
        // 25:01:01.
        float days = 0;
        float hours = Mathf.Floor((secondsLeft - (days * numberOfSecondsInDay)) / numberOfSecondsInHour);
        float minutes = Mathf.Floor((secondsLeft - (days * numberOfSecondsInDay + hours * numberOfSecondsInHour)) / numberOfSecondsInMinute);
        float seconds = Mathf.Floor((secondsLeft ) - (days * numberOfSecondsInDay + hours * numberOfSecondsInHour + minutes * numberOfSecondsInMinute));
        timeText += ((int)hours).ToString("d2") + ":" + ((int)minutes).ToString("d2") + ":" + ((int)seconds).ToString("d2");

        uiTimerLabel.text = timeText;
    }
}
