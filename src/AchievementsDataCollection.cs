/*
 * Tracks player progress toward achievements by subscribing to game events and unlocking named
 * achievements when counts or conditions are met. Kill totals, per-enemy kill tallies, dodged
 * missiles, upgrade flags and the set of finished achievements live on
 * HQ.center.achievementsTrackerModel. The floor and special-power counters are fields on this
 * component. Every unlock goes through PostProgressForAchivement, and each check first calls
 * isThisAchievementDone, so an achievement is posted once. The floor counter is zeroed when all
 * waves are killed, a level end is reached or a hero revive fails.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsDataCollection : MonoBehaviour {

		/// <summary>
		/// Floors built since the last reset. CountOfBuiledFoors adds one per floorAddedEvent, and
		/// both RestartCountOfConstructedFloors and LoadAchievementsData set it back to zero.
		/// </summary>
		public int amountOfConstructedFloors;
		/// <summary>
		/// Special powers used. It must be zero for the Powerless achievement, and only
		/// LoadAchievementsData sets it back to zero.
		/// </summary>
		public int numberOfUsedSpecialPowers;

		/// <summary>
		/// Subscribes to the shared EventManager. OnDestroy removes each handler added here, so the
		/// manager keeps no reference to a destroyed component.
		/// </summary>
		void Awake() {

				// floors - amount of constructed floors and upgraded floors
				EventManager.manager.enemyKilled += CountEnemy;
				EventManager.manager.floorAddedEvent += CountOfBuiledFoors;
				EventManager.manager.floorAchiveUpgraded += UpGradedFoor;
				EventManager.manager.heroBoughtSuccess += HeroBought;
				EventManager.manager.specialPowerUsedDelegate += CountTimesSpecialPowerUsed;
				EventManager.manager.allWavesKilled += CountNumberOfIslandWon;
				EventManager.manager.missileExplodedInTheAir += CountNumberMissileExploded;
				// allWavesKilled has two handlers here. CountNumberOfIslandWon was added first, so
				// it runs before the floor count is zeroed.
				EventManager.manager.allWavesKilled += RestartCountOfConstructedFloors;
				EventManager.manager.heroReviveFailDelegate += RestartCountOfConstructedFloors;
				EventManager.manager.levelEnderReached += RestartCountOfConstructedFloors;
		}

		void OnDestroy() {
				// floors - amount of constructed floors and upgraded floors
				EventManager.manager.enemyKilled -= CountEnemy;
				EventManager.manager.floorAddedEvent -= CountOfBuiledFoors;
				EventManager.manager.floorAchiveUpgraded -= UpGradedFoor;
				EventManager.manager.heroBoughtSuccess -= HeroBought;
				EventManager.manager.specialPowerUsedDelegate -= CountTimesSpecialPowerUsed;
				EventManager.manager.allWavesKilled -= CountNumberOfIslandWon;
				EventManager.manager.missileExplodedInTheAir -= CountNumberMissileExploded;
				EventManager.manager.allWavesKilled -= RestartCountOfConstructedFloors;
				EventManager.manager.heroReviveFailDelegate -= RestartCountOfConstructedFloors;
				EventManager.manager.levelEnderReached -= RestartCountOfConstructedFloors;
		}

		/// <summary>
		/// Zeroes both local counters and leaves everything stored on the tracker model as it was.
		/// </summary>
		public void LoadAchievementsData() {

				amountOfConstructedFloors = 0;
				numberOfUsedSpecialPowers = 0;
		}

		public void RestartNumberOfFloorsAndPowers() {

		}

		public void RestartCountOfConstructedFloors() {

				amountOfConstructedFloors = 0;
		}

		// Use this for initialization
		void Start() {

		}

		// Update is called once per frame
		void Update() {

		}




		/// <summary>
		/// Counts each missile that exploded in the air as dodged. The total persists on the
		/// tracker model, and Rocket Limbo unlocks once it reaches 200.
		/// </summary>
		void CountNumberMissileExploded() {
				HQ.center.achievementsTrackerModel.numberOfAvoidedMissiles++;
				Debug.Log("- Missile : " + HQ.center.achievementsTrackerModel.numberOfAvoidedMissiles);
				if (HQ.center.achievementsTrackerModel.numberOfAvoidedMissiles >= 200 && isThisAchievementDone("Rocket Limbo") == false) {
						Debug.Log("- Dodged " + HQ.center.achievementsTrackerModel.numberOfAvoidedMissiles + " goblin rockets!");
						PostProgressForAchivement("Rocket Limbo");
				}
		}

		void CountTimesSpecialPowerUsed() {
				numberOfUsedSpecialPowers++;
		}

		/// <summary>
		/// Runs when all waves are killed. Once playerIsAboveTenLevel is set, the owned-location
		/// scan is skipped and the list stays empty, so this method never clears the flag. The flag
		/// becomes true when the player owns 10 or more of the named locations.
		/// </summary>
		void CountNumberOfIslandWon() {
				List<Location> LocationsWithPlayer = new List<Location>();
				if (HQ.center.achievementsTrackerModel.playerIsAboveTenLevel == false) {
						foreach (KeyValuePair<string, Location> kvp in HQ.strategy.namedLocations) {
								if (HQ.strategy.worldState.getOwner(kvp.Value) == Strategist.ID.PLAYER)
										LocationsWithPlayer.Add(kvp.Value);
						}
				}
				if (LocationsWithPlayer.Count >= 10) {
						HQ.center.achievementsTrackerModel.playerIsAboveTenLevel = true;
				}


				// Requires the flag, plus no special power used since the counter was last zeroed.
				if (HQ.center.achievementsTrackerModel.playerIsAboveTenLevel == true && numberOfUsedSpecialPowers == 0 && isThisAchievementDone("Powerless") == false) {
						Debug.Log("- Finish a level above 10+ without using powers");
						PostProgressForAchivement("Powerless");
				}


				// Requires the base to end the level at full health, with health equal to
				// baseHealth.
				if (HQ.center.achievementsTrackerModel.playerIsAboveTenLevel == true && Game.manager.theBase.traits.health == Game.manager.theBase.traits.baseHealth && isThisAchievementDone("Flawless victory") == false) {
						Debug.Log("- Finish a level above 10+ without any damage to the tower door");
						PostProgressForAchivement("Flawless victory");
				}

		}

		/// <summary>
		/// Adds one to the total kill count, then one to a per-name tally keyed by enemyName, then
		/// scans every tally against its threshold. Example: the tenth kill of objects named
		/// knight(Clone) raises the knight tally to 10 and unlocks Clash of Steel.
		/// </summary>
		void CountEnemy(Agent enemy, Vector3 position) {
				HQ.center.achievementsTrackerModel.numberOfKilledEnemys++;

				if (HQ.center.achievementsTrackerModel.numberOfKilledEnemys >= 100 && isThisAchievementDone("Guardian") == false) {
						Debug.Log("- 100 kills : " + HQ.center.achievementsTrackerModel.numberOfKilledEnemys);
						PostProgressForAchivement("Guardian");
				}
				if (HQ.center.achievementsTrackerModel.numberOfKilledEnemys >= 1000 && isThisAchievementDone("Slayer") == false) {
						Debug.Log("- 1000 kills : " + HQ.center.achievementsTrackerModel.numberOfKilledEnemys);
						PostProgressForAchivement("Slayer");
				}

				// The first kill of a name inserts a tally of 1, and later kills increment it.
				if (HQ.center.achievementsTrackerModel.deathCountForEveryEnemy.ContainsKey(enemyName(enemy)) == false)
						HQ.center.achievementsTrackerModel.deathCountForEveryEnemy.Add(enemyName(enemy), 1);
				else
						HQ.center.achievementsTrackerModel.deathCountForEveryEnemy[enemyName(enemy)]++;

				// The whole dictionary is scanned on every kill. The done checks keep each
				// achievement from being posted twice.
				foreach (KeyValuePair<string, int> kvp in HQ.center.achievementsTrackerModel.deathCountForEveryEnemy) {

						if (kvp.Key == "knight" && !isThisAchievementDone("Clash of Steel") && kvp.Value >= 10) {
								Debug.Log("- 10 enemy enforcers killed ");
								PostProgressForAchivement("Clash of Steel");
						}
						if (kvp.Key == "blackKnight" && !isThisAchievementDone("Witness me") && kvp.Value >= 10) {
								Debug.Log("- 10 elite enforcers killed ");
								PostProgressForAchivement("Witness me");
						}
						if (kvp.Key == "mage" && !isThisAchievementDone("Witch Slap") && kvp.Value >= 100) {
								Debug.Log("- 100 mage killed ");
								PostProgressForAchivement("Witch Slap");
						}
						if (kvp.Key == "BaronLightning" && !isThisAchievementDone("Electric dreams") && kvp.Value >= 1) {
								Debug.Log("- Lightning Baron killed  ");
								PostProgressForAchivement("Electric dreams");
						}
						if (kvp.Key == "BaronBlood" && !isThisAchievementDone("I don't drink...wine") && kvp.Value >= 1) {
								Debug.Log("- Blood Baron killed  ");
								PostProgressForAchivement("I don't drink...wine");
						}
						if (kvp.Key == "BaronShaking" && !isThisAchievementDone("Quake") && kvp.Value >= 1) {
								Debug.Log("- Tremor Baron/BaronShaking killed  ");
								PostProgressForAchivement("Quake");
						}
						if (kvp.Key == "BaronNecro" && !isThisAchievementDone("Un-Undead") && kvp.Value >= 1) {
								Debug.Log("- Necro Baron killed  ");
								PostProgressForAchivement("Un-Undead");
						}
						if (kvp.Key == "BaronBeyond" && !isThisAchievementDone("Infinity and Beyond") && kvp.Value >= 1) {
								Debug.Log("- Baron Beyond killed  ");
								PostProgressForAchivement("Infinity and Beyond");
						}
						if (kvp.Key == "BaronGilded" && !isThisAchievementDone("Golden Boy") && kvp.Value >= 1) {
								Debug.Log("- Gilded Baron killed  ");
								PostProgressForAchivement("Golden Boy");
						}
				}
		}

		// Upgraded and building floors
		void CountOfBuiledFoors(Floor floor) {
				// The thresholds test with ==, yet each one still trips because the count grows by
				// exactly one per event. Example: the seventh floor since the last reset unlocks
				// Mini Babylon.
				amountOfConstructedFloors++;
				Debug.Log("- Built Floors : " + amountOfConstructedFloors);

				// The floor's kind, cast to int, indexes floorItemStates. The result is used only
				// by the two log lines below.
				int index = ((int)floor.kind);

				Debug.Log(">>>>  stanje: " + HQ.center.mapState.floorItemStates[index].currentLevel);
				Debug.Log(">>>>  " + HQ.center.mapState.floorItemStates[index].canLevelUp());

				if (amountOfConstructedFloors == 7 && isThisAchievementDone("Mini Babylon") == false) {
						Debug.Log("- 7 Floors");
						PostProgressForAchivement("Mini Babylon");
				}
				if (amountOfConstructedFloors == 10 && isThisAchievementDone("Sky High") == false) {
						Debug.Log("- 10 Floors");
						PostProgressForAchivement("Sky High");
				}
				if (amountOfConstructedFloors == 13 && isThisAchievementDone("You know what floor you're on") == false) {
						Debug.Log("- 13 Floors");
						PostProgressForAchivement("You know what floor you're on");
				}
		}

		/// <summary>
		/// Returns true when no floor has been added since the last reset. allWavesKilled and
		/// levelEnderReached zero the counter, so a call made after those events sees zero.
		/// </summary>
		public bool PlayerFinishLevelWithoutFloors() {
         
				if (amountOfConstructedFloors == 0) {
						return true;
				}
				return false;
		}

		/// <summary>
		/// The argument is compared as a string: 2 unlocks Home improvement and 3 unlocks Moving On
		/// Up. Setting the tracker flag to 1 keeps each branch from running again.
		/// </summary>
		void UpGradedFoor(string floor) {
				if (floor.Equals("2") && HQ.center.achievementsTrackerModel.firstTimeFloorUpgraded == 0 && isThisAchievementDone("Home improvement") == false) {
						HQ.center.achievementsTrackerModel.firstTimeFloorUpgraded = 1;
						Debug.Log("- Upgrade eny Floor");
						PostProgressForAchivement("Home improvement");
				}
				if (floor.Equals("3") && HQ.center.achievementsTrackerModel.secondTimeFloorUpgraded == 0 && isThisAchievementDone("Moving On Up") == false) {
						HQ.center.achievementsTrackerModel.secondTimeFloorUpgraded = 1;
						Debug.Log("- Upgrade Floor to MAX");
						PostProgressForAchivement("Moving On Up");

				}

		}
		//Heros 
		void HeroBought(string name) {
				// wizard
				if (name == "Hero3" && isThisAchievementDone("Put on your robe and wizard hat") == false) {
						Debug.Log("Wizard hero");
						PostProgressForAchivement("Put on your robe and wizard hat");
				}
				// rogue
				if (name == "Hero2" && isThisAchievementDone("Now you see me") == false) {
						Debug.Log("Rogue hero");
						PostProgressForAchivement("Now you see me");
				}
		}

		/// <summary>
		/// Cuts the name at its first opening parenthesis, so mage(Clone) becomes mage. A name with
		/// no parenthesis, or one that starts with a parenthesis, is returned unchanged.
		/// </summary>
		public string enemyName(Agent enemy) {
				if (enemy.name.IndexOf("(") > 0) {
						return(enemy.name.Remove(enemy.name.IndexOf("(")));
				}
				return enemy.name;
		}

		/// <summary>
		/// Outside the editor, maps the name to a platform achievement id and reports 100 percent
		/// progress. In the editor and outside it, the name is always stored as finished.
		/// </summary>
		public void PostProgressForAchivement(string id) {
				if (!Application.isEditor) {
						string achievementId = HQ.center.achievementsConfigModel.GetAchievementId(id);
						TabTale.GameApplication.Instance.SocialServices.ReportProgress(achievementId, 100d);
				}
				AddFinishedAchievement(id);
		}

		public bool isThisAchievementDone(string achievName) {

				return HQ.center.achievementsTrackerModel.allFinishedAchievements.ContainsKey(achievName);
		}

		/// <summary>
		/// Dictionary.Add throws on an existing key, so every caller checks isThisAchievementDone
		/// first.
		/// </summary>
		public void AddFinishedAchievement(string name) {

				HQ.center.achievementsTrackerModel.allFinishedAchievements.Add(name, true);
		}


}
