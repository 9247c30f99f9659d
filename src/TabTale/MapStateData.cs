/*
 * Holds the saved map state (war and expansion flags, barons, shop items, boosts, structures,
 * heroes, hero stats, dragons, islands) and moves it to and from JSON with LitJson. The exporter
 * writes the int- and enum-keyed dictionaries under the property names of the string-keyed
 * "Serialised" fields, because JSON object keys are strings. After loading, LoadPostProcessing
 * parses those string keys back into the typed dictionaries and empties the Serialised maps. It
 * also fills any empty collection from the Sheets definitions and adds heroes and hero stats that
 * exist in the sheets but not in the save. AddExtentds must run before JsonMapper writes this
 * type, or the custom exporter is not used.
 */
using System;
using System.Collections.Generic;
using LitJson;
using static Strategist;

namespace TabTale
{
[System.Serializable]
public class MapStateData : IStateData
{
	public bool warStarted = false;
	public bool expansionStarted;
	public  Dictionary <ID, BaronState> baronStates = new Dictionary <ID, BaronState>();
	/// <summary>
	/// Receives the "baronStatesSerialised" object on load; its keys are the numeric values of ID,
	/// which LoadPostProcessing parses into baronStates.
	/// </summary>
	public  Dictionary <string, BaronState> baronStatesSerialised = new Dictionary <string, BaronState>();
	public  Dictionary <int, ShopItemState> floorItemStates = new Dictionary<int, ShopItemState>() ;
	public  Dictionary <int, ShopItemState> powerItemStates = new Dictionary<int, ShopItemState>();
	public  Dictionary <int, ShopItemState> armoryItemStates = new Dictionary<int, ShopItemState>() ;
	/// <summary>
	/// These three string-keyed maps are filled only between loading and LoadPostProcessing, which
	/// moves each entry into its int-keyed twin and clears the map.
	/// </summary>
	public  Dictionary <string, ShopItemState> floorItemStatesSerialised = new Dictionary <string, ShopItemState>();
	public  Dictionary <string, ShopItemState> powerItemStatesSerialised = new Dictionary<string, ShopItemState>();
	public  Dictionary <string, ShopItemState> armoryItemStatesSerialised = new Dictionary<string, ShopItemState>() ;
	public  Dictionary <string, SpecialItemState> specialItemStates = new Dictionary <string, SpecialItemState>();
	public  Dictionary <string, StructureState> structures = new Dictionary <string, StructureState>();
	/// <summary>
	/// Maps an item or hero name to a popup marker; entries are seeded with -1.
	/// </summary>
	public  Dictionary <string, int> shownPopupForItem = new Dictionary<string, int>() ;
	public  Dictionary <string, HeroState> heroes = new Dictionary <string, HeroState>();
	public  Dictionary <string, HeroStatsState> heroStatsStates = new Dictionary <string, HeroStatsState>();
	public List <BredDragon> dragons = new List <BredDragon>();
	public Dictionary <string, IslandState>  islands = new Dictionary<string, IslandState>();
	public List <string> unlockedBarons = new List<string>();

	#region IMODEL
	
	public string GetStateName ()
	{
		return "mapState";
	}
 	
	/// <summary>
	/// Collections are concatenated through their default ToString, so the text shows their type
	/// names rather than their entries.
	/// </summary>
	public override string ToString()
    {
        return
			"baron states=" + baronStates  + 
			" floorItemStates=" + floorItemStates +
			" powerItemStates=" + powerItemStates +
			" armoryItemStates=" + armoryItemStates +
			" specialItemStates=" + specialItemStates +
			" structures=" + structures +
			" shownPopupForItem=" + shownPopupForItem +
			" heroes=" + heroes +
			" warStarted=" + warStarted +
			" expansionStarted=" + expansionStarted + 
			" heroStatsStates=" + heroStatsStates +
			" dragons=" + dragons +
			" islands=" + islands +
			" unlockedBarons=" + unlockedBarons
		;
    }
	
