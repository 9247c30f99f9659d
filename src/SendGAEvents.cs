/*
 * Sends GameAnalytics design events for store navigation, purchases, rating prompts and social
 * pop-ups, built as colon-separated ids. The store entry point and the selected tab are remembered
 * in fields. OpenRMStore must come before tab clicks, and UserClickOnItem before
 * UserCompletedPurchase, for those ids to carry the right context. World and level ids come from
 * HQ.center.gameAnalyticsEvents, fetched in Start, which also publishes the instance through a
 * static field.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class SendGAEvents : MonoBehaviour {
    public static SendGAEvents instanc = null;

    GameAnalyticsEvents gaParameters;

    string opendFromLocation=string.Empty;
    string tabIsSelected=string.Empty;
    string itemClick = string.Empty;
    string storeOrigin = string.Empty;

    void Start()
    {
        instanc = this;
        gaParameters = HQ.center.gameAnalyticsEvents;
    }

    //Store
    public void OpenRMStore(string origin)
    {
        // Kept for later tab, video and purchase events, and empty until the store has been opened
        // once.
        opendFromLocation = origin;
        GameAnalytics.NewDesignEvent("store_enter:" + origin);
    }

    public void ClickOnCoinsTab()
    {
        tabIsSelected = "coins";
        // For example, after OpenRMStore("main") this sends "coins_tab:main".
        GameAnalytics.NewDesignEvent(tabIsSelected + "_tab:" + opendFromLocation);
    }

    public void ClickOnGemsTab()
    {
        tabIsSelected = "gems";
        GameAnalytics.NewDesignEvent(tabIsSelected + "_tab:" + opendFromLocation);
    }

    public void ClickOnHeroesTab()
    {
        tabIsSelected = "hero";
        GameAnalytics.NewDesignEvent(tabIsSelected + "_tab:" + opendFromLocation);
    }

    public void ClickOnUpgradesTab()
    {
        tabIsSelected = "upgrades";
        GameAnalytics.NewDesignEvent(tabIsSelected + "_tab:" + opendFromLocation);
    }

    public void UserClickOnVideoReward()
    {
        GameAnalytics.NewDesignEvent(tabIsSelected + "_video:" + opendFromLocation);
    }

    public void UserClickOnItem(string itemId, string originPurchase)
    {
        storeOrigin = originPurchase;

        // Only purchases whose origin is exactly "rm_store" are recorded. Any other origin still
        // overwrites storeOrigin, which keeps UserCompletedPurchase silent.
        if (storeOrigin == "rm_store")
        {
            itemClick = itemId;

            if (opendFromLocation == "level_counter")
            {
                // When the store was opened from the level counter, the id carries the world and
                // the level: buy_gems_level:<world>:<level>:<item>.
                GameAnalytics.NewDesignEvent("buy_gems_level:" + gaParameters.getWorldID() + ":" + gaParameters.formatedLevelID() + ":" + itemId);
            }
            else
            {
                GameAnalytics.NewDesignEvent("buy_" + tabIsSelected + ":" + itemId);
            }
        }
    }

    public void UserCompletedPurchase()
    {
        if (storeOrigin == "rm_store")
        {
            if (opendFromLocation == "level_counter")
            {
                GameAnalytics.NewDesignEvent("buy_gems_level_completed:" + gaParameters.getWorldID() + ":" + gaParameters.formatedLevelID() + ":" + itemClick);
            }
            else
            {
                GameAnalytics.NewDesignEvent("buy_" + tabIsSelected + "_completed:" + itemClick);
            }
        }
    }

    //Rating
    public void RateUsShowToUser()
    {
        GameAnalytics.NewDesignEvent("rate_us");   
    }

    public void UserClickedOnRateNow()
    {
        GameAnalytics.NewDesignEvent("rate_now");     
    }

    public void UserClickedOnRateLater(bool state)
    {
        // The bool is appended in its string form, True or False.
        GameAnalytics.NewDesignEvent("rate_later:" + state);   
    }

    public void FbPopUp(string value)
    {
        GameAnalytics.NewDesignEvent("facebook_popup:" + value); 
    }

    public void DailyRewardPopUp(string facebook_status,string video_available, string video_watched)
    {
        GameAnalytics.NewDesignEvent("daily_reward:" + facebook_status + ":" + video_available + ":" + video_watched);
    }
}
