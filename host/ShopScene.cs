// The host's table for the map scene's shops (the item shop, the special items) and the real-money shop prefabs.
using System;
using UnityEngine;

/// <summary>
/// Builds the map scene's item shop and special-items panel into the current Build table, and
/// registers factories for the two real-money shop prefabs; every path is resolved by Build.Obj, so
/// asking for the same path twice returns the same object with any missing components added.
/// </summary>
public static class ShopScene
{
	/// <summary>
	/// Root paths that every shop object below hangs from; Build.Obj creates "UI Root (2D)" and
	/// "Camera" on the way if the map scene has not made them yet.
	/// </summary>
	const string Shop = "UI Root (2D)/Camera/ItemShopPanel";
	const string Special = "UI Root (2D)/Camera/SpecialItemsPanel";

	// Adds this part's prefabs to Engine.Prefabs.
	public static void Register()
	{
		// Each factory runs only when the prefab is requested, and RealMoneyShopPanel starts its
		// own Build table, so each call returns a fresh tree; the two entries differ only in the
		// root's name.
		Engine.Prefabs["Prefabs/RealMoneyShopPanel"] = () => RealMoneyShopPanel("RealMoneyShopPanel");
		Engine.Prefabs["Prefabs/RealMoneyShopPanelMini"] = () => RealMoneyShopPanel("RealMoneyShopPanelMini");
	}

