// The host's table for the Map scene's objects and the prefabs it loads.
using UnityEngine;

public static class MapScene
{
	/// <summary>
	/// Path prefixes that nest: C lies under R, P and the two screens B and U under C, and M under
	/// P, so Build.Obj makes every object built from them a descendant of the UI root.
	/// </summary>
	const string R = "UI Root (2D)", C = R + "/Camera", P = C + "/MapPanel", M = P + "/map", B = C + "/BattleScreen", U = C + "/PrePreBattlePopup";

	// The islands (each one's banner number, position on the map, and the islands it borders) and the map segments (the island after which each opens, its middle and height).
	static readonly string[] islands = { "playerBase", "Island_2", "Island_4", "Island_6", "Island_18" };
	/// <summary>
	/// The island arrays run in parallel by index and must all hold five entries; borders holds
	/// indexes into islands, so index 2 ("Island_4") borders 3 and 4 ("Island_6", "Island_18").
	/// </summary>
	static readonly int[] banners = { 1, 2, 5, 9, 20 };
	static readonly float[] xs = { 0, 150, -150, 150, 0 }, ys = { -300, 300, 1300, 1800, 2400 };
	static readonly int[][] borders = { new[] { 1 }, new[] { 2 }, new[] { 3, 4 }, new[] { 4 }, new int[0] };
	/// <summary>
	/// segmentAfter also holds island indexes, and its length (two) sets how many segments segmentY
	/// and segmentHeight describe.
	/// </summary>
	static readonly int[] segmentAfter = { 0, 1 };
	static readonly float[] segmentY = { 266, 1900 }, segmentHeight = { 1668, 1600 };

