using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the battle screen's floor or power list with availability and selection state; each fill
/// clears and rebuilds itemDefs.
/// </summary>
public class BattleScreenItemListData
{
	public enum ListKind {
		FLOORS,
		POWERS,
		ENEMIES
	}
	
	public ListKind listKind;
	public List<BattleScreenItemDefinition> itemDefs = new List<BattleScreenItemDefinition>();
	
	//-------------------------------------------------
	public int numSelectedByPlayer;
	/// <summary>
	/// Stays -1 until one of the fill methods runs.
	/// </summary>
	public int minSelected = -1;
	public int maxToSelect = -1;
	public List<BattleScreenItemDefinition> preSelectedItems = new List<BattleScreenItemDefinition>(); // for sacred halls, chosen by designers
	public List<BattleScreenItemDefinition> selectionOrderList = new List<BattleScreenItemDefinition>(); // for advanced halls or store halls, by player
	//-------------------------------------------------

	//-------------------------------------------------
	public void fillFloorDefList( out int numFloorsEnabled )
	{
		itemDefs.Clear();
		numFloorsEnabled = 0;
		minSelected = 1;
		maxToSelect = 3; // for sacred history, this gets subtracted later
		int numPrechosenFloors = 0;
		
		foreach(KeyValuePair<int, ShopItemDefinition> keyValue in Sheets.sortedFloors)
		{
			ShopItemDefinition floorDef = keyValue.Value;
			var floorState = HQ.center.mapState.floorItemStates[floorDef.kind];
			if( floorState.definition.name == "Standard Stone" )
			{
				// do not allow the player to send the normal stone.
				continue;
			}
			// currentLevel is 1-based and 0 means not owned, so levels 0 and 1 both read entry 0,
			// and level 3 reads entry 2.
			int levelIndex = floorState.currentLevel == 0 ? 0 : floorState.currentLevel - 1;

			BattleScreenItemDefinition itemDef = new BattleScreenItemDefinition();
			itemDef.itemName = floorState.definition.name;
			itemDef.kindStr = ((Floor.Kind)floorState.definition.kind).ToString();
			itemDef.iconName = floorState.definition.levels[levelIndex].iconName;
			itemDef.description = floorState.definition.levels[levelIndex].description;
			itemDef.selected = false;
			// Matched by the Floor.Kind enum name against the island's strings, so they must be
			// spelled exactly like the enum.
			bool isPrechoseFloor = isFloorPreChosen( ((Floor.Kind)floorState.definition.kind).ToString() );
			if( isPrechoseFloor )
			{
				// A prechosen floor is offered even if the player has not unlocked it.
				itemDef.available = isPrechoseFloor;
				itemDef.preSelected = isPrechoseFloor;
				numPrechosenFloors++;
			}
			else
			{
				itemDef.available = floorState.currentLevel > 0;
				itemDef.preSelected = false;
			}
			itemDef.isDragon = false;
			if( itemDef.available )
			{
				// Prechosen floors count as enabled, so they add to the greater-than-three
				// threshold.
				numFloorsEnabled++;
			}
			itemDefs.Add(itemDef);
		}
		
		//-------------------------------------
		// now figure out what was selected
		numSelectedByPlayer = 0;
		selectionOrderList.Clear();
		preSelectedItems.Clear();
		// True only when the last recorded island differs from the current one and the reset flag
		// is not set.
		bool inNewIsland = HQ.center.playerState.preBattleSelectionsLastIslandName != HQ.center.currentIsland.name && HQ.center.playerState.preBattleSelectionsResetDone != true;
		// With three or fewer enabled floors, every available non-prechosen floor is selected
		// automatically instead of reading the player's saved choices.
		bool showPlayerSelectionOnly = numFloorsEnabled > 3; // on bridges with 3 or less floors, the player has no choice.
		if( showPlayerSelectionOnly && inNewIsland )
		{
			// always clear the player selection when entering a new district
			HQ.center.playerState.battleFloors.Clear();
		}
		// Returning early leaves maxToSelect at 3 and both selection lists empty.
		if( showPlayerSelectionOnly && inNewIsland && numPrechosenFloors == 0 )
		{
			// no prechosen floors, nothing to show here
			return ;
		}
		
		// check for prechosen floors first
		foreach(BattleScreenItemDefinition itemDef in itemDefs)
		{
			if( itemDef.preSelected )
			{
				itemDef.selected = true;
				preSelectedItems.Add(itemDef);
			}
		}
		// Prechosen floors take slots from the three, e.g. one prechosen floor leaves the player
		// two picks.
		maxToSelect = 3 - preSelectedItems.Count;
		if( showPlayerSelectionOnly && inNewIsland)
		{
			// don't put the player floors in the order selected list for new districts
			return ;
		}

		foreach(BattleScreenItemDefinition itemDef in itemDefs)
		{
			bool select = false;
			if( showPlayerSelectionOnly == false )
			{
				select = itemDef.available && itemDef.preSelected == false;
			}
			else if( itemDef.preSelected == false )
			{
				// Saved floors are matched by enum name to kindStr.
				foreach(BattleFloor bf in HQ.center.playerState.battleFloors)
				{
					if( bf.kind.ToString() == itemDef.kindStr )
					{
						select = true;
						break;
					}
				}
			}
			
			// The cap stops auto or saved selections from exceeding the slots left after prechosen
			// items. The list follows the sheet's sorted order, not the order the player picked
			// in.
			if( select && numSelectedByPlayer < maxToSelect )
			{
				itemDef.selected = true;
				numSelectedByPlayer++;
				selectionOrderList.Add(itemDef);
			}
		}
	}

