/*
 * Builds a row of hero buttons in the first Update after the list is enabled, using templateItem
 * as the first button and cloning it for the rest. heroItems and items are parallel lists in
 * heroDefs order, so a tapped button's index gives its hero. The selection, taken from the saved
 * hero or the first purchased one, is shown with grayed icons, locks, a highlight and alert marks.
 * Disabling the list or restoring a purchase clears listRefilled, so the row is rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

// The heroes' list (item shop's stats tab, battle screen): one button per hero, tapping one selects him.
public class HeroList : MonoBehaviour
{
	public GameObject templateItem;

	[HideInInspector]
	public bool listRefilled = false;

	private HeroItemDefinition selected;
	private List<HeroItemDefinition> heroItems = new List<HeroItemDefinition>();
	private List<GameObject> items = new List<GameObject>();

	public HeroItemDefinition selectedHeroDef {
		get {
			if (selected == null) {
				if (HQ.center.playerState.selectedHero == string.Empty)
					selectFirstUnlockedHero();
				else
					selected = createHeroItem(HQ.center.playerState.selectedHero);
			}
			return selected;
		}
	}

	void Start() {
		// Only the template is hooked here, and only once; clones are hooked as they are made in
		// fillList.
		UIEventListener.Get(templateItem).onClick += this.onHeroTapHandler;
	}

	void OnDisable() {
		listRefilled = false;
		// Clearing selected makes the next rebuild take the saved hero again.
		selected = null;
	}

	void Update() {
		if (!listRefilled) {
			fillList();
			listRefilled = true;
		}
	}

	private HeroItemDefinition createHeroItem(string heroID) {
		HeroItemDefinition heroItem = new HeroItemDefinition();
		heroItem.heroID = heroID;
		// The hero's id must be a key of mapState.heroes, or the indexer throws.
		heroItem.locked = !HQ.center.mapState.heroes[heroID].purchased;
		return heroItem;
	}

	public void selectFirstUnlockedHero() {
		foreach (KeyValuePair<string, HeroDef> kvp in Sheets.mapSheet.heroDefs) {
			if (HQ.center.mapState.heroes[kvp.Key].purchased) {
				selected = createHeroItem(kvp.Key);
				// The choice is stored in playerState but is not saved here.
				HQ.center.playerState.selectedHero = kvp.Key;
				break;
			}
		}
		refreshItems();
	}

	private void fillList() {
		// The id is read before the rebuild, and the new item with that id then becomes selected,
		// because the old items are dropped.
		string selectedID = selectedHeroDef.heroID;
		// The loop starts at 1 because items[0] is templateItem itself, which is kept and reused.
		for (int i = 1; i < items.Count; i++) {
			Destroy(items[i]);
		}
		items.Clear();
		heroItems.Clear();
		UIWidget templateWidget = templateItem.GetComponent<UIWidget>();
		foreach (KeyValuePair<string, HeroDef> kvp in Sheets.mapSheet.heroDefs) {
			HeroItemDefinition heroItem = createHeroItem(kvp.Key);
			if (kvp.Key == selectedID) {
				selected = heroItem;
			}
			GameObject item = templateItem;
			if (items.Count > 0) {
				item = Instantiate(templateItem, templateItem.transform.position, templateItem.transform.rotation) as GameObject;
				item.transform.parent = templateItem.transform.parent;
				item.transform.localScale = templateItem.transform.localScale;
				// Buttons sit side by side: with a width of 100, the third hero is placed 200 to
				// the right of the template.
				item.transform.localPosition = templateItem.transform.localPosition + new Vector3(items.Count * templateWidget.width, 0, 0);
				item.name = "HeroItem" + items.Count;
				UIEventListener.Get(item).onClick += this.onHeroTapHandler;
			}
			heroItems.Add(heroItem);
			items.Add(item);
		}
		refreshItems();
	}

	private void refreshItems() {
		for (int i = 0; i < items.Count; i++) {
			HeroItemDefinition heroItem = heroItems[i];
			HeroDef heroDef = Sheets.mapSheet.heroDefs[heroItem.heroID];
			items[i].GetComponent<UISprite>().spriteName = heroItem.locked ? heroDef.iconName + "_gray" : heroDef.iconName;
			items[i].transform.Find("Lock").gameObject.SetActive(heroItem.locked);
			// The highlight compares ids rather than instances, so it still holds after a rebuild.
			items[i].transform.Find("HighlightSprite").gameObject.SetActive(selected != null && heroItem.heroID == selected.heroID);
		}
		refreshAllHeroAlerts();
	}

	public void refreshAllHeroAlerts() {
		for (int i = 0; i < items.Count; i++) {
			HeroItemDefinition heroItem = heroItems[i];
			HeroDef heroDef = Sheets.mapSheet.heroDefs[heroItem.heroID];
			string powerItemName = Sheets.powerItemSheet.shopItemDefinitions[heroDef.defaultPowerKind.ToString()].name;
			bool alert = HQ.center.checkAlerts(Alert.Kind.HERO_UNLOCKED, heroItem.heroID, heroItem.heroID) != null
				|| HQ.center.checkAlerts(Alert.Kind.STATS, string.Empty, heroItem.heroID) != null
				|| HQ.center.checkAlerts(Alert.Kind.POWER, powerItemName, heroItem.heroID) != null;
			// Locked heroes never show an alert mark.
			items[i].transform.Find("AlertSprite").gameObject.SetActive(alert && !heroItem.locked);
		}
	}

	public void removeUnlockedHeroAlertIfAny() {
		if (selected == null) {
			return;
		}
		Alert alert = HQ.center.checkAlerts(Alert.Kind.HERO_UNLOCKED, selected.heroID, selected.heroID);
		if (alert != null) {
			HQ.center.alerts.Remove(alert);
			refreshAllHeroAlerts();
		}
	}

	public void onHeroTapHandler(GameObject item) {
		AudioController.Play("button");
		HeroItemDefinition heroItem = heroItems[items.IndexOf(item)];
		if (HQ.center.tutorialState.mageUnlockSelectStarted && !HQ.center.tutorialState.mageUnlockSelectDone) {
			// During the mage-unlock tutorial, only the hero that unlocks after the tutorial
			// wizard island can be picked; any other tap shows a hint and is ignored.
			if (Sheets.mapSheet.heroDefs[heroItem.heroID].unlocksAfterIsland != HQ.center.uiManager.mapScript.wizardUnlockTutorialIslandLoc.name) {
				PrincessBubbleMap.Show("Don't fool around, just tap the Wizard icon!", false);
				return;
			}
			HQ.center.tutorialState.mageUnlockSelectDone = true;
			HQ.center.uiManager.mapTutorialPanel.mageUnlockSelectFinger.SetActive(false);
			PrincessBubbleMap.Hide();
		}
		selected = heroItem;
		// A locked hero can be highlighted, but it is not made the player's selected hero or
		// saved.
		if (!heroItem.locked) {
			HQ.center.playerState.selectedHero = heroItem.heroID;
			HQ.center.SaveGame();
		}
		refreshItems();
		// The screen that gets refreshed depends on whether this list is the item shop's list.
		if (HQ.center.uiManager.itemShopGUI.heroList == this) {
			HQ.center.uiManager.itemShopGUI.switchTabTo(Alert.Kind.STATS);
		}
		else {
			HQ.center.uiManager.battleScreenGUI.rebuildAllLists();
		}
	}

	// A hero paid for with real money joins the player.
	public void buyHero(string heroID) {
		restoreBuyHero(heroID);
		bool brandNew;
		Alert.createAlert(Alert.Kind.HERO_UNLOCKED, Alert.Phase.NEW, 0, heroID, heroID, out brandNew);
		EventManager.manager.HeroBoughtSuccess(heroID);
		HQ.center.uiManager.refreshAllAlerts();
	}

	// A hero bought earlier (restored purchase) is the player's again.
	public void restoreBuyHero(string heroID) {
		HQ.center.mapState.heroes[heroID].purchased = true;
		// Clearing listRefilled makes the next Update rebuild the row with the newly owned hero.
		listRefilled = false;
		HQ.center.SaveGame();
	}
}