	public  IStateData Clone()
    {
		MapStateData clone = new MapStateData();

		return clone;
	}
	/// <summary>
	/// Must run after the JSON fields are filled. Several steps depend on earlier ones:
	/// shownPopupForItem is built from the final floor and power item maps, so those are rebuilt
	/// first.
	/// </summary>
	public void LoadPostProcessing() 
	{
		foreach(var isl in islands.Values)
		{

			isl.PostLoad();
		}
		
		// Each key is the item kind written as text, for example "3" becomes 3. Int32.Parse throws
		// on a non-numeric key. An entry whose definition is still null after InitFromFloors is
		// dropped.
		foreach (var it in floorItemStatesSerialised)
		{
			int key = Int32.Parse(it.Key);
			it.Value.InitFromFloors();
			if (it.Value.definition != null)
				floorItemStates[key] = it.Value;
		}
		floorItemStatesSerialised.Clear();
		
		// Defaults come from the sheet only when no saved item survived. A save that keeps some
		// floor items is not topped up with new sheet items.
		if(floorItemStates.Count <= 0)
		{
			foreach (var sh in Sheets.floorItemSheet.shopItemDefinitions)
			{
				ShopItemState shopItemState = new ShopItemState();
				shopItemState.Initialize(sh.Value);
				int key = shopItemState.definition.kind;
				floorItemStates[key] = shopItemState;
			}
		}
		
		
		foreach (var it in powerItemStatesSerialised)
		{
			int key = Int32.Parse(it.Key);
			it.Value.InitFromPowers();
			if (it.Value.definition != null)
				powerItemStates[key] = it.Value;
		}
		powerItemStatesSerialised.Clear();
		
		if(powerItemStates.Count <= 0)
		{
			foreach (var sh in Sheets.powerItemSheet.shopItemDefinitions)
			{
				ShopItemState state = new ShopItemState();
				state.Initialize(sh.Value);
				int key = state.definition.kind;
				powerItemStates[key] = state;
			}
		}
		
		foreach (var it in armoryItemStatesSerialised)
		{
			int key = Int32.Parse(it.Key);
			it.Value.InitFromArmory();
			if (it.Value.definition != null)
				armoryItemStates[key] = it.Value;
		}
		armoryItemStatesSerialised.Clear();

		if(armoryItemStates.Count <= 0)
		{
			foreach (var sh in Sheets.armoryItemSheet.shopItemDefinitions)
			{
				ShopItemState shopItemState = new ShopItemState();
				shopItemState.Initialize(sh.Value);
				int key = shopItemState.definition.kind;
				armoryItemStates[key] = shopItemState;
			}
		}

		foreach (var hss in heroStatsStates)
		{
			hss.Value.LoadPostProcessing();
		}
		// With no saved stats, one HeroStatsState is built per sheet definition, and its
		// statStates are keyed by each stat item's definition.kind.
		if (heroStatsStates.Count <= 0)
		{
			foreach (var def in Sheets.heroStatsSheet.heroStatsDefs)
			{
				HeroStatsDef ssd = def.Value;
				HeroStatsState ss = new HeroStatsState();
				ss.Initialize(ssd);
				heroStatsStates[ss.heroId] = ss;

				foreach (var itD in ssd.statItemDefs)
				{
					ShopItemDefinition it = itD.Value;
					ShopItemState shis = new ShopItemState();
					shis.Initialize(it);
					int key = shis.definition.kind;
					ss.statStates[key] = shis;
				}

			}
		}
		else if (heroStatsStates.Count != Sheets.heroStatsSheet.heroStatsDefs.Count)
		{
			UnityEngine.Debug.Log(" +++ ~~~~~ sync stats for hero");
			foreach (var def in Sheets.heroStatsSheet.heroStatsDefs)
			{
				bool isAlreadyDefined = false;
				foreach (var y in heroStatsStates)
				{
					if (y.Value.heroId == def.Value.heroID)
					{
						isAlreadyDefined = true;
						break;
					}
				}
				if (!isAlreadyDefined)
				{
					UnityEngine.Debug.Log(" +++ ~~~~~ sync stat " + def.Value.heroID);
					HeroStatsDef ssd = def.Value;
					HeroStatsState ss = new HeroStatsState();
					ss.Initialize(ssd);
					heroStatsStates[ss.heroId] = ss;
					
					foreach (var itD in ssd.statItemDefs)
					{
						ShopItemDefinition it = itD.Value;
						ShopItemState shis = new ShopItemState();
						shis.Initialize(it);
						int key = shis.definition.kind;
						ss.statStates[key] = shis;
					}
					
				}
			}
		}

		if (specialItemStates.Count <= 0)
		{
			foreach (var def in Sheets.boosts)
			{
				var sss = new SpecialItemState();
				sss.Initialize(def.Value);
				specialItemStates[def.Key] = sss;
			}
		}
		// Every saved boost is re-initialized from its sheet definition. A saved key that is
		// missing from Sheets.boosts makes the indexer throw KeyNotFoundException.
		foreach (var sss in specialItemStates)
		{
			sss.Value.Initialize(Sheets.boosts[sss.Key]);
		}

		foreach (var it in baronStatesSerialised)
		{
			// The key is the numeric ID written by mapStateDataExport, so "2" becomes (ID)2.
			baronStates[(ID)Int32.Parse(it.Key)] = it.Value;
		}
		baronStatesSerialised.Clear();

		if(baronStates.Count <= 0)
		{
			foreach (var sbd in Sheets.mapSheet.baronDefs)
			{
				BaronState bs = new BaronState();
				// Sheet baron keys are enum member names, parsed by name rather than by number.
				ID baronID = (ID) Enum.Parse(typeof(ID), sbd.Key);
				bs.Initialize(baronID);
				baronStates[baronID] = bs;
			}
		}
		
		if(structures.Count <= 0)
		{
			foreach (var sbd in Sheets.mapSheet.structureDefs)
			{
				StructureState ss = new StructureState(sbd.Key);
				structures[sbd.Key] = ss;
			};
		}

		if(heroes.Count <= 0)
		{
			foreach (var sbd in Sheets.mapSheet.heroDefs)
			{
				HeroState hs = new HeroState(sbd.Key);
				heroes[sbd.Key] = hs;
			}
		}
		else if (Sheets.mapSheet.heroDefs.Count != heroes.Count)
		{
			UnityEngine.Debug.Log(" +++ ~~~~~ sync def for hero");
			foreach (var def in Sheets.mapSheet.heroDefs)
			{
				bool isAlreadyDefined = false;
				foreach (var y in heroes)
				{
					if (y.Value.prefabName == def.Value.prefabName)
					{
						isAlreadyDefined = true;
						break;
					}
				}
				if (!isAlreadyDefined)
				{
					UnityEngine.Debug.Log(" +++ ~~~~~ sync def " + def.Value.prefabName);
					HeroState hs = new HeroState(def.Key);
					// Heroes with a real-money price (anything but -1) start unpurchased. Others
					// are purchased only if the island named by unlocksAfterIsland is owned by the
					// player. If no island has that name, purchased keeps the value set by the
					// HeroState constructor.
					if (def.Value.realMoneyPrice != -1)
					{
						hs.purchased = false;
					}
					else
					{
						foreach (var isl in islands)
						{
							if (isl.Value.name == def.Value.unlocksAfterIsland)
							{
								if (isl.Value.owner == ID.PLAYER)
								{
									hs.purchased = true;
								}
								else
								{
									hs.purchased = false;
								}
								break;
							}
						}
					}

					heroes[def.Key] = hs;
				}
			}
		}

		// Dictionary.Add throws ArgumentException if two floor or power items, or a hero prefab,
		// share the same name.
		if (shownPopupForItem.Count <= 0)
		{
			shownPopupForItem.Clear ();
			foreach(var fis in floorItemStates)
			{
				var val = fis.Value;
				shownPopupForItem.Add (val.definition.name.ToString (), -1);
			}
			foreach(var fis in powerItemStates)
			{
				var val = fis.Value;
				shownPopupForItem.Add (val.definition.name.ToString (), -1);
			}
			foreach(var fis in Sheets.mapSheet.heroDefs)
			{
				var val = fis.Value;
				shownPopupForItem.Add (val.prefabName, -1);
			}
		}
	}