	//-------------------------------------------------
	public void fillPowerDefList( out int numPowersEnabled, out int numDragonsEnabled )
	{
		this.itemDefs.Clear();
		numPowersEnabled = 0;
		numDragonsEnabled = 0;
		minSelected = 1;
		maxToSelect = 3; // for sacred history, this gets subtracted later
		int numPrechosenPowers = 0;
		
		foreach(KeyValuePair<int, ShopItemDefinition> keyValue in Sheets.sortedPowers)
		{
			ShopItemDefinition powerDef = keyValue.Value;
			var powerState = HQ.center.mapState.powerItemStates[powerDef.kind];
			bool isDefaultPower = false;
			foreach(KeyValuePair<string, HeroDef> heroKeyValue in Sheets.mapSheet.heroDefs)
			{
				HeroDef heroDef = heroKeyValue.Value;
				if( powerState.definition.kind == (int)heroDef.defaultPowerKind )
				{
					isDefaultPower = true;
					break;
				}
			}
			
			// an issue will come up here when the player selects a different bread.  Most of the code assumes that the 
			// first hero in the sheet defines the default power always available
			PowerSheet.Kind heroDefaultPower = Sheets.mapSheet.heroDefs[HQ.center.playerState.selectedHero].defaultPowerKind;
			
			// Default powers of other heroes are dropped, so only the selected hero's default
			// power stays in the list; non-default powers are never skipped here.
			if( isDefaultPower && powerState.definition.kind != (int)heroDefaultPower)
			{
				continue; // skip if default power and does not match hero
			}
			
			BattleScreenItemDefinition itemDef = new BattleScreenItemDefinition();
			// Same mapping as floors: level 0 still shows the first level's icon and text.
			int levelIndex = powerState.currentLevel == 0 ? 0 : powerState.currentLevel - 1;
			itemDef.itemName = powerState.definition.name;
			itemDef.kindStr = ((PowerSheet.Kind)powerState.definition.kind).ToString();
			itemDef.iconName = powerState.definition.levels[levelIndex].iconName;
			itemDef.description = powerState.definition.levels[levelIndex].description;
			
			DragonDef dragonDef = null;
			BredDragon bredDragon = null;
			// A power counts as a dragon when its name exactly matches a dragon definition's name,
			// and it is then available only if a bred dragon with that name exists and is marked
			// available, whatever the power level.
			foreach(KeyValuePair<string, DragonDef> dragonKeyValue in Sheets.mapSheet.dragonDefs)
			{
				if( dragonKeyValue.Value.name == itemDef.itemName )
				{
					dragonDef = dragonKeyValue.Value;
					foreach(BredDragon dragon in HQ.center.mapState.dragons)
					{
						if( dragon.name == itemDef.itemName )
						{
							bredDragon = dragon;
							break;
						}
					}
					break;
				}
			}
			
			itemDef.isDefaultPower = isDefaultPower;
			itemDef.isDragon = dragonDef != null;
			itemDef.available = itemDef.isDragon ? bredDragon != null && bredDragon.available : powerState.currentLevel > 0;
			itemDef.selected = false;

			bool isPrechosenPower = isPowerPreChosen( ((PowerSheet.Kind)powerState.definition.kind).ToString() );
			if( isPrechosenPower )
			{
				// Prechosen powers override ownership and dragon availability.
				itemDef.available = true;
				itemDef.preSelected = true;
				numPrechosenPowers++;
			}
			else
			{
				itemDef.available = itemDef.isDragon ? itemDef.available : powerState.currentLevel > 0;
				itemDef.preSelected = false;
			}
			
			if( itemDef.available )
			{
				if( itemDef.isDragon )
				{
					numDragonsEnabled++;
				}
				else
				{
					numPowersEnabled++;
				}
			}
			this.itemDefs.Add(itemDef);
		}

		//-------------------------------------
		// now figure out what was selected
		numSelectedByPlayer = 0;
		selectionOrderList.Clear();
		preSelectedItems.Clear();
		
		int numEnabled = numPowersEnabled + numDragonsEnabled;
		bool inNewIsland = HQ.center.playerState.preBattleSelectionsLastIslandName != HQ.center.currentIsland.name && HQ.center.playerState.preBattleSelectionsResetDone != true;
		// Dragons and powers share the threshold, e.g. two powers plus two dragons give four and
		// let the player choose.
		bool showPlayerSelectionOnly = numEnabled > 3; // on bridges with 3 or less floors, the player has no choice.
		if( showPlayerSelectionOnly && inNewIsland )
		{
			// always clear the player selection when entering a new district
			HQ.center.playerState.battlePowers.Clear();
		}
		if( showPlayerSelectionOnly && inNewIsland && numPrechosenPowers == 0 )
		{
			// no prechosen floors, nothing to show here
			return ;
		}
		
		// check for prechosen floors first
		foreach(BattleScreenItemDefinition itemDef in itemDefs)
		{
			if( itemDef.preSelected )
			{
				itemDef.selected = true;
				preSelectedItems.Add(itemDef);
			}
		}
		// maxToSelect is still 3 here, so this matches the floor case: two prechosen powers leave
		// one pick.
		maxToSelect = maxToSelect - preSelectedItems.Count;
		if( showPlayerSelectionOnly && inNewIsland)
		{
			// don't put the player floors in the order selected list for new districts
			return ;
		}
		
		foreach(BattleScreenItemDefinition itemDef in itemDefs)
		{
			bool select = false;
			if( showPlayerSelectionOnly == false )
			{
				select = itemDef.available && itemDef.preSelected == false;
			}
			else if( showPlayerSelectionOnly == true && itemDef.preSelected == false )
			{
				foreach(BattlePower bp in HQ.center.playerState.battlePowers)
				{
					if( bp.kind.ToString() == itemDef.kindStr )
					{
						select = true;
						break;
					}
				}
				// The saved dragon is stored apart from battlePowers and matched by display name.
				if( HQ.center.playerState.battleDragon != null && 
				    HQ.center.playerState.battleDragon.name == itemDef.itemName )
				{
					select = true;
				}
			}
			
			if( select && numSelectedByPlayer < maxToSelect)
			{
				itemDef.selected = true;
				numSelectedByPlayer++;
				selectionOrderList.Add(itemDef);
			}
		}
	}
	
	//-------------------------------------------------
	private bool isFloorPreChosen( string floorName )
	{
		IslandDefinition def = HQ.center.currentIsland.myDefinition;
		bool isPrechoseFloor = false;
		foreach(string prechosenFloor in def.preChosenFloors)
		{
			if( floorName == prechosenFloor )
			{
				isPrechoseFloor = true;
				break;
			}
		}
		return isPrechoseFloor;
	}
	
	//-------------------------------------------------
	private bool isPowerPreChosen( string powerName )
	{
		IslandDefinition def = HQ.center.currentIsland.myDefinition;
		bool isPrechosePower = false;
		foreach(string prechosenPower in def.preChosenPowers)
		{
			if( powerName == prechosenPower )
			{
				isPrechosePower = true;
				break;
			}
		}
		return isPrechosePower;
	}
}