	// Adds this part's prefabs to Engine.Prefabs.
	public static void Register()
	{
		// Registered under the full key, with the root name written out in each lambda.
		Engine.Prefabs["Prefabs/DialogBoxYesNo"] = () =>
		{
			// Clears the path table, so a path such as "DialogBoxYesNo/OKButton" makes a new
			// object each time instead of returning one from an earlier build.
			Build.Begin();
			DialogBoxYesNoGUI box = Build.Add<DialogBoxYesNoGUI>("DialogBoxYesNo");
			box.messageLabel = Build.Add<UILabel>("DialogBoxYesNo/MessageLabel");
			// Clickable gives these buttons a sprite and a collider but no UIButton or click
			// delegate.
			box.okButton = Clickable("DialogBoxYesNo/OKButton");
			box.yesButton = Clickable("DialogBoxYesNo/YesButton");
			box.noButton = Clickable("DialogBoxYesNo/NoButton");
			return Build.Obj("DialogBoxYesNo");
		};
		Engine.Prefabs["Prefabs/ConnectToFB"] = () =>
		{
			Build.Begin();
			ConnectToFBGUI fb = Build.Add<ConnectToFBGUI>("ConnectToFB");
			fb.movePanel = Build.Add<TweenPosition>("ConnectToFB");
			fb.connectButton = Clickable("ConnectToFB/ConnectButton");
			fb.closeButton = Clickable("ConnectToFB/CloseButton");
			Build.Add<UILabel>("ConnectToFB/TextLabel").text = "Connect to Facebook and play with your friends!";
			return Build.Obj("ConnectToFB");
		};
		Engine.Prefabs["Prefabs/DailyRewardsConfirmPanel"] = () =>
		{
			Build.Begin();
			const string d = "DailyRewardsConfirmPanel";
			DailyRewardsConfirmPanel panel = Build.Add<DailyRewardsConfirmPanel>(d);
			// Adds a second component to the root object that Add just made; Build.Obj finds it by
			// the same path.
			Build.Add<UIPanel>(d);
			panel.movedRPanel = Slide(d, panel, "DestroyPanel");
			Build.Add<UILabel>(d + "/TitleLabel").text = "Daily reward";
			Button(d + "/CollectButton", panel, "onCloseClickButton");
			Button(d + "/WatchButton", panel, "onWatchClockLabel");
			return Build.Obj(d);
		};
		Engine.Prefabs["Prefabs/RateUs"] = () =>
		{
			Build.Begin();
			RateUsGUI rate = Build.Add<RateUsGUI>("RateUs");
			Build.Add<UIPanel>("RateUs");
			rate.moveRateUs = Slide("RateUs", rate, "CloseRateUs");
			Build.Add<UILabel>("RateUs/TextLabel").text = "Enjoying the game? Rate us!";
			Button("RateUs/NeverButton", rate, "onToggleButtonClick");
			// The check sprite is a child of the never button, so it sits inside that button's
			// object.
			rate.chack = Build.Add<UISprite>("RateUs/NeverButton/Check");
			Button("RateUs/RateButton", rate, "onRateUsButtonClick");
			Button("RateUs/LaterButton", rate, "onLaterButtonClick");
			Button("RateUs/CloseButton", rate, "onCloseButtonClicked");
			return Build.Obj("RateUs");
		};
		Engine.Prefabs["Prefabs/SettingPanel"] = () =>
		{
			Build.Begin();
			const string s = "SettingPanel";
			SettingPanelGUI set = Build.Add<SettingPanelGUI>(s);
			Build.Add<UIPanel>(s);
			set.sound = Button(s + "/SoundButton", set, "onSoundButtonClickHandler").gameObject;
			set.sfx = Button(s + "/SFXButton", set, "onSFXButtonClickHandler").gameObject;
			set.restorePurchases = Button(s + "/RestoreButton", set, "OnRestoreButtonClickHandler").gameObject;
			set.tutorial = Button(s + "/TutorialButton", set, "onTutorialButtonClickHandler").gameObject;
			Button(s + "/RestartButton", set, "onRestartGameClickHandler");
			Button(s + "/MoreGamesButton", set, "onMoreGamesClickHandler");
			Button(s + "/CreditsButton", set, "OpenCredits");
			Button(s + "/CloseButton", set, "onCloseButtonClickHandler");
			set.connectToFB = Button(s + "/FBButton", set, "FBBUtton");
			set.connectToGP = Button(s + "/GPButton", set, "GPBUtton");
			set.buildVer = Build.Obj(s + "/BuildLabel", typeof(UILabel));
			set.confirmPanle = Build.Obj(s + "/ConfirmPanel");
			Build.Add<UILabel>(s + "/ConfirmPanel/QuestionLabel").text = "Start the game over?";
			Button(s + "/ConfirmPanel/YesButton", set, "onYesClickHandler");
			Button(s + "/ConfirmPanel/NoButton", set, "onNoClickHandler");
			return Build.Obj(s);
		};
	}