	#endregion
		
	#region LitJson

	/// <summary>
	/// Registers mapStateDataExport with JsonMapper so that writing a MapStateData uses the
	/// hand-written layout below.
	/// </summary>
	public static void AddExtentds()
	{
		ExporterFunc<MapStateData> mapStateDataExportDelegate = mapStateDataExport;
		JsonMapper.RegisterExporter(mapStateDataExportDelegate);
	}

	public static void float2double(float value, JsonWriter writer) 
	{
		writer.Write((double)value);
	}
	
	public static float double2float(double value)
	{
		return (float)value;
	}

	/// <summary>
	/// Writes a single JSON object with fields in a fixed order. Integer and ID keys become decimal
	/// strings under the "...Serialised" names. shownPopupForItem values are written as long.
	/// dragons and unlockedBarons are written as arrays.
	/// </summary>
	public static void  mapStateDataExport (MapStateData value, JsonWriter writer)
	{
		
		writer.WriteObjectStart();
		
		writer.WritePropertyName("warStarted");
		writer.Write(value.warStarted);

		writer.WritePropertyName("expansionStarted");
		writer.Write(value.expansionStarted);
		
		writer.WritePropertyName("baronStatesSerialised");
		writer.WriteObjectStart();
		foreach(var bs in value.baronStates)
		{
			// The enum is written as its integer value, and LoadPostProcessing casts it back the
			// same way.
			writer.WritePropertyName(((int) bs.Key).ToString());
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		
		writer.WritePropertyName("floorItemStatesSerialised");
		writer.WriteObjectStart();
		foreach(var bs in value.floorItemStates)
		{
			writer.WritePropertyName(bs.Key.ToString());
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		
		writer.WritePropertyName("powerItemStatesSerialised");
		writer.WriteObjectStart();
		foreach(var bs in value.powerItemStates)
		{
			writer.WritePropertyName(bs.Key.ToString());
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		
		writer.WritePropertyName("armoryItemStatesSerialised");
		writer.WriteObjectStart();
		foreach(var bs in value.armoryItemStates)
		{
			writer.WritePropertyName(bs.Key.ToString());
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		

		writer.WritePropertyName("specialItemStates");
		writer.WriteObjectStart();
		foreach(var bs in value.specialItemStates)
		{
			writer.WritePropertyName(bs.Key);
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();

		writer.WritePropertyName("structures");
		writer.WriteObjectStart();
		foreach(var bs in value.structures)
		{
			writer.WritePropertyName(bs.Key);
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		

		writer.WritePropertyName("shownPopupForItem");
		writer.WriteObjectStart();
		foreach(var bs in value.shownPopupForItem)
		{
			writer.WritePropertyName(bs.Key);
			writer.Write((long)bs.Value);
		}
		writer.WriteObjectEnd();
		
		writer.WritePropertyName("heroes");
		writer.WriteObjectStart();
		foreach(var bs in value.heroes)
		{
			writer.WritePropertyName(bs.Key);
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		
		writer.WritePropertyName("heroStatsStates");
		writer.WriteObjectStart();
		foreach(var bs in value.heroStatsStates)
		{
			writer.WritePropertyName(bs.Key);
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd();
		
		writer.WritePropertyName("dragons");
		writer.WriteArrayStart();
		foreach(var bs in value.dragons)
		{
			bs.ToJson(writer);
		}
		writer.WriteArrayEnd();
	
		writer.WritePropertyName("islands");
		writer.WriteObjectStart ();
		foreach (var bs in value.islands)
		{
			writer.WritePropertyName(bs.Key);
			bs.Value.ToJson(writer);
		}
		writer.WriteObjectEnd ();
		
		writer.WritePropertyName("unlockedBarons");
		writer.WriteArrayStart();
		foreach(var bs in value.unlockedBarons)
		{
			writer.Write(bs);
		}
		writer.WriteArrayEnd();
		
		writer.WriteObjectEnd();
	}
	#endregion
	
}
}
