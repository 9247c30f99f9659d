/*
 * Holds the game's configuration tables in static members and builds derived, ordered indexes from
 * them. In the Sheets path, a dependency injector fills SheetsInjected, Init copies those models
 * into Sheets' statics, prepares level and weapon data and rebuilds the sortOrder-keyed lists.
 * Load can first replace the main models with ones read from a database, then orders agents and
 * gathers every real-money item into one shared lookup plus a per-sheet copy. SheetsOld keeps the
 * same tables in plain dictionaries, fills them by parsing XML text assets from Resources one
 * sheet after another, and then links power shop items to heroes. The armory shop item type at the
 * end names its config table, derives its id from its kind and copies itself through a JSON
 * round-trip.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TabTale;
using UnityEngine;
using strange.extensions.injector.api;
using LitJson;

/// <summary>
/// Static holder for the current config models; callers read them from here after Init (and
/// optionally Load) have run.
/// </summary>
public class Sheets
{
	/// <summary>
	/// These start as empty instances so they are never null before Init, which replaces them with
	/// the injected sheets.
	/// </summary>
	public static RealMoneyItemSheet<CoinsRealMoneyItemDefinition> realCoinsItemSheet = new RealMoneyItemSheet<CoinsRealMoneyItemDefinition>();
	public static RealMoneyItemSheet<GemsRealMoneyItemDefinition> realGemsItemSheet = new RealMoneyItemSheet<GemsRealMoneyItemDefinition>();
	public static RealMoneyItemSheet<BoosterRealMoneyItemDefinition> realBoosterItemSheet = new RealMoneyItemSheet<BoosterRealMoneyItemDefinition>();
	public static RealMoneyItemSheet<HeroRealMoneyItemDefinition> realHeroSheet = new RealMoneyItemSheet<HeroRealMoneyItemDefinition>();
    public static HeroStatsSheet heroStatsSheet = new HeroStatsSheet();

	/// <summary>
	/// Each sorted list is keyed by the entries' sortOrder, so iterating it gives display order;
	/// createSortedLists fills them, and JsonIgnore keeps LitJson from writing them out.
	/// </summary>
	[JsonIgnore]
	public static SortedList<Int32,ShopItemDefinition> sortedFloors = new SortedList<Int32,ShopItemDefinition>();
	[JsonIgnore]
	public static SortedList<Int32,ShopItemDefinition> sortedPowers = new SortedList<Int32,ShopItemDefinition>();
	[JsonIgnore]
	public static SortedList<Int32,EnemyGuideBook> sortedGuidebookEnemies = new SortedList<Int32,EnemyGuideBook>();
	[JsonIgnore]
	public static SortedList<Int32,FloorGuideBook> sortedGuidebookFloors = new SortedList<Int32,FloorGuideBook>();
	[JsonIgnore]
	public static SortedList<Int32,PowerGuideBook> sortedGuidebookPowers = new SortedList<Int32,PowerGuideBook>();

	/// <summary>
	/// Union of the four real-money sheets keyed by item id, filled by Load and emptied by Purge;
	/// ids must be unique across all four sheets because entries are added with Add.
	/// </summary>
	public static Dictionary<string, RealMoneyItemDefinition> realMoneyAllItems = new Dictionary<string, RealMoneyItemDefinition>();

	/// <summary>
	/// One lookup per real-money sheet, cleared and refilled from the matching sheet on every Load.
	/// </summary>
	public static Dictionary<string, RealMoneyItemDefinition> realCoinsItemSheetClone = new Dictionary<string, RealMoneyItemDefinition>();
	public static Dictionary<string, RealMoneyItemDefinition> realGemsItemSheetClone = new Dictionary<string, RealMoneyItemDefinition>();
	public static Dictionary<string, RealMoneyItemDefinition> realBoosterItemSheetClone = new Dictionary<string, RealMoneyItemDefinition>();
	public static Dictionary<string, RealMoneyItemDefinition> realHeroSheetClone = new Dictionary<string, RealMoneyItemDefinition>();

	/// <summary>
	/// Agents in ascending ordering value, rebuilt by sortAgentsByOrder.
	/// </summary>
	public static List<AgentSheet> agentOrder = new List<AgentSheet>();
	public static float minTimeForSlot = 30;

	public static int maxAttacksPerDay = 5;

	// New Model
	public static DictionaryConfigModel<AgentSheet>agentSheets {
		get;
		set;
	}
	public static DictionaryConfigModel<WeaponSheet> weaponSheets {
		get;
		set;
	}
	public static DictionaryConfigModel<ListConfigData<PowerSheet>> powers {
		get;
		set;
	}
	public static DictionaryConfigModel<ListConfigData<FloorCombo>> floorCombos {
		get;
		set;
	}
	public static DictionaryConfigModel<Boost> boosts {
		get;
		set;
	}
	public static LevelSheetConfigModel levelSheet {
		get;
		set;
	}
	public static GameSheetConfigModel gameSheet {
		set;
		get;
	}
	public static MapSheetConfigModel mapSheet {
		get;
		set;
	}

	public static DictionaryConfigModel<EnemyGuideBook> enemiesGuideBook {
		get;
		set;
	}
	public static DictionaryConfigModel<FloorGuideBook> floorsGuideBook {
		get;
		set;
	}
	public static DictionaryConfigModel<PowerGuideBook> powersGuideBook {
		get;
		set;
	}

	// NEW
	public static ShopItemSheet<ArmoryShopItemDefinition> armoryItemSheet {
		get;
		set;
	}
	public static ShopItemSheet<FloorShopItemDefinition> floorItemSheet {
		get;
		set;
	}
	public static ShopItemSheet<PowerShopItemDefinition> powerItemSheet {
		get;
		set;
	}
	public static DictionaryConfigModel<ArmoryConfigData> armory {
		get;
		set;
	}

	/// <summary>
	/// Copies every injected model into the statics, then runs setup that depends on them; the
	/// order matters because the last three steps read the fields assigned here.
	/// </summary>
	public static void Init(SheetsInjected injected){
		agentSheets = injected.agentSheets;
		weaponSheets = injected.weaponSheets;
		powers = injected.powers;
		floorCombos = injected.floorCombos;
		boosts = injected.boosts;
		levelSheet = injected.levelSheet;
		gameSheet = injected.gameSheet;
		mapSheet = injected.mapSheet;

		enemiesGuideBook = injected.enemiesGuideBook;
		floorsGuideBook = injected.floorsGuideBook;
		powersGuideBook = injected.powersGuideBook;

		// NEW
		armoryItemSheet = injected.armoryItemSheet;
		floorItemSheet = injected.floorItemSheet;
		powerItemSheet = injected.powerItemSheet;
		realCoinsItemSheet = injected.realCoinsItemSheet;
		realGemsItemSheet = injected.realGemsItemSheet;
		realBoosterItemSheet = injected.realBoosterItemSheet;
		realHeroSheet = injected.realHeroSheet;
		heroStatsSheet = injected.heroStatsSheet;
		armory = injected.armory;

		// Weapon sheets are initialised one by one after the level sheet; createSortedLists runs
		// last since it reads the shop sheets, guide books and hero stats assigned above.
		levelSheet.InitBarons();

		foreach (KeyValuePair<string, WeaponSheet> pair in weaponSheets){
			pair.Value.Initialise();
		}

		createSortedLists();

	}

	/// <summary>
	/// Rebuilds each sortOrder-keyed index from its source sheet. Every list is cleared first so a
	/// repeat call starts empty, because SortedList.Add throws ArgumentException on a key already
	/// present. For example, two floor items that both have sortOrder 3 make the second Add throw,
	/// so sortOrder values must be unique within each sheet.
	/// </summary>
	public static void createSortedLists(){
		sortedFloors.Clear();
		foreach (KeyValuePair<string, ShopItemDefinition> pair in floorItemSheet.shopItemDefinitions)
		{
			ShopItemDefinition sheet = pair.Value;
			sortedFloors.Add(sheet.sortOrder, sheet);
		}
		sortedPowers.Clear();
		foreach (KeyValuePair<string, ShopItemDefinition> pair in powerItemSheet.shopItemDefinitions)
		{
			ShopItemDefinition sheet = pair.Value;
			sortedPowers.Add(sheet.sortOrder, sheet);
		}
		sortedGuidebookEnemies.Clear();
		foreach (KeyValuePair<string, EnemyGuideBook> pair in enemiesGuideBook)
		{
			EnemyGuideBook sheet = pair.Value;
			sortedGuidebookEnemies.Add(sheet.sortOrder, sheet);
		}
		sortedGuidebookFloors.Clear();
		foreach (KeyValuePair<string, FloorGuideBook> pair in floorsGuideBook)
		{
			FloorGuideBook sheet = pair.Value;
			sortedGuidebookFloors.Add(sheet.sortOrder, sheet);
		}
		sortedGuidebookPowers.Clear();
		foreach (KeyValuePair<string, PowerGuideBook> pair in powersGuideBook)
		{
			PowerGuideBook sheet = pair.Value;
			sortedGuidebookPowers.Add(sheet.sortOrder, sheet);
		}
		// Each hero's stat items get their own sortedItemDefs index, cleared and refilled the same
		// way, so sortOrder only has to be unique within one hero.
		foreach (KeyValuePair<string, HeroStatsDef> pair in heroStatsSheet.heroStatsDefs){
			HeroStatsDef sheet = pair.Value;
			sheet.sortedItemDefs.Clear ();
			foreach (KeyValuePair<string, ShopItemDefinition> pairItem in sheet.statItemDefs)
			{
				ShopItemDefinition itemDef = pairItem.Value;
				sheet.sortedItemDefs.Add (itemDef.sortOrder, itemDef);
			}

		}

	}
	/// <summary>
	/// With editor true, the main config models are replaced by fresh database loads before the
	/// shared steps run; with false, the models set by Init stay in place.
	/// </summary>
	public static void Load (bool editor = true) {
		if(editor){
			agentSheets = DictionaryConfigModel<AgentSheet>.LoadFromDB ();
			weaponSheets = DictionaryConfigModel<WeaponSheet>.LoadFromDB ();
			
			powers = DictionaryConfigModel<ListConfigData<PowerSheet>>.LoadFromDB ();
			floorCombos = DictionaryConfigModel<ListConfigData<FloorCombo>>.LoadFromDB ();
			boosts = DictionaryConfigModel<Boost>.LoadFromDB ();
			
			levelSheet = LevelSheetConfigModel.LoadFromDB ();
			gameSheet = GameSheetConfigModel.LoadFromDB ();
			mapSheet = MapSheetConfigModel.LoadFromDB ();
		}
		
		XmlDocument doc = new XmlDocument ();
		Debug.Log ("Loading game...");
		UnityEngine.Object gameSheetResource = Resources.Load ("GameSheet");
		TextAsset textAsset = gameSheetResource as TextAsset;
		
		Debug.Log ("Loading weapons...");
		
		//powers
		Debug.Log ("Loading powers...");

		// guide book
		Debug.Log ("Loading guide book...");
		
		Debug.Log ("Loading armory...");
		
		//agents
		Debug.Log ("Loading agents...");
		// Orders whichever agentSheets is current at this point, which is the database copy when
		// editor is true.
		sortAgentsByOrder ();
		
		//shop
		Debug.Log ("Loading floor shop...");

		//real money
		realCoinsItemSheetClone.Clear ();
		// realMoneyAllItems is not cleared in this method, so Purge must run before a repeat Load;
		// otherwise Add throws on the first id already present, as it does when two sheets share
		// an id.
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realCoinsItemSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
			realCoinsItemSheetClone.Add(pair.Key, pair.Value);
		}
		
		realGemsItemSheetClone.Clear ();
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realGemsItemSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
			realGemsItemSheetClone.Add(pair.Key, pair.Value);
		}

		realBoosterItemSheetClone.Clear ();
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realBoosterItemSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
			realBoosterItemSheetClone.Add(pair.Key, pair.Value);
		}

		realHeroSheetClone.Clear ();
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realHeroSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
			realHeroSheetClone.Add(pair.Key, pair.Value);
		}

		Debug.Log ("Loading floor combos...");
		
		Debug.Log ("Loading boosts...");
		
		//map
		Debug.Log ("Loading map...");

	}

	/// <summary>
	/// For every power shop item, scans all heroes and sets the item's heroID to the prefabName of
	/// a hero whose defaultPowerKind, cast to int, equals the item's kind. If several heroes match,
	/// the last one enumerated wins; if none match, heroID keeps its earlier value.
	/// </summary>
	static void initializeDefaultPowerHeroIDs(){
		foreach (KeyValuePair<string, ShopItemDefinition> pair in powerItemSheet.shopItemDefinitions)
		{
			ShopItemDefinition sheet = pair.Value;
			
			foreach (KeyValuePair<string, HeroDef> pair2 in mapSheet.heroDefs)
			{
				HeroDef heroDef = pair2.Value;
				if ((int)heroDef.defaultPowerKind == sheet.kind)
				{
					sheet.heroID = heroDef.prefabName;
				}
			}
		}
	}
	/// <summary>
	/// Loads every asset under the Waves resource folder and parses it as XML, reusing one
	/// XmlDocument; each asset must be a TextAsset or the text access throws.
	/// </summary>
	public static void LoadWaves ()
	{
		Debug.Log ("Loading waves...");
		UnityEngine.Object[] levelResources = Resources.LoadAll ("Waves");
		XmlDocument doc = new XmlDocument ();
		foreach (UnityEngine.Object levelObj in levelResources) {
			TextAsset textAsset = levelObj as TextAsset;
			doc.LoadXml (textAsset.text);
			XmlNode root = doc.GetElementsByTagName (LevelSheet.TagName) [0];
		}
	}

	/// <summary>
	/// Empties the shared real-money lookup so a later Load can add the same ids again.
	/// </summary>
	public static void Purge ()
	{
		realMoneyAllItems.Clear ();
	}

	/// <summary>
	/// Comparison for List.Sort: orders agents by ascending ordering value.
	/// </summary>
	public static int SortByAscendingOrder(AgentSheet agent1 , AgentSheet agent2)
	{
		return agent1.ordering.CompareTo(agent2.ordering);
		
	}

	/// <summary>
	/// Copies every agent into agentOrder and sorts it; List.Sort is not stable, so agents with
	/// equal ordering values can come out in any order.
	/// </summary>
	public static void sortAgentsByOrder()
	{
		agentOrder.Clear();
		foreach (KeyValuePair<string, AgentSheet> pair in agentSheets)
		{
			AgentSheet sheet = pair.Value;
			agentOrder.Add(sheet);
		}
		
		agentOrder.Sort(SortByAscendingOrder);
		
	}

	
	/// <summary>
	/// Sorts one kind's power list by level and then renumbers the levels to match their positions.
	/// For example, levels 3, 1, 7 sort to 1, 3, 7 and are rewritten as 0, 1, 2, so gaps and
	/// starting offsets disappear. NONE returns without touching anything.
	/// </summary>
	public static void SortPowersByLevel (PowerSheet.Kind kind)
	{
		if (kind == PowerSheet.Kind.NONE) {
			return;
		}
		
		// The powers model is keyed by the enum name as a string, so the key is the text of kind.
		ListConfigData<PowerSheet> sheetList = powers [kind.ToString ()];
		
		sheetList.Sort (delegate(PowerSheet x, PowerSheet y) {
			if (x.level < y.level)
			{
				return -1;
			}
			if (x.level > y.level)
			{
				return 1;
			}
			return 0;
		});
		
		// Renumbering runs after the sort so each level equals the sheet's index; equal levels
		// keep whatever order the unstable sort left them in.
		for (int i = 0; i < sheetList.Count; ++i) {
			sheetList [i].level = i;
		}
	}
	
	/// <summary>
	/// An empty name gives null rather than a lookup; a null name throws when Length is read.
	/// </summary>
	public static WeaponSheet GetWeaponSheetByName (string name)
	{
		if (name.Length == 0) {
			return null;
		}
		
		return weaponSheets [name];
	}
	
	public static AgentSheet GetAgentSheetByName (string name)
	{
		return agentSheets [name];
	}
	
	/// <summary>
	/// Deletes every .json file in the persistent data folder, then resets the in-memory state held
	/// by HQ.center.
	/// </summary>
	public static void ResetSaveGame ()
	{
		foreach (string save in System.IO.Directory.GetFiles(Application.persistentDataPath, "*.json"))
			System.IO.File.Delete(save);
		// Every state model is re-initialised first, then map and player state run their post-load
		// steps, and HQ.Initialize comes last, once all of its models are back to their starting
		// values.
		HQ hq = HQ.center;
		hq.currency.Init();
		hq.playerState.Init();
		hq.tutorialState.Init();
		hq.mapState.Init();
		hq.achievementsTrackerModel.Init();
		hq.mapState.LoadPostProcessing();
		hq.playerState.LoadPostProcessing();
		hq.Initialize();
	}
}

/// <summary>
/// Target for the injector: each [Inject] property is filled with the bound model, and the filled
/// object is handed to Sheets.Init, which copies the values into the statics.
/// </summary>
public class SheetsInjected
{
	[Inject]
	public DictionaryConfigModel<AgentSheet> agentSheets {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<WeaponSheet> weaponSheets {
		get;
		set;
	}

	[Inject]
	public DictionaryConfigModel<ListConfigData<PowerSheet>> powers {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<ListConfigData<FloorCombo>> floorCombos {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<Boost> boosts {
		get;
		set;
	}
	
	[Inject]
	public LevelSheetConfigModel levelSheet {
		get;
		set;
	}
	
	[Inject]
	public GameSheetConfigModel gameSheet {
		set;
		get;
	}
	
	[Inject]
	public MapSheetConfigModel mapSheet {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<EnemyGuideBook> enemiesGuideBook {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<FloorGuideBook> floorsGuideBook {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<PowerGuideBook> powersGuideBook {
		get;
		set;
	}
	
	[Inject]
	public ShopItemSheet<ArmoryShopItemDefinition> armoryItemSheet {
		get;
		set;
	}
	
	[Inject]
	public ShopItemSheet<PowerShopItemDefinition> powerItemSheet {
		get;
		set;
	}
	
	[Inject]
	public ShopItemSheet<FloorShopItemDefinition> floorItemSheet {
		get;
		set;
	}
	
	[Inject]
	public RealMoneyItemSheet<CoinsRealMoneyItemDefinition> realCoinsItemSheet {
		get;
		set;
	}
	
	[Inject]
	public RealMoneyItemSheet<GemsRealMoneyItemDefinition> realGemsItemSheet {
		get;
		set;
	}
	
	[Inject]
	public RealMoneyItemSheet<BoosterRealMoneyItemDefinition> realBoosterItemSheet {
		get;
		set;
	}
	
	[Inject]
	public RealMoneyItemSheet<HeroRealMoneyItemDefinition> realHeroSheet {
		get;
		set;
	}
	
	[Inject]
	public HeroStatsSheet heroStatsSheet {
		get;
		set;
	}
	
	[Inject]
	public DictionaryConfigModel<ArmoryConfigData> armory {
		get;
		set;
	}

}

/// <summary>
/// Keeps every table in plain dictionaries and lists filled by parsing XML resources instead of the
/// injected config models.
/// </summary>
public class SheetsOld
{
	public static Dictionary<string, AgentSheet> agentSheets = new Dictionary<string, AgentSheet> ();
	
	public static Dictionary<string, WeaponSheet> weaponSheets = new Dictionary<string, WeaponSheet> ();
	
	public static Dictionary<PowerSheet.Kind, List<PowerSheet>> powers = new Dictionary<PowerSheet.Kind, List<PowerSheet>> ();
	public static Dictionary<Armory.Kind, Dictionary<int, Armory>> armory = new Dictionary<Armory.Kind, Dictionary<int, Armory>> ();
	
	public static Dictionary<string, List<FloorCombo>> floorCombos = new Dictionary<string, List<FloorCombo>> ();
	
	public static Dictionary<string, Boost> boosts = new Dictionary<string, Boost> ();
	
	public static Dictionary<string, RealMoneyItemDefinition> realMoneyAllItems = new Dictionary<string, RealMoneyItemDefinition> ();

	public static Dictionary<string, EnemyGuideBook> enemiesGuideBook = new Dictionary<string, EnemyGuideBook> ();
	public static Dictionary<string, FloorGuideBook> floorsGuideBook = new Dictionary<string, FloorGuideBook> ();
	public static Dictionary<string, PowerGuideBook> powersGuideBook = new Dictionary<string, PowerGuideBook> ();
	
	public static LevelSheet levelSheet = new LevelSheet ();
	public static GameSheet gameSheet = new GameSheet ();
	public static ShopItemSheet<FloorShopItemDefinition> floorItemSheet = new ShopItemSheet<FloorShopItemDefinition> ();
	public static ShopItemSheet<PowerShopItemDefinition> powerItemSheet = new ShopItemSheet<PowerShopItemDefinition> ();
	public static ShopItemSheet<ArmoryShopItemDefinition> armoryItemSheet = new ShopItemSheet<ArmoryShopItemDefinition> ();
	public static HeroStatsSheet heroStatsSheet = new HeroStatsSheet ();
	public static RealMoneyItemSheet<CoinsRealMoneyItemDefinition> realCoinsItemSheet = new RealMoneyItemSheet<CoinsRealMoneyItemDefinition> ();
	public static RealMoneyItemSheet<GemsRealMoneyItemDefinition> realGemsItemSheet = new RealMoneyItemSheet<GemsRealMoneyItemDefinition> ();
	public static RealMoneyItemSheet<BoosterRealMoneyItemDefinition> realBoosterItemSheet = new RealMoneyItemSheet<BoosterRealMoneyItemDefinition> ();
	public static RealMoneyItemSheet<HeroRealMoneyItemDefinition> realHeroSheet = new RealMoneyItemSheet<HeroRealMoneyItemDefinition> ();
	public static MapSheet mapSheet = new MapSheet ();

	public static List<AgentSheet> agentOrder = new List<AgentSheet>();
	public static float minTimeForSlot = 30;

	public static int maxAttacksPerDay = 5;
	
	/// <summary>
	/// Reads each sheet in a fixed sequence. Map data and the power shop sheet must be loaded
	/// before initializeDefaultPowerHeroIDs runs at the end, and the dictionaries filled with Add
	/// throw on a second Load unless Purge ran first.
	/// </summary>
	public static void Load () {
		// A single XmlDocument is reused: each LoadXml replaces its content, so a node taken from
		// one sheet must be used before the next sheet is parsed.
		XmlDocument doc = new XmlDocument ();
		Debug.Log ("Loading game...");
		UnityEngine.Object sheetResource = Resources.Load ("GameSheet");
		TextAsset textAsset = sheetResource as TextAsset;
		doc.LoadXml (textAsset.text);
		XmlNode root = doc.GetElementsByTagName ("GameSettings") [0];
		SheetsOld.gameSheet.Load (root);
		
		Debug.Log ("Loading weapons...");
		UnityEngine.Object[] weaponResources = Resources.LoadAll ("WeaponSheets");
		foreach (UnityEngine.Object weaponObj in weaponResources) {
			textAsset = weaponObj as TextAsset;
			doc.LoadXml (textAsset.text);
			root = doc.GetElementsByTagName (WeaponSheet.TagName) [0];
			
			WeaponSheet sheet = new WeaponSheet ();
			sheet.fileName = textAsset.name;
			sheet.Load (root);
			// A weapon without a name in its XML is keyed by its asset file name; two weapons
			// resolving to the same key make Add throw.
			if (sheet.name.Length == 0) {
				sheet.name = sheet.fileName;
			}
			weaponSheets.Add (sheet.name, sheet);
		}
		
		//powers
		Debug.Log ("Loading powers...");
		// A list is created for every Kind value first, so lookups by kind find an empty list
		// instead of a missing key; the TryGetValue below still covers a kind that is not in the
		// pre-filled set.
		foreach (PowerSheet.Kind kind in Enum.GetValues(typeof(PowerSheet.Kind))) {
			powers [kind] = new List<PowerSheet> ();
		}
		UnityEngine.Object powerSheet = Resources.Load ("PowerSheet");
		textAsset = powerSheet as TextAsset;
		doc.LoadXml (textAsset.text);
		XmlNode powerSheetRoot = doc.GetElementsByTagName ("PowerSheets") [0];
		foreach (XmlNode node in powerSheetRoot.ChildNodes) {
			PowerSheet sheet = PowerSheet.CreateFrom (node);
			List<PowerSheet> sheetList = null;
			if (!powers.TryGetValue (sheet.kind, out sheetList)) {
				sheetList = new List<PowerSheet> ();
				powers [sheet.kind] = sheetList;
			}
			sheet.Load (node);
			sheetList.Add (sheet);
		}
		// Each kind's list is sorted by ascending level; unlike SortPowersByLevel, the levels are
		// not renumbered.
		foreach (List<PowerSheet> list in powers.Values) {
			list.Sort (delegate(PowerSheet x, PowerSheet y) {
				if (x.level < y.level)
				{
					return -1;
				}
				if (x.level > y.level)
				{
					return 1;
				}
				return 0;
			});
		}
		
		// guide book
		Debug.Log ("Loading guide book...");
		UnityEngine.Object enemies = Resources.Load ("GuideBook/Enemies");
		textAsset = enemies as TextAsset;
		doc.LoadXml (textAsset.text);
		XmlNode guideBookRoot = doc.GetElementsByTagName ("Enemies") [0];
		foreach (XmlNode node in guideBookRoot.ChildNodes) {
			EnemyGuideBook book = (EnemyGuideBook)EnemyGuideBook.CreateFrom (node);
			// Guide book entries are keyed by the node's className attribute; a child without it
			// gives a null attribute and the InnerText read throws.
			enemiesGuideBook.Add (node.Attributes ["className"].InnerText, book);
		}
		UnityEngine.Object floors = Resources.Load ("GuideBook/Floors");
		textAsset = floors as TextAsset;
		doc.LoadXml (textAsset.text);
		guideBookRoot = doc.GetElementsByTagName ("Floors") [0];
		foreach (XmlNode node in guideBookRoot.ChildNodes) {
			FloorGuideBook book = (FloorGuideBook)FloorGuideBook.CreateFrom (node);
			floorsGuideBook.Add (node.Attributes ["className"].InnerText, book);
		}
		UnityEngine.Object powersResource = Resources.Load ("GuideBook/Powers");
		textAsset = powersResource as TextAsset;
		doc.LoadXml (textAsset.text);
		guideBookRoot = doc.GetElementsByTagName ("Powers") [0];
		foreach (XmlNode node in guideBookRoot.ChildNodes) {
			PowerGuideBook book = (PowerGuideBook)PowerGuideBook.CreateFrom (node);
			powersGuideBook.Add (node.Attributes ["className"].InnerText, book);
		}
		
		Debug.Log ("Loading armory...");
		sheetResource = Resources.Load ("ArmorySheet");
		textAsset = sheetResource as TextAsset;
		doc.LoadXml (textAsset.text);
		root = doc.GetElementsByTagName ("Armory") [0];
		// Armory entries are grouped by kind, then by level; the indexer assignment means a later
		// node with the same kind and level replaces the earlier one instead of throwing.
		foreach (XmlNode node in root.ChildNodes) {
			Armory armorySheet = Armory.CreateFrom (node);
			Dictionary<int, Armory> armoryMap = null;
			
			if (!armory.TryGetValue (armorySheet.kind, out armoryMap)) {
				armoryMap = new Dictionary<int, Armory> ();
				armory [armorySheet.kind] = armoryMap;
			}
			armoryMap [armorySheet.level] = armorySheet;
		}
		
		//agents
		Debug.Log ("Loading agents...");
		weaponResources = Resources.LoadAll ("AgentSheets");
		foreach (UnityEngine.Object agentObj in weaponResources) {
			textAsset = agentObj as TextAsset;
			doc.LoadXml (textAsset.text);
			root = doc.GetElementsByTagName ("Agent") [0];
			
			AgentSheet sheet = new AgentSheet ();
			sheet.fileName = textAsset.name;
			sheet.Load (root);
			// Agents follow the same naming fallback as weapons, and sortAgentsByOrder runs once
			// all of them are added.
			if (sheet.name.Length == 0) {
				sheet.name = sheet.fileName;
			}
			agentSheets.Add (sheet.name, sheet);
		}
		SheetsOld.sortAgentsByOrder ();
		
		LoadWaves ();
		
		//shop
		Debug.Log ("Loading floor shop...");
		// Each shop sheet loads its own named resource, tagged with its shop type.
		floorItemSheet.Load ("FloorItemSheet", ShopItemSheetUtil.ShopType.FLOOR_SHOP);
		powerItemSheet.Load ("PowerItemSheet", ShopItemSheetUtil.ShopType.POWER_SHOP);
		armoryItemSheet.Load ("ArmoryItemSheet", ShopItemSheetUtil.ShopType.ARMORY_SHOP);
		heroStatsSheet.Load ("HeroStats");
		
		//real money
		realCoinsItemSheet.Load ("RealCoinsItemSheet", RealMoneyItemSheetUtil.RealMoneyType.COINS);
		realGemsItemSheet.Load ("RealGemsItemSheet", RealMoneyItemSheetUtil.RealMoneyType.GEMS);
		realBoosterItemSheet.Load ("RealBoostersItemSheet", RealMoneyItemSheetUtil.RealMoneyType.BOOSTER);
		realHeroSheet.Load ("RealHeroSheet", RealMoneyItemSheetUtil.RealMoneyType.HERO);
		
		// Every real-money item goes into one shared lookup; ids repeated across the four sheets
		// make Add throw.
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realCoinsItemSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
		}
		
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realGemsItemSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
		}
		
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realBoosterItemSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
		}
		
		foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realHeroSheet.realMoneyItemDefinitions) {
			realMoneyAllItems.Add(pair.Key, pair.Value);
		}
		
		Debug.Log ("Loading floor combos...");

		//floorCombos
		sheetResource = Resources.Load ("FloorComboSheet");
		textAsset = sheetResource as TextAsset;
		doc.LoadXml (textAsset.text);
		XmlNode comboSheetList = doc.GetElementsByTagName (FloorCombo.RootTagName) [0];
		
		// Floor combos are grouped under their name, and each group is then sorted by ascending
		// level.
		foreach (XmlNode sheet in comboSheetList.ChildNodes) {
			FloorCombo combo = FloorCombo.CreateFrom (sheet);
			List<FloorCombo> comboList = null;
			if (!floorCombos.TryGetValue (combo.name, out comboList)) {
				comboList = new List<FloorCombo> ();
				floorCombos [combo.name] = comboList;
			}
			comboList.Add (combo);
		}
		
		foreach (List<FloorCombo> list in floorCombos.Values) {
			list.Sort (delegate(FloorCombo x, FloorCombo y) {
				if (x.level < y.level)
				{
					return -1;
				}
				if (x.level > y.level)
				{
					return 1;
				}
				return 0;
			});
		}
		
		Debug.Log ("Loading boosts...");
		sheetResource = Resources.Load ("BoostsSheets");
		textAsset = sheetResource as TextAsset;
		doc.LoadXml (textAsset.text);
		XmlNode boostSheetList = doc.GetElementsByTagName (Boost.RootTagName) [0];
		
		// Boosts are stored with the indexer, so a later boost with the same name replaces the
		// earlier one.
		foreach (XmlNode sheet in boostSheetList.ChildNodes) {
			Boost boost = Boost.CreateFrom (sheet);
			boosts [boost.name] = boost;
		}
		
		//map
		Debug.Log ("Loading map...");
		// The map must be loaded before heroes are matched to power items, since the matching
		// reads mapSheet.heroDefs.
		mapSheet.Load ();

		initializeDefaultPowerHeroIDs();

	}

	/// <summary>
	/// Same matching as in Sheets: for each power shop item, the last hero whose defaultPowerKind
	/// equals the item's kind sets heroID.
	/// </summary>
	static void initializeDefaultPowerHeroIDs(){
		foreach (KeyValuePair<string, ShopItemDefinition> pair in powerItemSheet.shopItemDefinitions)
		{
			ShopItemDefinition sheet = pair.Value;
			
			foreach (KeyValuePair<string, HeroDef> pair2 in mapSheet.heroDefs)
			{
				HeroDef heroDef = pair2.Value;
				if ((int)heroDef.defaultPowerKind == sheet.kind)
				{
					sheet.heroID = heroDef.prefabName;
				}
			}
		}
	}
	public static void LoadWaves ()
	{
		Debug.Log ("Loading waves...");
		UnityEngine.Object[] levelResources = Resources.LoadAll ("Waves");
		XmlDocument doc = new XmlDocument ();
		foreach (UnityEngine.Object levelObj in levelResources) {
			TextAsset textAsset = levelObj as TextAsset;
			doc.LoadXml (textAsset.text);
			XmlNode root = doc.GetElementsByTagName (LevelSheet.TagName) [0];
			// Every wave asset is passed to the same levelSheet in turn, so one sheet accumulates
			// or overwrites data across all of them, depending on LevelSheet.Load.
			levelSheet.Load (root);
		}
	}

	/// <summary>
	/// Empties the loaded tables so Load can add the same keys again.
	/// </summary>
	public static void Purge ()
	{
		weaponSheets.Clear ();
		agentSheets.Clear ();
		gameSheet.Clear ();

		powers.Clear ();
		armory.Clear ();
		floorCombos.Clear ();
		boosts.Clear ();
		realMoneyAllItems.Clear ();

		// The real-money sheets are checked for null before their item dictionaries are cleared.
		if (realCoinsItemSheet != null)
		{
			realCoinsItemSheet.realMoneyItemDefinitions.Clear();
		}
		
		if (realGemsItemSheet != null)
		{
			realGemsItemSheet.realMoneyItemDefinitions.Clear();
		}
		
		if (realHeroSheet != null)
		{
			realHeroSheet.realMoneyItemDefinitions.Clear();
		}
		
		if (realBoosterItemSheet != null)
		{
			realBoosterItemSheet.realMoneyItemDefinitions.Clear();
		}
		
		enemiesGuideBook.Clear ();
		floorsGuideBook.Clear ();
		powersGuideBook.Clear ();
	}

	public static int SortByAscendingOrder(AgentSheet agent1 , AgentSheet agent2)
	{
		return agent1.ordering.CompareTo(agent2.ordering);
		
	}

	public static void sortAgentsByOrder()
	{
		agentOrder.Clear();
		foreach (KeyValuePair<string, AgentSheet> pair in agentSheets)
		{
			AgentSheet sheet = pair.Value;
			agentOrder.Add(sheet);
		}
		
		agentOrder.Sort(SortByAscendingOrder);
		
	}
	
	/// <summary>
	/// Same sort-and-renumber as in Sheets, but the list is looked up by the enum value itself; the
	/// indexer throws KeyNotFoundException for a kind with no list.
	/// </summary>
	public static void SortPowersByLevel (PowerSheet.Kind kind)
	{
		if (kind == PowerSheet.Kind.NONE) {
			return;
		}
		
		List<PowerSheet> sheetList = powers [kind];
		
		sheetList.Sort (delegate(PowerSheet x, PowerSheet y) {
			if (x.level < y.level)
			{
				return -1;
			}
			if (x.level > y.level)
			{
				return 1;
			}
			return 0;
		});
		
		for (int i = 0; i < sheetList.Count; ++i) {
			sheetList [i].level = i;
		}
	}
	
	/// <summary>
	/// An empty name gives null; an unknown name throws KeyNotFoundException from the dictionary
	/// indexer.
	/// </summary>
	public static WeaponSheet GetWeaponSheetByName (string name)
	{
		if (name.Length == 0) {
			return null;
		}
		
		return weaponSheets [name];
	}
	
	/// <summary>
	/// An unknown name throws KeyNotFoundException.
	/// </summary>
	public static AgentSheet GetAgentSheetByName (string name)
	{
		return agentSheets [name];
	}
	
	public static void ResetSaveGame ()
	{
		
	}
}

/// <summary>
/// Armory shop item that works both as a shop definition and as a config record.
/// </summary>
public class ArmoryShopItemDefinition : ShopItemDefinition, IConfigData {

	/// <summary>
	/// Every new instance is tagged as an armory shop item, including ones built by the JSON
	/// deserializer in Clone.
	/// </summary>
	public ArmoryShopItemDefinition () {
		shopType = ShopItemSheetUtil.ShopType.ARMORY_SHOP;
	}

	/// <summary>
	/// Fixed table name under which these records are stored.
	/// </summary>
	public override string GetTableName ()
	{
		return "armoryShopItemDefinition_Config";
	}

	/// <summary>
	/// The id is derived from the numeric kind and the armory shop type, so two items with the same
	/// kind share one id.
	/// </summary>
	public override string GetId ()
	{
		return ShopItemSheetUtil.kindToString(kind, ShopItemSheetUtil.ShopType.ARMORY_SHOP);
	}

	/// <summary>
	/// Copies the object by serializing it to JSON and reading it back as a new instance, so only
	/// members LitJson writes are carried over and any JsonIgnore members are left at their
	/// defaults.
	/// </summary>
	public override IConfigData Clone ()
	{
		string s = JsonMapper.ToJson (this);
		return JsonMapper.ToObject<ArmoryShopItemDefinition> (s);
	}
}
