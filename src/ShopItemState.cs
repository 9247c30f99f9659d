/*
 * Tracks a player's progress on one shop item: its level, a running timed upgrade and its alert
 * state, backed by a ShopItemDefinition from one of the item sheets. An InitFrom method resolves
 * kindStr to a definition, and Initialize may unlock level 1 at no cost. StartUpgrade records the
 * start time and adds the item to HQ.center.upgradingItems. Update then either refreshes the
 * upgrade bar or finishes the upgrade and raises a DONE alert. ToJson writes the fields needed to
 * describe the state.
 */
using UnityEngine;
using System;
using LitJson;
using TabTale;


/// <summary>
/// used in the player's shop item store, this is what is actually instantiated for the player.
/// </summary>
public class ShopItemState
{
    public string kindStr;
	/// <summary>
	/// A value of 0 means locked, and level n uses definition.levels[n - 1].
	/// </summary>
	public int currentLevel;

	[HideInInspector]
	public ShopItemDefinition definition;

	public bool upgrading = false;
	public DateTime upgradeStartTime;

	public int currentRushPrice;

	public GameObject itemButton;
	public ItemShopUpgradeBarGUI upgradeBar;

	public Alert.Kind alertKind;
	public Alert.Phase alertPhase;
	public bool alertRaised = false;
	public int alertRaisedForLevel = -1;
	public bool alertSeen = false;
	public bool shouldRefreshIcon = true;


    public ShopItemState()
    {
    }

    /// <summary>
    /// Unlocks to level 1 only when the item is still at level 0 and its first level needs no
    /// player level (-1 or 0), no structures and no dragon. A state already above level 0 is left
    /// unchanged. definition.levels[0] must be set.
    /// </summary>
    public void Initialize(ShopItemDefinition sid)
    {
        definition = sid;

        if (currentLevel == 0)
        {
            if (sid.levels[0].playerLevelReq == -1 || sid.levels[0].playerLevelReq == 0)
            {
                if (sid.levels[0].structuresRequired.Count == 0 && sid.levels[0].dragonRequired == null)
                {
                    LevelUp();
                }
            }
        }
    }

    public bool IsLocked()
    {
            return currentLevel == 0;
    }

    public bool canLevelUp()
    {
        // With numLevels 3, levels 0 to 2 can rise and level 3 cannot, so LevelUp stops at the
        // top.
        return (currentLevel + 1) <= definition.numLevels;
    }

    public void LevelUp()
    {
        if (canLevelUp())
        {
            currentLevel++;
        }
    }

    public ShopItemLevel getCurrentLevelDefinition()
    {
        if (currentLevel > 0)
        {
            return (definition.levels[currentLevel - 1]);
        }
        else
            return null;
    }

    /// <summary>
    /// Returns null at the highest level. Update relies on a non-null result while upgrading.
    /// </summary>
    public ShopItemLevel getNextLevelDefinition()
    {
        int nextLevel = currentLevel + 1;
        if (nextLevel <= definition.numLevels)
        {
            return (definition.levels[nextLevel - 1]);
        }
        else
            return null;
    }

    /// <summary>
    /// forLevel counts from 1 and must be at least 1. Above numLevels it returns -1, and the gem
    /// getter behaves the same way.
    /// </summary>
    public int GetCostGold(int forLevel)
    {
        if (forLevel <= definition.numLevels)
            return (definition.levels[forLevel - 1].costGold);
        else
            return -1;
    }

    public int GetCostGem(int forLevel)
    {
        if (forLevel <= definition.numLevels)
            return (definition.levels[forLevel - 1].costGems);
        else
            return -1;
    }

    /// <summary>
    /// Unlike the gold and gem getters, this returns the ore cost only for levels already reached
    /// (forLevel up to currentLevel) and -1 otherwise.
    /// </summary>
    public int GetCostOre(int forLevel)
    {
        if (forLevel <= currentLevel)
            return (definition.levels[forLevel - 1].costOre);
        else
            return -1;
    }

	/// <summary>
	/// Has no bounds check, so it also gives the ore cost of levels not yet reached.
	/// </summary>
	public int GetCostOreLocked(int forLevel)
	{
		return definition.levels[forLevel - 1].costOre;
	}

	/// <summary>
	/// Needs currentLevel to be at least 1.
	/// </summary>
	public int GetCurrentCostOre()
	{
		return definition.levels[currentLevel - 1].costOre;
	}

	/// <summary>
	/// Creates the alert through Alert.createAlert and records its kind, phase, level and flags on
	/// this state, marking the icon for refresh.
	/// </summary>
	public Alert raiseAlert(Alert.Kind alertKind, Alert.Phase phase, int newItemLevel, bool raised, bool seen, string heroID = "")
	{
		bool foundSimilarAlert;

		Alert newAlert = Alert.createAlert(alertKind, phase, newItemLevel, definition.name, heroID, out foundSimilarAlert);
		this.shouldRefreshIcon = true;

		this.alertKind = alertKind;
		this.alertPhase = phase;
		this.alertRaised = raised;
		this.alertRaisedForLevel = newItemLevel;
		this.alertSeen = seen;

		return newAlert;
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();

		writer.WritePropertyName("kindStr");
        // The kind string is rebuilt from the definition rather than taken from kindStr, so
        // definition must be set.
        writer.Write(ShopItemSheetUtil.kindToString(definition.kind, definition.shopType));

        writer.WritePropertyName("currentLevel");
        writer.Write(currentLevel);

		writer.WritePropertyName("upgrading");
		writer.Write(upgrading);

		writer.WritePropertyName("upgradeStartTime");
		// The round-trip format "o" keeps the full date and time as text.
		writer.Write(upgradeStartTime.ToString("o"));

		writer.WritePropertyName("alertRaised");
		writer.Write(alertRaised);

		writer.WritePropertyName("alertPhase");
		writer.Write((int)(alertPhase));

		writer.WritePropertyName("alertRaisedForLevel");
		writer.Write(alertRaisedForLevel);

		writer.WritePropertyName("alertSeen");
		writer.Write(alertSeen);

        writer.WriteObjectEnd();
	}