	// A button that runs method of target when clicked.
	static UIButton Button(string path, MonoBehaviour target, string method)
	{
		// Clickable runs first to give the object its sprite and collider; Add then finds the same
		// object by path and adds the UIButton to it. Calling this twice for one path would add a
		// second delegate to the same button.
		Clickable(path);
		UIButton button = Build.Add<UIButton>(path);
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	// An object that takes clicks.
	static GameObject Clickable(string path)
	{
		return Build.Obj(path, typeof(UISprite), typeof(BoxCollider));
	}

	// The popup's slide-in tween, calling method of target when it ends.
	static TweenPosition Slide(string path, MonoBehaviour target, string method)
	{
		TweenPosition tween = Build.Add<TweenPosition>(path);
		tween.enabled = false;
		tween.from = new Vector3(0, -660, 0);
		tween.duration = 0.3f;
		tween.onFinished.Add(new EventDelegate(target, method));
		return tween;
	}

	// Builds this part's objects (Build.Begin has run).
	public static void Make()
	{
		UIManager ui = Build.Add<UIManager>(R);
		// The root carries UIManager, UIRoot and UIPanel together; the active height of 1136
		// matches the height given to ScreenBounds below.
		Build.Add<UIRoot>(R).activeHeight = 1136;
		Build.Add<UIPanel>(R);
		ui.uiCamera = Build.Obj(C, typeof(Camera), typeof(MapUI));
		// Both calls return the same sprite at one path, so the first sets its width to 640 and
		// the second its height to 1136.
		Build.Add<UISprite>(C + "/ScreenBounds").width = 640;
		Build.Add<UISprite>(C + "/ScreenBounds").height = 1136;
		Build.Add<SignalMapLoaded>(R + "/SignalMapLoaded");
		ui.zeppelinButton = Button(C + "/ZeppelinButton", ui, "onZeppelinButtonClickHandler").gameObject;
		Build.Obj(C + "/ZeppelinButton/AlertSprite", typeof(UISprite));
		ui.settingsButton = Button(C + "/SettingsButton", ui, "onSettingsButtonClickHandler").gameObject;
		ui.googlePlayStore = Button(C + "/GooglePlayButton", ui, "onGooglePlayButtonClickHandler").gameObject;
		ui.navBarBack = Build.Obj(C + "/NavBarBack");
		Clickable(C + "/NavBarBack/BackArrow");
		Credits credits = Build.Add<Credits>(C + "/Credits");
		Build.Add<UILabel>(C + "/Credits/Label").text = "Credits";
		Button(C + "/Credits/CloseButton", credits, "Hide");
		// Credits are deactivated only after their label and close button exist; Off returns the
		// same object it looks up by path.
		ui.credits = Build.Off(C + "/Credits");

		// the map: its scroll panel, the zeppelin, the islands, the segments and the clouds over them
		ui.mapScrollPanel = Build.Obj(P, typeof(UIPanel), typeof(UIScrollView), typeof(UIScrollMap));
		// UIScrollMap was already added by the line above, so Add returns that component and sets
		// its spring strength.
		Build.Add<UIScrollMap>(P).springStrengthParam = 0.2f;
		ui.uiScrollViewMap = Build.Add<UIScrollView>(P);
		ui.uiScrollViewMap.movement = UIScrollView.Movement.Vertical;
		Build.Obj(P + "/DarkScreen", typeof(UISprite));
		Build.Obj(P + "/TargetMarker", typeof(UISprite));
		Zeppelin zeppelin = Build.Add<Zeppelin>(P + "/Zeppelin");
		Map map = Build.Add<Map>(M);
		ui.map = map.gameObject;
		map.zeppelin = zeppelin.gameObject;
		// One chained assignment sets all three scale factors to 1.
		map.creepScaleFactor = map.baronScaleFactor = map.bannerScaleFactor = 1;
		map.staticCoverClouds = Build.Add<UISprite>(M + "/StaticCoverClouds");
		Build.Obj(M + "/StaticCoverClouds", typeof(CoverClouds));
		Build.Obj(M + "/StaticCoverClouds/StaticCoverBlank", typeof(UISprite));
		map.movingCoverClouds = Build.Add<UISprite>(M + "/MovingCoverClouds");
		map.movingCoverClouds.height = 600;
		Build.Off(M + "/MovingCoverClouds");
		// the sky behind the map, and a cloud to drift down across the screen between them (off: its random speed would change the draws of every run on the map)
		Build.Obj(C + "/SkyPanel/skyBg").transform.localPosition = new Vector3(0, 0, 100);
		Build.Off(C + "/SkyPanel/Cloud", typeof(MapCloud)).transform.localPosition = new Vector3(0, 0, 50);
		map.minParalaxLowClouds = 0.5f;
		map.maxParalaxLowClouds = 1;
		// Equal minimum and maximum give the low clouds one fixed speed of 150.
		map.minSpeedLowClouds = map.maxSpeedLowClouds = 150;
		map.cloudWrapXFactor = map.cloudWrapYFactor = 0.6f;
		Build.Obj(M + "/IslandNumbers/BannerGlow", typeof(UISprite));
		for (int i = 0; i < islands.Length; i++)
		{
			string path = M + "/" + islands[i];
			MapIsland island = Build.Add<MapIsland>(path);
			island.name = islands[i];
			// Clickable reuses the island's object; even indexes get grass and odd ones sand, so
			// playerBase, Island_4 and Island_18 are grass and Island_2 and Island_6 are sand.
			Clickable(path).GetComponent<UISprite>().spriteName = i % 2 == 0 ? "x_grass" : "x_sand";
			Build.Add<UIButton>(path);
			island.transform.localPosition = new Vector3(xs[i], ys[i], 0);
			Build.Obj(path + "/built", typeof(UISprite)).GetComponent<UISprite>().height = 60;
			// Banners sit under IslandNumbers, not under the island, named by banner number and
			// lifted 60 above it: Island_6 gets Banner9 at (150, 1860).
			island.banner = Build.Obj(M + "/IslandNumbers/Banner" + banners[i], typeof(UISprite));
			island.banner.transform.localPosition = island.transform.localPosition + new Vector3(0, 60, 0);
			Build.Add<UILabel>(M + "/IslandNumbers/Banner" + banners[i] + "/IslandNumberLabel").text = banners[i].ToString();
		}
		Build.Obj(M + "/playerBase/built/towerBuildingAnim", typeof(UISprite));
		Build.Add<UISprite>(M + "/Island_2/supply");
		Build.Add<UISprite>(M + "/Island_2/collect");
		Build.Add<UISprite>(M + "/Island_4/structure").spriteName = "structure_mine";
		// Neighbours run one way only: Island_4 lists Island_6 and Island_18, but neither lists it
		// back, and Island_18 lists none.
		for (int i = 0; i < islands.Length; i++)
			foreach (int j in borders[i])
				Build.Add<MapIsland>(M + "/" + islands[i]).neighbors.Add(Build.Obj(M + "/" + islands[j]));
		for (int i = 0; i < segmentAfter.Length; i++)
		{
			string path = M + "/Segment" + (i + 1);
			MapScrollLimiter limiter = Build.Add<MapScrollLimiter>(path);
			// Segment1 opens after playerBase and Segment2 after Island_2.
			limiter.unlocksAfterIsland = Build.Obj(M + "/" + islands[segmentAfter[i]]);
			limiter.transform.localPosition = new Vector3(0, segmentY[i], 0);
			UIWidget widget = Build.Add<UIWidget>(path);
			widget.width = 640;
			// With heights 1668 and 1600 around y 266 and 1900, Segment1 spans -568 to 1100 and
			// Segment2 1100 to 2700, so the two meet at 1100 and cover every island's y from -300
			// to 2400.
			widget.height = (int)segmentHeight[i];
			// The collider is added to the same segment object that already holds the limiter and
			// the widget.
			Build.Obj(path, typeof(BoxCollider));
			map.scrollLimiters.Add(limiter.gameObject);
		}

		// the princess's bubble and the tutorial arrows
		MapTutorialPanel tutorial = Build.Add<MapTutorialPanel>(C + "/MapTutorialPanel");
		// The same panel is handed to both the UI manager and the map.
		ui.mapTutorialPanel = map.tutorialPanel = tutorial;
		string pb = C + "/MapTutorialPanel/PrincessBubble";
		PrincessBubbleMap bubble = Build.Add<PrincessBubbleMap>(pb);
		Build.Add<UIWidget>(pb);
		tutorial.princessBubble = bubble.gameObject;
		bubble.label = Build.Add<UILabel>(pb + "/Label");
		bubble.positionTween = Build.Add<TweenPosition>(pb);
		bubble.positionTween.onFinished.Add(new EventDelegate(bubble, "PositionTweenFinished"));

		// the pre-battle popup: the island, its goal, its enemies and rewards
		PrePreBattlePopup popup = Build.Add<PrePreBattlePopup>(U);
		ui.prePreBattlePopup = popup;
		popup.map = map;
		popup.islandNameLabel = Build.Add<UILabel>(U + "/IslandNameLabel");
		popup.islandDescLabel = Build.Add<UILabel>(U + "/IslandDescLabel");
		popup.goalLabel = Build.Add<UILabel>(U + "/GoalLabel");
		foreach (string rewards in new[] { "TwoRewardsPanel", "ThreeRewardsPanel" })
		{
			// Both reward panels get gem and gold labels; the UIPanel components come after, added
			// to the objects these paths already made.
			Build.Add<UILabel>(U + "/" + rewards + "/GemReward/GemLabel");
			Build.Add<UILabel>(U + "/" + rewards + "/GoldReward/GoldLabel");
		}
		popup.twoRewardsPanel = Build.Add<UIPanel>(U + "/TwoRewardsPanel");
		popup.threeRewardsPanel = Build.Add<UIPanel>(U + "/ThreeRewardsPanel");
		// Hero and shop item sprites exist only in the three-rewards panel.
		popup.heroSprite = Build.Add<UISprite>(U + "/ThreeRewardsPanel/HeroSprite");
		popup.shopItemSprite = Build.Add<UISprite>(U + "/ThreeRewardsPanel/ShopItemSprite");
		Button(U + "/FightButton", popup, "onFight");
		Button(U + "/CloseButton", popup, "onCloseEventHandler");
		PrePrePopupEnemyList enemies = Build.Add<PrePrePopupEnemyList>(U + "/EnemyList");
		// The scroll view and panel go on the same object as the enemy list component.
		Build.Obj(U + "/EnemyList", typeof(UIScrollView), typeof(UIPanel));
		popup.enemyListGUI = enemies;
		enemies.prePreBattlePopup = popup;
		enemies.templateItem = Build.Obj(U + "/EnemyList/ItemWidget", typeof(UIWidget), typeof(PrePrePopupItemGUI), typeof(BoxCollider));
		Build.Obj(U + "/EnemyList/ItemWidget/ItemButton", typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
		Build.Obj(U + "/EnemyList/ItemWidget/ItemButton/Frame", typeof(UISprite));
		Build.Obj(U + "/EnemyList/ItemWidget/ItemButton/HighlightFrame", typeof(UISprite));

		// the battle-preparation screen: the floors and powers to choose, their slots and counters, the battle button
		BattleScreenGUI battle = Build.Add<BattleScreenGUI>(B);
		ui.battleScreen = battle.gameObject;
		Build.Obj(B + "/BattleScreenBg", typeof(UISprite));
		Build.Add<UILabel>(B + "/BattleScreenBg/HeaderIslandLabel");
		Build.Add<UILabel>(B + "/BattleScreenBg/HeaderDescLabel");
		battle.heroSprite = Build.Add<UISprite>(B + "/HeroSprite");
		Build.Add<UIButton>(B + "/HeroSprite");
		battle.heroNameLabel = Build.Add<UILabel>(B + "/HeroNameLabel");
		battle.defaultPowerLabel = Build.Add<UILabel>(B + "/DefaultPowerLabel");
		// The one battle button is stored in both the UI manager and the battle screen, and its
		// clicks go to the manager.
		UIButton battleButton = Button(B + "/BattleButton", ui, "onBattleClickHandler");
		ui.battleButton = battleButton;
		battle.battleButton = battleButton.gameObject;
		// Unlike the battle button, the gray button calls the battle screen.
		battle.battleButtonGray = Button(B + "/BattleButtonGray", battle, "onPlayGrayClick").gameObject;
		Button(B + "/BackButton", ui, "onBackClickHandler");
		// The out parameters fill the battle screen's counter, frame and circles fields directly.
		battle.floorsPanel = ItemPanel("Floors", out battle.floorsCounter, out battle.floorsFrameSprite, out battle.indicatorFloorControlCircles);
		battle.powersPanel = ItemPanel("Powers", out battle.powersCounter, out battle.powersFrameSprite, out battle.indicatorPowerControlCircles);
		// This path matches the panel ItemPanel("Floors") built, so the two labels land inside the
		// floors panel.
		Build.Add<UILabel>(B + "/FloorsPanel/ModTitleLabel");
		Build.Add<UILabel>(B + "/FloorsPanel/ModTextLabel");
		battle.confirmPanel = ShopScene.Panel(B + "/ConfirmPanel", typeof(BattleScreenConfirmPanel), "BuyItemNameLabel", "ForAmountLabel");
		// the special items on sale, a tap on one opens the confirm panel
		ItemList(B + "/ItemsPanel/ScrollViewItems").GetComponent<BattleScreenItemListGUI>().specialItems = true;
		ui.battleLoadingScreen = Build.Obj(C + "/BattleLoadingScreen", typeof(BattleLoadPanelGUI));

		// the guide book, on the item shop's guide book page: a matrix of cells and a tab for each of enemies, floors and powers, and the page of the chosen one
		string g = C + "/ItemShopPanel/GuideBookPage/GuideBook";
		GuideBookBottom book = Build.Add<GuideBookBottom>(g);
		// GuideBook goes on the same object as GuideBookBottom.
		Build.Obj(g, typeof(GuideBook));
		book.matrixEnemies = Matrix(g + "/MatrixEnemies");
		book.matrixFloors = Matrix(g + "/MatrixFloors");
		book.matrixPowers = Matrix(g + "/MatrixPowers");
		// Tabs get only a sprite and a collider, with no UIButton or click delegate set here.
		book.tabEnemies = Clickable(g + "/TabEnemies");
		book.tabFloors = Clickable(g + "/TabFloors");
		book.tabPowers = Clickable(g + "/TabPowers");
		book.pageImage = Build.Add<UISprite>(g + "/Page/Image");
		book.pageNameLabel = Build.Add<UILabel>(g + "/Page/NameLabel");
		book.pageDescLabel = Build.Add<UILabel>(g + "/Page/DescLabel");
		book.pageStatsLabel = Build.Add<UILabel>(g + "/Page/StatsLabel");
	}

	// A guide book matrix with its cell template.
	static GameObject Matrix(string path)
	{
		// Making the cell makes the matrix as its parent, so the matrix is then only looked up by
		// path.
		Build.Obj(path + "/Cell", typeof(UISprite), typeof(UIButton), typeof(BoxCollider), typeof(GuideBookMatrixButton));
		return Build.Obj(path);
	}

	// A list of items on the battle screen: its scroll view with the item template.
	static GameObject ItemList(string list)
	{
		Build.Obj(list + "/ItemWidget", typeof(UIWidget), typeof(BattleScreenItemGUI));
		Build.Obj(list + "/ItemWidget/ItemButton", typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
		Build.Obj(list + "/ItemWidget/ItemButton/HighlightFrame", typeof(UISprite));
		// The list object already exists as the template's parent; this call adds its panel,
		// scroll view and list components.
		return Build.Obj(list, typeof(UIPanel), typeof(UIScrollView), typeof(BattleScreenItemListGUI));
	}

	// A list of floors or powers on the battle screen: its scroll view with the item template, the slots of the chosen ones, the counter, frame and indicator circles.
	static GameObject ItemPanel(string kind, out UILabel counter, out UISprite frame, out GameObject circles)
	{
		// For "Floors" this gives B/FloorsPanel, B/FloorsPanel/ScrollViewFloors and
		// B/FloorsPanel/SelectedFloors.
		string panel = B + "/" + kind + "Panel", list = panel + "/ScrollView" + kind, slots = panel + "/Selected" + kind;
		// The list is built first and then set as the source of the slots list.
		Build.Add<BattleScreenSelectedItemsList>(slots).sourceItemList = ItemList(list);
		Build.Obj(slots, typeof(UIScrollView));
		// Only one slot, ItemSprite0, is built, with a clickable icon inside it.
		Build.Obj(slots + "/ItemSprite0", typeof(UISprite));
		Clickable(slots + "/ItemSprite0/ItemIcon");
		counter = Build.Add<UILabel>(panel + "/Counter");
		frame = Build.Add<UISprite>(panel + "/Frame");
		Build.Obj(panel + "/Frame", typeof(BattleScreenItemFrame));
		circles = Build.Obj(panel + "/Circles");
		// Three indicator circles, greenCircle1 to greenCircle3.
		for (int i = 1; i <= 3; i++)
			Build.Obj(panel + "/Circles/greenCircle" + i, typeof(UISprite));
		return Build.Obj(panel);
	}
}