	// Builds this part's objects (Build.Begin has run).
	public static void Make()
	{
		// Build.Add returns the UIManager already on "UI Root (2D)" if the map scene added one;
		// Tables runs MapScene.Make before this, and the next lines read ui.mapTutorialPanel, so
		// that field must already be set when this runs.
		UIManager ui = Build.Add<UIManager>("UI Root (2D)");
		ItemShopGUI shop = Build.Add<ItemShopGUI>(Shop);
		ui.itemShop = shop.gameObject;
		shop.bubbleMap = ui.mapTutorialPanel.princessBubble.GetComponent<PrincessBubbleMap>();

		shop.confirmPanel = Panel(Shop + "/ConfirmPanel", typeof(ItemShopConfirmPanelGUI), "BuyItemNameLabel", "ForAmountLabel");
		shop.rmShopPage = Build.Obj(Shop + "/RMStorePage");
		shop.tabsPanel = Build.Obj(Shop + "/TabsPanel");
		shop.floorsButton = Tab("FloorsButton", "Floors");
		shop.powersButton = Tab("PowersButton", "Powers");
		shop.statsButton = Tab("StatsButton", "Heroes");
		shop.guideBookButton = Tab("GuideBookButton", "Guide");
		shop.rmStoreButton = Tab("RMStoreButton", "Shop");
		shop.tabLabel = Label(Shop + "/TabLabel", "");
		// Obj makes BackgroundPanel as a bare parent on the way to the yellow sprite; the panel
		// field takes that parent, not the sprite.
		shop.backgroundPanel = Build.Obj(Shop + "/BackgroundPanel/ItemShopBgYellow", typeof(UISprite)).transform.parent.gameObject;
		shop.locatorOpenPosition = Build.Obj(Shop + "/LocatorOpen", typeof(UIWidget));
		shop.locatorClosedPosition = Build.Obj(Shop + "/LocatorClosed", typeof(UIWidget));
		// The open locator stays at the local origin while the closed one sits 1000 units below
		// it.
		shop.locatorClosedPosition.transform.localPosition = new Vector3(0, -1000, 0);
		shop.alertArrowUp = Build.Obj(Shop + "/Arrows/AlertArrowUp", typeof(UISprite), typeof(ItemShopAlertArrow));
		shop.alertArrowDown = Build.Obj(Shop + "/Arrows/AlertArrowDown", typeof(UISprite), typeof(ItemShopAlertArrow));
		shop.guideBookPage = Build.Obj(Shop + "/GuideBookPage");
		shop.guideBookInStore = Build.Obj(Shop + "/GuideBookPage/GuideBook", typeof(GuideBook), typeof(GuideBookBottom));

		shop.heroPanel = Build.Obj(Shop + "/HeroPanel");
		shop.heroNameLabel = Label(Shop + "/HeroPanel/HeroNameLabel", "");
		shop.heroDescLabel = Label(Shop + "/HeroPanel/HeroDescLabel", "");
		shop.heroSelector = Build.Obj(Shop + "/HeroPanel/ScrollViewHeroes", typeof(UIScrollView), typeof(HeroList));
		string hero = Shop + "/HeroPanel/ScrollViewHeroes/HeroItem0";
		// The single hero item is the template HeroList copies; its Lock, HighlightSprite and
		// AlertSprite children are made next.
		shop.heroSelector.GetComponent<HeroList>().templateItem = Build.Obj(hero, typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
		foreach (string child in new[] { "Lock", "HighlightSprite", "AlertSprite" })
			Build.Obj(hero + "/" + child, typeof(UISprite));

		shop.scrollView = Build.Obj(Shop + "/ScrollView", typeof(UIScrollView), typeof(UIPanel));
		shop.scrollView.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		Build.Obj(Shop + "/ScrollView/BottomHolder", typeof(UIWidget));
		// The card built here is the only item card; the shop copies it for each item.
		shop.templateItem = Card(shop, Shop + "/ScrollView/ItemButton1");

		foreach (string kind in new[] { "Coin", "Gem" })
		{
			Build.Obj("UI Root (2D)/Camera/" + kind + "PlusButton", typeof(UISprite), typeof(BoxCollider));
			// The handler name is built from the kind, so the Coin button calls
			// "onCoinPlusButtonClickHandler" and the Gem button "onGemPlusButtonClickHandler" on
			// the UIManager; renaming either kind breaks that lookup.
			Build.Add<UIButton>("UI Root (2D)/Camera/" + kind + "PlusButton").onClick.Add(new EventDelegate(ui, "on" + kind + "PlusButtonClickHandler"));
		}
		SpecialItems();
	}

	// A shop tab button on the navigation bar.
	static GameObject Tab(string name, string text)
	{
		string path = Shop + "/TabsPanel/" + name;
		GameObject go = Build.Obj(path, typeof(UISprite), typeof(BoxCollider));
		Label(path + "/Label", text);
		// AlertSprite is made active with the others, then the Off call below finds the same
		// object and deactivates it, so the order of these two steps can't be swapped without
		// losing the sprite.
		foreach (string child in new[] { "IconSprite", "Lock", "AlertSprite", "CloseBg", "CloseBg/BackArrow" })
			Build.Obj(path + "/" + child, typeof(UISprite));
		Build.Off(path + "/AlertSprite");
		return go;
	}

	// The item shop's card: the template the shop copies for each item.
	static GameObject Card(ItemShopGUI shop, string path)
	{
		// Builds the card in whatever order is convenient: when a Label call creates a child's
		// parent first, as with AlertSprite, the later Obj call just adds the missing UISprite to
		// that existing object.
		GameObject go = Build.Obj(path, typeof(UISprite), typeof(UIButton), typeof(UIDragScrollView), typeof(BoxCollider), typeof(ItemShopButtonGUI));
		ItemShopButtonGUI card = go.GetComponent<ItemShopButtonGUI>();
		card.itemShopGUI = shop;
		card.itemIcon = Build.Add<UISprite>(path + "/ItemIcon");
		Build.Obj(path + "/ItemIcon/UnknownSprite", typeof(UISprite));
		card.itemIconGray = Build.Add<UISprite>(path + "/ItemIconGray");
		card.nameLabel = Label(path + "/NameLabel", "");
		card.priceLabel = Label(path + "/PriceLabel", "");
		card.goldIcon = Build.Add<UISprite>(path + "/GoldIcon");
		card.lockedLabel = Label(path + "/LockedLabel", "");
		card.descLabel = Label(path + "/DescLabel", "");
		Label(path + "/HintNextLevelLabel", "");
		Label(path + "/AlertSprite/Label", "");
		Build.Obj(path + "/AlertSprite", typeof(UISprite));
		Build.Obj(path + "/BottomLine", typeof(UISprite));
		card.descButton = Build.Add<UIButton>(path + "/DescButton");
		// Add made DescButton with only its UIButton; this adds the sprite and collider to that
		// same object, and BuyButton below follows the same pattern.
		Build.Obj(path + "/DescButton", typeof(UISprite), typeof(BoxCollider));
		card.buyButton = Build.Add<UIButton>(path + "/BuyButton");
		Build.Obj(path + "/BuyButton", typeof(UISprite), typeof(BoxCollider), typeof(ItemShopBuyButtonGUI));
		card.upgradeLabel = Label(path + "/BuyButton/Label", "UPGRADE");
		Build.Obj(path + "/BuyButton/GemIcon", typeof(UISprite));
		string bar = path + "/BuyButton/UpgradeBar";
		card.upgradeBarGUI = Build.Add<ItemShopUpgradeBarGUI>(bar);
		Build.Obj(bar, typeof(UISprite));
		Label(bar + "/RushLabel", "SKIP");
		Label(bar + "/RushPriceLabel", "");
		Build.Obj(bar + "/RushGoldIcon", typeof(UISprite));
		Label(bar + "/TimerBg/TimerLabel", "");
		Build.Obj(bar + "/TimerBg", typeof(UISprite));
		card.levelBar = Build.Obj(path + "/LevelBar");
		for (int i = 1; i <= 5; i++)
			Build.Obj(path + "/LevelBar/Level" + i + "/Reached", typeof(UISprite)).transform.parent.gameObject.AddComponent<UISprite>();
		card.statsWidget = Build.Add<ItemShopStatsWidget>(path + "/StatsWidget1");
		Build.Obj(path + "/StatsWidget1", typeof(UIWidget));
		card.statsWidget.statNameLabel = Label(path + "/StatsWidget1/NameLabel", "");
		card.statsWidget.statValue1Label = Label(path + "/StatsWidget1/Value1Label", "");
		card.statsWidget.arrowLabel = Label(path + "/StatsWidget1/ArrowLabel", "->");
		card.statsWidget.statValue2Label = Label(path + "/StatsWidget1/Value2Label", "");
		// The blink sprite starts inactive.
		card.blinkSprite = Build.Off(path + "/BlinkSprite", typeof(UISprite)).GetComponent<UISprite>();
		card.buyButtonFrame = Build.Add<UISprite>(path + "/BuyButtonFrame");
		card.shortUpgradeBarCover = Build.Add<UISprite>(path + "/ShortUpgradeBarCover");
		card.shortUpgradeBarAmount = Build.Add<UISprite>(path + "/ShortUpgradeBarAmount");
		return go;
	}

	// The special items: the armours, the swords and the potions, their trade and what is equipped.
	static void SpecialItems()
	{
		// The three lists share one SpecialItemsScrollView; only the potions list, "ITEMS", gets
		// trade buttons.
		SpecialItemsPanelGUI panel = Build.Add<SpecialItemsPanelGUI>(Special);
		panel.armorList = ItemList("ArmorList", "ARMOR", false);
		panel.swordList = ItemList("SwordList", "SWORD", false);
		panel.itemList = ItemList("ItemList", "ITEMS", true);
		panel.confirmPanel = Panel(Special + "/ConfirmPanel", typeof(SpecialItemConfirmPanel), "TradeItemNameLabel", "ForAmountLabel");
		panel.infoPanel = Panel(Special + "/InfoPanel", typeof(SpecialItemInfoGUI), "NameLabel", "DescLabel", "LockedLabel");
		// Panel has already made OKButton with a sprite and collider, so this only looks it up and
		// hands it to the info script.
		panel.infoPanel.GetComponent<SpecialItemInfoGUI>().okButton = Build.Obj(Special + "/InfoPanel/OKButton");
		Build.Obj(Special + "/InfoPanel/ItemSprite", typeof(UISprite));
		Build.Obj(Special + "/SelectedScrollView/EquippedIcon", typeof(UISprite));
		Build.Obj(Special + "/SelectedScrollView", typeof(UIScrollView));
		Build.Obj(Special + "/Bg", typeof(UISprite));
	}

	// One list of the special items panel: its category and the item template (with a trade button for potions).
	static GameObject ItemList(string name, string category, bool trade)
	{
		string path = Special + "/SpecialItemsScrollView/" + name;
		// Repeated on each of the three calls; after the first it only finds the existing scroll
		// view.
		Build.Obj(Special + "/SpecialItemsScrollView", typeof(UIScrollView), typeof(UIPanel));
		GameObject list = Build.Obj(path, typeof(SpecialItemsListGUI), typeof(UIWidget), typeof(BoxCollider));
		Label(path + "/CategoryLabel", category);
		string item = path + "/ItemWidget";
		// The ItemWidget under each list is that list's template item.
		list.GetComponent<SpecialItemsListGUI>().templateItem = Build.Obj(item, typeof(UIWidget), typeof(SpecialItemGUI));
		Build.Obj(item + "/ItemButton", typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
		Build.Obj(item + "/ItemButton/InfoButton", typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
		foreach (string child in new[] { "HighlightIcon", "LockedSprite", "AmountBg" })
			Build.Obj(item + "/ItemButton/" + child, typeof(UISprite));
		Label(item + "/ItemButton/AmountLabel", "");
		Label(item + "/NameLabel", "");
		if (trade)
		{
			Build.Obj(item + "/TradeButton", typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
			Build.Obj(item + "/TradeButton/GoldIcon", typeof(UISprite));
			Build.Obj(item + "/TradeButton/GemIcon", typeof(UISprite));
			Label(item + "/TradeButton/TradeLabel", "");
			Label(item + "/TradeButton/PriceLabel", "");
		}
		return list;
	}

	// The real-money shop (the big one inside the item shop's store page, or the mini one over the map).
	static GameObject RealMoneyShopPanel(string name)
	{
		// Clears the shared table, so paths resolve only among this panel's objects and the same
		// names can be built again for the mini panel.
		Build.Begin();
		GameObject root = Build.Obj(name, typeof(UIPanel), typeof(RealMoneyShopGUI));
		RealMoneyShopGUI gui = root.GetComponent<RealMoneyShopGUI>();
		gui.anchoreTo = root.GetComponent<UIPanel>();
		Build.Obj(name + "/BlockWaitForRespone", typeof(UIWidget));
		Label(name + "/goldTotal/RMgoldLabel", "");
		Label(name + "/gemTotal/RMgemLabel", "");
		gui.switchShopPanel = Build.Obj(name + "/GroupToMove", typeof(UIPanel));
		// The tween group and the switch panel are the same object.
		gui.tweenGroup = gui.switchShopPanel;
		gui.scrollView = Build.Obj(name + "/GroupToMove/RealMoneyShopScrollView", typeof(UIScrollView), typeof(UIPanel));
		Build.Obj(name + "/GroupToMove/RealMoneyShopScrollView/BottomHolder", typeof(UIWidget));
		string item = name + "/GroupToMove/RealMoneyShopScrollView/RMItemButton1";
		// The card's RealMoneyShopButtonGUI is added first so the BuyButton's click below can
		// target it; Obj then adds the sprite and button to the same card.
		RealMoneyShopButtonGUI button = Build.Add<RealMoneyShopButtonGUI>(item);
		gui.templateButton = button.gameObject;
		Build.Obj(item, typeof(UISprite), typeof(UIButton));
		foreach (string child in new[] { "ItemIcon", "GoldIcon", "GemIcon", "cameraIcon" })
			Build.Obj(item + "/" + child, typeof(UISprite));
		// Gold and gem icons are made active in the loop above and switched off here; ItemIcon and
		// cameraIcon stay active.
		Build.Off(item + "/GoldIcon");
		Build.Off(item + "/GemIcon");
		foreach (string child in new[] { "NameLabel", "RewardLabel", "DescriptionLabel" })
			Label(item + "/" + child, "");
		Label(item + "/BuyLabel", "BUY");
		Label(item + "/PlayLabel", "PLAY");
		Build.Obj(item + "/BuyButton", typeof(UISprite), typeof(BoxCollider), typeof(RealMoneyShopBuyButtonGUI));
		// The click runs "BuyClick" on the card's RealMoneyShopButtonGUI, not on the
		// RealMoneyShopBuyButtonGUI of the BuyButton itself.
		Build.Add<UIButton>(item + "/BuyButton").onClick.Add(new EventDelegate(button, "BuyClick"));
		Label(item + "/BuyButton/PriceLabel", "");
		gui.confirmPanel = Panel(name + "/RMConfirmPanel", typeof(RealMoneyShopConfirmPanelGUI), "BuyItemNameLabel", "ForAmountLabel");
		// The confirm panel's script points back to its own panel object.
		gui.confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().RMConfirmPanel = gui.confirmPanel;
		string[] tabs = { "Coins", "Gems", "Heroes", "Extras", "All" };
		gui.shopTabs = new GameObject[tabs.Length];
		for (int i = 0; i < tabs.Length; i++)
		{
			GameObject tab = gui.shopTabs[i] = Build.Obj(name + "/Tabs/Tab" + tabs[i], typeof(UISprite), typeof(BoxCollider), typeof(RealMoneyShopTabGUI));
			// Each tab's value is its index cast to the enum, so "Gems" at index 1 gets the Tab
			// with value 1; reordering the array changes which value each tab carries.
			tab.GetComponent<RealMoneyShopTabGUI>().tab = (RealMoneyShopGUI.Tab)i;
			// The tab is looked up again by the path the engine reports for it, so the UIButton
			// and its click handler land on the tab that Build made.
			Build.Add<UIButton>(Engine.PathOf(tab)).onClick.Add(new EventDelegate(tab.GetComponent<RealMoneyShopTabGUI>(), "onButtonClick"));
			Label(Engine.PathOf(tab) + "/Label", tabs[i]);
		}
		// The mini title label is the only object in miniShop.
		gui.miniShop = new[] { Label(name + "/MiniTitleLabel", "").gameObject };
		return root;
	}

	// A confirm panel (inactive): its buttons, its gold and gem icons and its labels.
	public static GameObject Panel(string path, Type script, params string[] labels)
	{
		// The root is made inactive before its children, so the buttons, icons and labels built
		// beneath it stay hidden until the panel itself is switched on.
		GameObject go = Build.Off(path, script);
		foreach (string child in new[] { "ConfirmButton", "CancelButton", "OKButton" })
			Build.Obj(path + "/" + child, typeof(UISprite), typeof(BoxCollider));
		foreach (string child in new[] { "GoldIconSprite", "GemIconSprite" })
			Build.Obj(path + "/" + child, typeof(UISprite));
		// Each named label is made blank under the panel; the same ConfirmButton, CancelButton and
		// OKButton are made for every panel whether or not it uses them.
		foreach (string label in labels)
			Label(path + "/" + label, "");
		return go;
	}

	/// <summary>
	/// Adds the UILabel at path, or takes the one already there, and sets its text; other shop code
	/// reads the returned label into its fields.
	/// </summary>
	static UILabel Label(string path, string text)
	{
		UILabel label = Build.Add<UILabel>(path);
		label.text = text;
		return label;
	}
}