    /// <summary>
    /// kindStr must already be set. A kind missing from the floor sheet leaves definition unset,
    /// and the other InitFrom methods work the same way with their own sheets.
    /// </summary>
    public void InitFromFloors()
    {
        Debug.LogWarning("GAGAGAGA>>>>>  " + kindStr);
        ShopItemDefinition floorDef = Sheets.floorItemSheet.shopItemDefinitions.ContainsKey(kindStr) ? Sheets.floorItemSheet.shopItemDefinitions[kindStr] : null;

        if (floorDef != null)
        Initialize(floorDef);
    }

    public void InitFromPowers()
    {
        Debug.LogWarning("GAGAGAGA>>>>>  " + kindStr);
        ShopItemDefinition powerDef = Sheets.powerItemSheet.shopItemDefinitions.ContainsKey(kindStr) ? Sheets.powerItemSheet.shopItemDefinitions[kindStr] : null;
        
        if (powerDef != null)
            Initialize(powerDef);
    }

	public void InitFromArmory()
	{
		ShopItemDefinition armoryDef = Sheets.armoryItemSheet.shopItemDefinitions.ContainsKey(kindStr) ? Sheets.armoryItemSheet.shopItemDefinitions[kindStr] : null;

		if (armoryDef != null)
			Initialize(armoryDef);
	}

	/// <summary>
	/// Requires itemButton to carry an ItemShopButtonGUI. A second call while upgrading only logs.
	/// </summary>
	public void StartUpgrade()
	{
		if (!upgrading)
		{
			upgrading = true;
			upgradeStartTime = DateTime.Now;
			HQ.center.upgradingItems.Add(this);

			ItemShopButtonGUI buttonGUI = itemButton.GetComponent<ItemShopButtonGUI>();
			buttonGUI.setAlertVisibilityForStartUpgrade();
		}
		else
		{
			Debug.Log("ERROR: StartUpgrade() called when already upgrading!");
		}
	}

	private void VisualizeUpgradeFinish()
	{
		HQ.center.checkAlerts(alertKind, definition.name, definition.heroID);


		// Raised after checkAlerts and at the new currentLevel, because FinishUpgrade has already
		// levelled the item up.
		raiseAlert(alertKind, Alert.Phase.DONE, currentLevel, true, false, definition.heroID);

		if (HQ.center.uiManager.itemShop.activeSelf)
		{
			if (itemButton != null && itemButton.activeInHierarchy)
			{
				ItemShopButtonGUI buttonGUI = itemButton.GetComponent<ItemShopButtonGUI>();
				// The alert counts as seen only when the shop is open and the button is active and
				// in sight.
				if (!buttonGUI.outOfSight)
				{
					alertSeen = true;
				}
				upgradeBar.RefreshOnUpgradeFinish();
			}
		}
		HQ.center.uiManager.refreshAllAlerts();
		HQ.center.uiManager.itemShopGUI.heroList.refreshAllHeroAlerts();
	}

	private void VisualizeUpgradeUpdate(float secondsPassed, float secondsInUpgradeDuration)
	{
		// Each link is null-checked, so nothing is drawn while any part of the UI chain is
		// missing.
		if (HQ.center != null && HQ.center.uiManager != null && HQ.center.uiManager.itemShop != null)
		{
			if (HQ.center.uiManager.itemShop.activeSelf)
			{
				if (itemButton != null && itemButton.activeInHierarchy)
				{
					upgradeBar.RefreshOnUpdate(secondsPassed, secondsInUpgradeDuration);
				}
			}
		}
	}

	public void FinishUpgrade()
	{
		upgrading = false;
		LevelUp();

		HQ.center.upgradingItems.Remove(this);
	}

	public void Update()
	{
		if (upgrading)
		{
			// The duration comes from the level being upgraded to. With upgradeTime 60, at 61
			// seconds after upgradeStartTime the item finishes and goes from level 1 to 2. At 30
			// seconds the bar is refreshed with 30 of 60.
			float upgradeDurationSeconds = getNextLevelDefinition().upgradeTime;

			TimeSpan dtSpan = (DateTime.Now - upgradeStartTime);
			if ((float)dtSpan.TotalSeconds > upgradeDurationSeconds)
			{
				// FinishUpgrade runs first so that the DONE alert carries the new level.
				FinishUpgrade();
				VisualizeUpgradeFinish();
			}
			else
			{
				VisualizeUpgradeUpdate((float)dtSpan.TotalSeconds, upgradeDurationSeconds);
			}
		}
	}
}
