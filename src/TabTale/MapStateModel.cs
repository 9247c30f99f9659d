/*
 * Keeps the map's saved state by wrapping a MapStateData record held in the base model's _data
 * field. Its properties pass straight through to that record's collections and flags, so map code
 * reads and edits them in place. GetState and GetDefinition create island entries the first time a
 * name is asked for: GetState runs Setup and then copyFromWorldState on a new island, and calls
 * copyToWorldState on an existing one. GetDefinition returns the tower from a stored island, or a
 * cloned sheet or default tower that it can also record as a new island. SaveData calls
 * copyToMapState on the world state before Save, and Init calls MapStateData.AddExtentds before
 * the base Init.
 */
using static Strategist;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Every property getter hands back the collection reference held in _data, so adding or
    /// removing entries through it changes the stored state itself.
    /// </summary>
    public class MapStateModel : StateModel<MapStateData>
    {
        //--Properties---------------------------------------------------------------------------

        public Dictionary<ID, BaronState> baronStates
        {
            get
            {
                return _data.baronStates;
            }
            set
            {
                _data.baronStates = value;
            }
        }

        public Dictionary<int, ShopItemState> floorItemStates
        {
            get
            {
                return _data.floorItemStates;
            }
            set
            {
                _data.floorItemStates = value;
            }
        }

        public Dictionary<int, ShopItemState> powerItemStates
        {
            get
            {
                return _data.powerItemStates;
            }
            set
            {
                _data.powerItemStates = value;
            }
        }

        public Dictionary<int, ShopItemState> armoryItemStates
        {
            get
            {
                return _data.armoryItemStates;
            }
            set
            {
                _data.armoryItemStates = value;
            }
        }

        public Dictionary<string, SpecialItemState> specialItemStates
        {
            get
            {
                return _data.specialItemStates;
            }
            set
            {
                _data.specialItemStates = value;
            }
        }

        public Dictionary<string, StructureState> structures
        {
            get
            {
                return _data.structures;
            }
            set
            {
                _data.structures = value;
            }
        }

        public Dictionary<string, int> shownPopupForItem
        {
            get
            {
                return _data.shownPopupForItem;
            }
            set
            {
                _data.shownPopupForItem = value;
            }
        }

        public Dictionary<string, HeroState> heroes
        {
            get
            {
                return _data.heroes;
            }
            set
            {
                _data.heroes = value;
            }
        }

        public bool warStarted
        {
            get
            {
                return _data.warStarted;
            }
            set
            {
                _data.warStarted = value;
            }
        }

        public bool expansionStarted
        {
            get
            {
                return _data.expansionStarted;
            }
            set
            {
                _data.expansionStarted = value;
            }
        }

        public Dictionary<string, HeroStatsState> heroStatsStates
        {
            get
            {
                return _data.heroStatsStates;
            }
            set
            {
                _data.heroStatsStates = value;
            }
        }

        public List<BredDragon> dragons
        {
            get
            {
                return _data.dragons;
            }
            set
            {
                _data.dragons = value;
            }
        }

        public Dictionary<string, IslandState> islands
        {
            get
            {
                return _data.islands;
            }
            set
            {
                _data.islands = value;
            }
        }

        public List<string> unlockedBarons
        {
            get
            {
                return _data.unlockedBarons;
            }
            set
            {
                _data.unlockedBarons = value;
            }
        }
        //--Methods------------------------------------------------------------------------------
        public IslandState GetState(string name)
        {

            // An empty name logs an error and returns null, and no island entry is created.
            if (name.Length == 0)
            {
                Debug.LogError("island must have a name!");
                return null;
            }

            IslandState islandState = null;

            // For a known island the same stored instance is returned after copyToWorldState is
            // called on it, and nothing is added to islands.
            if (islands.TryGetValue(name, out islandState))
            {

                islandState.copyToWorldState();
                return islandState;
            }

            // For an unknown name the new island runs Setup, is stored under its name, and only
            // then calls copyFromWorldState. For example, GetState("A") called twice calls
            // copyFromWorldState on the first call and copyToWorldState on the second.
            islandState = new IslandState();
            islandState.name = name;
            islandState.Setup();
            islands[islandState.name] = islandState;
            islandState.copyFromWorldState();

            return islandState;
        }


        public TowerDefinition GetDefinition(string name, bool fromState)
        {
            TowerDefinition towerDef = null;
            IslandState islandState = null;

            // With fromState set, a stored island's myTower is returned as it is, not cloned, so
            // changes to it reach the stored island.
            if (fromState && islands.TryGetValue(name, out islandState))  
            {

                return islandState.myTower;
            }

            if (Sheets.mapSheet.mapDefinitions.TryGetValue(name, out towerDef))
            {
                // The clone is what gets returned and stored, not the sheet's own entry.
                towerDef = towerDef.Clone();

                if (fromState)
                {
                    
					// An island made here gets only myTower and name: unlike GetState, it skips
					// Setup and both world-state copies.
					islandState = new IslandState();
					islandState.myTower = towerDef;

					islandState.name = name;
					islands[islandState.name] = islandState; 


                }

                return towerDef;
            }


            // A name with no map-sheet entry falls back to a clone of the game sheet's default
            // tower, renamed to the requested name. For example, GetDefinition("X", false) returns
            // that default named "X" and leaves islands untouched.
            towerDef = Sheets.gameSheet.towerDefinition.Clone();
            towerDef.name = name;

            if (fromState)
            {
                islandState = new IslandState();
				islandState.myTower = towerDef;

				islandState.name = name;
                islands[islandState.name] = islandState;
            }


            return towerDef;



        }

        public void LoadPostProcessing()
        {

            _data.LoadPostProcessing();

        }

        public bool tutorialNotFinished(){

			// True only while zeppelinIslandName equals the empty string; a null name gives false.
			return HQ.center.playerState.zeppelinIslandName == string.Empty;

        }



        public bool shopReadyToShow(){

            // Always returns true.
            return true;
        }

        public override void Init()
        {
            // The extensions are registered before base.Init runs.
            MapStateData.AddExtentds();

            base.Init();
        }

        public void SaveData()
        {

            // The world state is copied into this model first, so Save writes its current values
            // and not stale ones.
            HQ.strategy.worldState.copyToMapState(this);
            Save();
        }
    }
}
