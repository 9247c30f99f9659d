/*
 * Builds and maintains a vertical stack of floors. Floor prefabs are loaded as inactive templates
 * and cloned into the ordered floors list, with the ground at index 0 and the roof last. Each
 * floor is raised above the one below by its own offset, or by FLOOR_OFFSET, and neighbours are
 * linked with ConnectTo. Each frame Update tracks which floor the player is on; that index drives
 * the build pointer and the add and upgrade actions. After each change the island's saved floor
 * definitions are rewritten from the list and floor combos are re-evaluated. TowerDefinition holds
 * that saved list, which Init reads and which can be written as XML or JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class Tower : MonoBehaviour 
{
	[LitJson.JsonIgnore]
	public const float FLOOR_OFFSET = 3.6f;

	public GameObject buildEffectTemplate;
	public GameObject upgradeEffectTemplate;
	public Floor groundFloor;
	public Roof roof;
	
	/// <summary>
	/// Inactive floor instances matched by kind and level. CreateFloor clones these, except the
	/// ground template, which is handed out as the live object itself.
	/// </summary>
	public List<Floor> floorTemplates = new List<Floor>();
	/// <summary>
	/// Live floors from bottom to top: index 0 is the ground and, after Init, the last entry is the
	/// roof. Saved definition j always corresponds to floors[j + 1].
	/// </summary>
	public List<Floor> floors = new List<Floor>();
	
	public int numberOfInitialFloors;

	/// <summary>
	/// Index in floors of the highest floor whose base is below the player, kept current by Update.
	/// </summary>
	private int heroFloor;
	
	/// <summary>
	/// Cleared at the end of Init, so AddTemplate ignores later calls.
	/// </summary>
	private bool canAddFloorTemplates = true;
	
	[HideInInspector]
	public bool buildFloorPointerShowed = false;
	public GameObject buildFloorPointerPrefab;
	[HideInInspector]
	public GameObject buildFloorPointer;
	
	/// <summary>
	/// Limits the affordability check in Update to the first frame.
	/// </summary>
	private bool buildPointerShowedOnStart = false;
	
	public Vector3 roofPos = Vector3.zero;
	
	private GameObject towerBottomReached;
	
	public Vector3 towerPlayAreaStartingPoint;
	
	/// <summary>
	/// The current top floor for AddFloor; the next floor is stacked on its local position and
	/// linked from it.
	/// </summary>
	Floor lastFloor;
	
	/// <summary>
	/// Set in Awake; a later Tower's Awake overwrites it.
	/// </summary>
	private static Tower _tower = null;
	public static Tower sharedTower { get { return _tower; } }
	
	void Awake()
	{
		_tower = this;	
		foreach(Floor floor in floorTemplates)
		{
			floor.gameObject.SetActive(false);
		}
		
		// The base floor prefab is chosen by the current island type and kept only as an inactive
		// template.
		GameObject baseFloorGO = Resources.Load("Floors/TowerBaseFloor_" + HQ.center.islandType.ToString()) as GameObject;
		baseFloorGO = Instantiate(baseFloorGO) as GameObject;
	
		Floor f = baseFloorGO.GetComponent<Floor>();
		floorTemplates.Add(f);
		baseFloorGO.SetActive(false);
		
		GameObject roofGO = Resources.Load("Floors/Roof") as GameObject;
		roofGO = Instantiate(roofGO) as GameObject;
	
		f = roofGO.GetComponent<Floor>();
		floorTemplates.Add(f);
		roofGO.SetActive(false);
		
		// Preloading caches the template, so later CreateFloor calls find it without a Resources
		// load.
		GetFloorFromTemplate(Floor.Kind.STANDARD_STONE);		// Included by default
		
		foreach(BattleFloor floor in HQ.center.playerState.battleFloors)		// Includind all floors available on the player state
		{
			// Every level from the owned one down to 1 is preloaded; for example, a floor owned at
			// level 3 loads levels 3, 2 and 1.
			for(int currentLevel = floor.level; currentLevel > 0; currentLevel--)
			{
				GetFloorFromTemplate(floor.kind, currentLevel);
			}
		}
		
		// Removed again in OnDestroy, so a destroyed tower no longer receives the event.
		EventManager.manager.showBuildFloorPointerDelagate += ShowBuldFloorPointerEffect;	
	}
	
	void OnDestroy()
	{
		EventManager.manager.showBuildFloorPointerDelagate -= ShowBuldFloorPointerEffect;
	}
	
	/// <summary>
	/// Builds the live tower from the island's saved definitions: the ground at the origin, each
	/// defined floor stacked through AddFloor, then the roof. Afterwards templates are locked, the
	/// hero index is reset, the bottom trigger is spawned and combos are evaluated.
	/// </summary>
	public void Init()
	{
		int i = 1;
		
		// For GROUND, CreateFloor returns the template object itself rather than a clone.
		groundFloor = CreateFloor(Floor.Kind.GROUND);
		
		groundFloor.gameObject.transform.position = Vector3.zero;
		lastFloor = groundFloor;

		floors.Add(groundFloor);
		
		if(HQ.center.currentIsland == null && Application.isEditor)
			HQ.center.SetTest();
		
		foreach(FloorDefinition floorDef in HQ.center.currentIsland.myTower.floors)
		{
			// A null result is skipped and does not use up a name number.
			Floor nextFloor = CreateFloor (floorDef.kind, floorDef.level);
		
			if(nextFloor != null)
			{
				nextFloor.gameObject.name = "Floor_"+i++;
				AddFloor (nextFloor);
			}
		}
		
		roof = CreateFloor (Floor.Kind.ROOF) as Roof;
		
		// Any positive tower HP increase switches the roof to its level-2 door visual.
		bool isHighlyDefended = HQ.center.playerState.towerHPIncrease > 0;
		roof.visualDoorLevel1.SetActive(!isHighlyDefended);
		roof.visualDoorLevel2.SetActive(isHighlyDefended);
		AddFloor(roof);

		roofPos = floors[floors.Count - 1].mytransform.position;
		
		canAddFloorTemplates = false;
		
		heroFloor = 0;
		
		numberOfInitialFloors = floors.Count;
		
		towerBottomReached = Resources.Load("Prefabs/TowerBottomReached") as GameObject;
		// The ground floor must have at least 14 waypoints for this lookup.
		Waypoint wp = Tower.sharedTower.floors[0].waypoints[13];
		towerBottomReached = Instantiate(towerBottomReached, new Vector3(wp.transform.position.x, wp.transform.position.y, wp.transform.position.z), Quaternion.identity) as GameObject;
		towerPlayAreaStartingPoint = groundFloor.GetStartWaypoint().transform.position;
		UpdateFloorCombos();
	}
	
	/// <summary>
	/// Returns the cached template for this kind and level. Otherwise it loads the prefab
	/// "Floors/&lt;kind&gt;_&lt;level&gt;", for example STANDARD_STONE_2, instantiates it, caches
	/// it and leaves it inactive.
	/// </summary>
	Floor GetFloorFromTemplate(Floor.Kind floorKind, int floorLevel = 1)
	{
		foreach(Floor floor in floorTemplates)
		{
			if(floor.kind == floorKind && floor.level == floorLevel)
				return floor;
		}
		
		GameObject floorGO = Resources.Load("Floors/" + floorKind.ToString() + "_" + floorLevel.ToString()) as GameObject;
		floorGO = Instantiate(floorGO) as GameObject;
	
		Floor f = floorGO.GetComponent<Floor>();
		floorTemplates.Add(f);
		floorGO.SetActive(false);
		
		return f;
	}
	
	/// <summary>
	/// Returns an active floor: a fresh clone of the template, or the GROUND template itself, so
	/// repeated GROUND requests yield the same object. Returns null when the template has no Floor
	/// component.
	/// </summary>
	Floor CreateFloor(Floor.Kind floorKind, int floorLevel = 1)
	{
		Floor nextFloor = null;
		Floor floorTemplate = GetFloorFromTemplate(floorKind, floorLevel);
		
		if(floorTemplate != null)
		{
			GameObject instance = null;
			
			if(floorKind == Floor.Kind.GROUND)		// Because this might be initialized with Awake that could occur before Start the first time of the map, we need this little bit of trickery to make sure one instance is available at that point
				instance = floorTemplate.gameObject;
			else
				instance = Instantiate(floorTemplate.gameObject) as GameObject;
			
			nextFloor = instance.GetComponent<Floor>();
			nextFloor.gameObject.SetActive(true);
		}
		
		return nextFloor;
	}
	
	/// <summary>
	/// On the first frame, raises the build pointer event if any enabled, visible floor button
	/// costs no more than the current ore. After that, it keeps heroFloor matched to the player's
	/// height.
	/// </summary>
	void Update()
	{
		if(!this.buildPointerShowedOnStart)
		{
			foreach(ChangeableFloor floor in InGameUI.manager.buildPanel.floorButtons)
			{
				// The event may be raised once per affordable button, but once the handler has
				// shown the pointer it ignores further raises.
				if(floor.gameObject.GetComponent<UIButton>().isEnabled && floor.gameObject.activeSelf && floor.price <= Game.manager.Ore)
				{
					EventManager.manager.ShowBuildFloorPointer();
				}
			}
			this.buildPointerShowedOnStart = true;
		}
		
		// Upward case: scan up from the current index, taking each floor whose base is below the
		// player. For example, with bases at 0, 3.6 and 7.2, heroFloor 0 and the player at y 8,
		// the scan sets heroFloor to 1 and then 2, and moves the pointer to index 3.
		if(heroFloor < floors.Count - 1 && Game.manager.thePlayer.mytransform.position.y > floors[this.heroFloor + 1].mytransform.position.y)
		{
			// Change the build floor pointer position - check the new value of the hero floor and move the pointer according to that
			for(int i = heroFloor; i < floors.Count; i++)
			{
				if(Game.manager.thePlayer.mytransform.position.y > floors[i].mytransform.position.y)
				{
					heroFloor = i;
					ChangePositionForBuldFloorPointer(heroFloor + 1);
				}
				else break;
			}
		}
		else if(Game.manager.thePlayer.mytransform.position.y < floors[this.heroFloor].mytransform.position.y)
		{
			// Downward case: take the first floor going down whose base is below the player. If
			// the player is below even the ground floor's base, heroFloor stays unchanged.
			for(int i = heroFloor; i >= 0; i--)
			{
				if(Game.manager.thePlayer.mytransform.position.y > floors[i].mytransform.position.y)
				{
					heroFloor = i;
					ChangePositionForBuldFloorPointer(heroFloor + 1);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Converts heroFloor to an index into the saved definitions, which skip the ground; for
	/// example, heroFloor 3 gives 2. On the ground or the roof it returns int.MaxValue, which
	/// InsertFloor reads as "just below the roof".
	/// </summary>
	public int HeroFloor()
	{
		if(heroFloor == floors.Count - 1 || heroFloor == 0)
			return int.MaxValue;
		
		return heroFloor - 1;
	}
	
	/// <summary>
	/// Takes effect only before Init finishes; the floor is stored inactive.
	/// </summary>
	public void AddTemplate(Floor floor)
	{
		if(!canAddFloorTemplates)
			return;
		
		floorTemplates.Add(floor);
		floor.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Appends a floor on top: it is parented to the tower, placed at the previous top's local
	/// position raised by its own offset, and linked from the previous top. For example, a top at
	/// local y 3.6 and an offset of 4 place the new floor at 7.6.
	/// </summary>
	public void AddFloor(Floor floor)
	{
		floors.Add(floor);
		
		floor.transform.parent = this.transform;
		
		// The first floor added becomes the base at the world origin.
		if(lastFloor == null)
		{
			lastFloor = floor;
			lastFloor.transform.position = Vector3.zero;
		}
		else
		{
			Vector3 lastFloorPos = lastFloor.transform.localPosition;
			if(floor.offset == float.PositiveInfinity)
				lastFloorPos.y += FLOOR_OFFSET;
			else
				lastFloorPos.y += floor.offset;
			floor.transform.localPosition = lastFloorPos;
			lastFloor.ConnectTo(floor);
			lastFloor = floor;
		}
		
		floor.ActivateAll();
		
		// roofPos always follows whatever floor is last in the list.
		roofPos = floors[floors.Count - 1].mytransform.position;
		
	}
	
	/// <summary>
	/// Inserts a floor at index and re-stacks every floor from the ground up, because all floors
	/// above the insertion point move. An index above Count is ignored. int.MaxValue skips the
	/// insert but still refreshes roofPos.
	/// </summary>
	public void InserFloor(Floor floor, int index)
	{
		if(index != int.MaxValue)
		{
			if(index > floors.Count)
				return;
			
			floors.Insert(index, floor);
			
			floor.transform.parent = this.transform;
			
			if(index > 0)
			{
				Floor f = floors[index - 1];
			
				f.ConnectTo(floor);
			}
			
			if(index < floors.Count - 1)
			{
				Floor f = floors[index + 1];
				
				floor.ConnectTo(f);
			}
		
			// Heights use the same offset rule as AddFloor. For example, with bases at 0, 3.6 and
			// 7.2 and all offsets defaulting, inserting at index 2 moves the former floor 2 to
			// 10.8.
			Floor previous = null;
			
			foreach(Floor f in floors)
			{
				if(previous == null)
				{
					previous = f;
					// The ground floor is pinned at the world origin, and every later floor is
					// placed relative to it.
					previous.transform.position = Vector3.zero;
				}
				else
				{
					Vector3 lastFloorPos = previous.transform.localPosition;
					if(f.offset == float.PositiveInfinity)
						lastFloorPos.y += FLOOR_OFFSET;
					else
						lastFloorPos.y += f.offset;
					f.transform.localPosition = lastFloorPos;
					previous = f;
				}
			}
			
			floor.ActivateAll();
		}
		
		roofPos = floors[floors.Count - 1].mytransform.position;
	}
	
	/// <summary>
	/// Event handler that runs only while the build panel is visible and the pointer is not marked
	/// shown. It places the pointer at the first floor whose base is at or above the player,
	/// creating the pointer on first use or otherwise moving and reactivating it.
	/// </summary>
	void ShowBuldFloorPointerEffect()
	{
		if(!buildFloorPointerShowed && InGameUI.manager.buildPanel.gameObject.activeSelf)
		{
			for(int i = 0; i <= floors.Count - 1; i++)
			{
				if(floors[i].mytransform.position.y >= Game.manager.thePlayer.mytransform.position.y)
				{
					if(buildFloorPointer == null)
					{// create a build floor pointer prefab instance and show it with some effect
						buildFloorPointer = Instantiate(buildFloorPointerPrefab, new Vector3(floors[i].mytransform.position.x, floors[i].mytransform.position.y, floors[i].mytransform.position.z), Quaternion.identity) as GameObject;
					}
					else
					{// reset the position and show it with some effect
						buildFloorPointer.transform.position = new Vector3(buildFloorPointer.transform.position.x, floors[i].mytransform.position.y, buildFloorPointer.transform.position.z);
						buildFloorPointer.gameObject.SetActive(true);
					}
					break;
				}
			}
			// The pointer is marked shown even when no floor was at or above the player.
			buildFloorPointerShowed = true;
		}
	}
	
	/// <summary>
	/// Moves an already shown pointer to the floor at heroFloorIndex, or hides it when that index
	/// is past the top floor. It does nothing before the pointer exists.
	/// </summary>
	void ChangePositionForBuldFloorPointer(int heroFloorIndex)
	{
		if(buildFloorPointer != null && heroFloorIndex <= floors.Count - 1 && buildFloorPointerShowed)
		{// change only the position but don't activate it
			buildFloorPointer.gameObject.SetActive(true);
			buildFloorPointer.transform.position = new Vector3(buildFloorPointer.transform.position.x, floors[heroFloorIndex].mytransform.position.y, buildFloorPointer.transform.position.z);
		}
		else if(buildFloorPointer != null && heroFloorIndex > floors.Count - 1)
		{// if there is buildPointer and higher floor is not availbale to build hide the pointer until the hero gets there
			buildFloorPointer.gameObject.SetActive(false);
		}
	}
	
	// This method is calld from the add and upgrade floor buttons feedback methods, we want to check that the gold amount is still not sufficient to let the
	// build floor pointer disapear
	public void CheckFloorButtonsToDisableBuildPointer()
	{
		// Looks for any price label under the three floor buttons whose integer value the current
		// ore covers. Labels that do not parse as integers are ignored.
		bool anyAffordable = false;
	
		UISprite[] arrayUSprite = InGameUI.manager.buildPanel.GetComponentsInChildren<UISprite>(true);
		foreach(UISprite uSprite in arrayUSprite)
		{
			if(uSprite.name == "Floor1Button" || uSprite.name == "Floor2Button" || uSprite.name == "Floor3Button")
			{
				UILabel[] arrayLabels = uSprite.GetComponentsInChildren<UILabel>();
				foreach(UILabel priceLabel in arrayLabels)
				{
					int currentPrice = 0;
					if(Int32.TryParse(priceLabel.text, out currentPrice) && currentPrice <= Game.manager.Ore)
					{
						anyAffordable = true;
						break;
					}
				}
				
				if(anyAffordable) break;
			}
		}
		
		// With nothing affordable, the pointer is hidden and the flag is reset, so the event can
		// show it again later.
		if(!anyAffordable && buildFloorPointer != null && buildFloorPointerShowed == true)
		{
			buildFloorPointerShowed = false;
			buildFloorPointer.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Inserts a new level-1 floor directly above the highest non-roof floor whose base is at or
	/// below the player. It then saves the change, tells characters about the shift, spawns the
	/// build effect and re-evaluates combos.
	/// </summary>
	public void AddFloorAtHero(Floor.Kind floorKind)
	{
		if(InGameUI.manager != null)
		{
			InGameUI.manager.buildPanel.isThereBuildableFloor = false;
		}
		
		int topFloor = -1;
		
		// The scan starts at Count - 2, so a new floor is never placed above the roof. For
		// example, with the ground at 0, floor A at 3.6, the roof at 7.2 and the player at y 5, i
		// = 1 matches and the new floor takes index 2, below the roof.
		for(int i = floors.Count - 2; i >= 0; i--)
		{
			if(floors[i].mytransform.position.y <= Game.manager.thePlayer.mytransform.position.y)
			{
				topFloor = i;
				
				Floor newFloor = CreateFloor(floorKind);
				if(newFloor != null)
				{
					InserFloor(newFloor, topFloor + 1);
					
					// Update the floor definition in the tower of the player state
					FloorDefinition floorDef = new FloorDefinition();
					floorDef.kind = newFloor.kind;
					HQ.center.currentIsland.myTower.floors.Add(floorDef);
					
					for(int j=0; j< HQ.center.currentIsland.myTower.floors.Count; j++)
					{
						HQ.center.currentIsland.myTower.floors[j].kind = floors[j + 1].kind;
						HQ.center.currentIsland.myTower.floors[j].level = floors[j + 1].level;
					}
					
					EventManager.manager.floorAdded(newFloor);
				}
				
				break;
			}
		}

		// The new floor's base height is passed with FLOOR_OFFSET so that each character's Receive
		// can react to the inserted height.
		float height = floors[topFloor+1].mytransform.position.y;
		
		foreach(Character enemy in Game.manager.enemies)
		{
			enemy.Receive(Message.OFFSET_HEIGHT, null, height, FLOOR_OFFSET);
		}
		
		foreach(Character player in Game.manager.playerAndAllies)
		{
			player.Receive(Message.OFFSET_HEIGHT, null, height, FLOOR_OFFSET);
		}
		
		GameObject buildEffect = UnityEngine.Object.Instantiate(buildEffectTemplate) as GameObject;
		Transform buildTransform = buildEffect.transform;
		
		buildTransform.position = floors[topFloor + 1].mytransform.position;
		
		UpdateFloorCombos();
		
		AudioController.Play("Build_floor");
	}
	
	/// <summary>
	/// Replaces the floor at heroFloor with the same kind one level higher, at the same position
	/// and with the same neighbour links, then retires the old floor. It needs a floor both below
	/// and above heroFloor, so it can't apply to the ground or the roof.
	/// </summary>
	public void UpgradeFloorAtHero()
	{
		Floor floor = floors[heroFloor];
		Floor newFloor = CreateFloor(floor.kind, floor.level + 1);
		
		Transform floorTransform = newFloor.transform;
		floorTransform.position = floor.gameObject.transform.position;
		floorTransform.parent = this.transform;
		
		floors[heroFloor-1].ConnectTo(newFloor);
		newFloor.ConnectTo(floors[heroFloor+1]);
		
		floors[heroFloor]= newFloor;
		
		// The old floor's active combos are removed here; UpdateFloorCombos at the end adds any
		// that match for the new floor.
		foreach(FloorComboDescription comboDescription in floor.comboDescriptions)
		{
			if(comboDescription.isActive)
			{
				Game.manager.RemoveFloorCombo(comboDescription);
			}
		}
		
		// The old floor is closed, announced together with the new one through floorUpgraded, and
		// only then destroyed.
		floor.Receive(Message.CLOSE);
		floor.WillBeDestroyed();
		EventManager.manager.floorUpgraded(newFloor, floor);
		UnityEngine.Object.Destroy(floor.gameObject);
		
		
		// The player is sent its own current position, while the other agents get SET_POSITION
		// without a position.
		Game.manager.thePlayer.Receive(Message.SET_POSITION, null, Game.manager.thePlayer.mytransform.position);
		
		foreach(Character enemy in Game.manager.enemies)
		{
			enemy.Receive(Message.SET_POSITION);
		}
		
		foreach(Character player in Game.manager.playerAndAllies)
		{
			player.Receive(Message.SET_POSITION);
		}
		
		foreach(Agent agent in Game.manager.otherAgents)
		{
			agent.Receive(Message.SET_POSITION, null);
		}
		
		ProjectileFactory.factory.ReevaluateProjectilePositions();
		
		newFloor.ActivateAll();
		
		// Update the floor definition in the tower of the player state
		for(int j=0; j< HQ.center.currentIsland.myTower.floors.Count; j++)
		{
			HQ.center.currentIsland.myTower.floors[j].kind = floors[j + 1].kind;
			HQ.center.currentIsland.myTower.floors[j].level = floors[j + 1].level;
		}
		
		GameObject upgradeEffect = UnityEngine.Object.Instantiate(upgradeEffectTemplate) as GameObject;
		Transform upgradeTransform = upgradeEffect.transform;
		
		// The effect is raised 0.8 above the new floor's base.
		upgradeTransform.position = new Vector3(newFloor.mytransform.position.x, newFloor.mytransform.position.y + 0.8f, newFloor.mytransform.position.z);
		
		UpdateFloorCombos();
		
		AudioController.Play("Upgrade_floor");
	}
	
	/// <summary>
	/// Maps int.MaxValue to Count - 1, which is just below the roof, and then requires the index to
	/// be within 0 to Count - 1.
	/// </summary>
	public void InsertFloor(Floor.Kind floorKind, int index)
	{
		if(index == int.MaxValue)
			index = floors.Count - 1;
		
		if(index < 0 || index >= floors.Count)
			return;
		
		Floor floor = CreateFloor(floorKind);
		if(floor != null)
		{
			InserFloor(floor, index);
		}
	}
	
	/// <summary>
	/// Draws template kinds at random until one is not ROOF. Each template is equally likely, so a
	/// kind cached at several levels is drawn more often.
	/// </summary>
	public Floor.Kind RandomFloorKind()
	{
		Floor.Kind floorKind = Floor.Kind.ROOF;
	
		while(floorKind == Floor.Kind.ROOF)
		{
			int floorIndex = UnityEngine.Random.Range(0, floorTemplates.Count);
			floorKind = floorTemplates[floorIndex].kind;
		}
		return floorKind;
	}
	
	/// <summary>
	/// A null floor means "start from the ground". Returns the floor after the given one, or null
	/// when it is last or not in the list.
	/// </summary>
	public Floor GetNextFloorFor(Floor floor)
	{
		if( floor == null )
			return groundFloor;
		
		bool shouldFloorBeNext = false;
		foreach(Floor f in floors)
		{
			if( shouldFloorBeNext )
				return f;
			
			if( f == floor )
				shouldFloorBeNext = true;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null for the ground floor or for null input, and returns the top floor when the
	/// given floor is not in the list.
	/// </summary>
	public Floor GetPrevFloorFor(Floor floor)
	{
		if( floor == null )
			return null;
		
		Floor prevFloor = null;
		foreach(Floor f in floors)
		{
			if( f == floor )
				break;
			
			prevFloor = f;
		}
		
		return prevFloor;
	}
	
	public Floor GetFloorAt(int index)
	{
		if( index >= floors.Count )
			return null;
		
		return floors[index];
	}
	
	/// <summary>
	/// Going down from the top, takes the first floor whose base is below the position, falling
	/// back to the ground, and returns its highest-indexed waypoint below the position. If that
	/// floor has none, the search moves to the next floor down. Returns null when nothing is found.
	/// </summary>
	public Waypoint GetClosestWaypointTo( Vector3 position )
	{
		for(int i=floors.Count - 1; i >= 0; i-- )
		{
			if(floors[i].mytransform.position.y < position.y || i == 0)
			{
				for(int j=floors[i].waypoints.Count - 1; j >= 0; j--)
				{
					if(floors[i].waypoints[j].transform.position.y < position.y)
					{
						return floors[i].waypoints[j];
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the highest floor whose base is strictly below height, or null when height is at or
	/// below the ground's base.
	/// </summary>
	public Floor GetFloorAtHeight(float height)
	{
		for(int i=floors.Count-1; i >= 0; i--)
		{
			if(floors[i].mytransform.position.y < height)
			{
				return floors[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Uses a non-strict comparison and falls back to 0, so positions below the ground map to the
	/// ground. For example, with bases at 0, 3.6 and 7.2, y 3.6 gives index 1.
	/// </summary>
	public int GetFloorIndexFromWorldPos(Vector3 pos)
	{
		int floorIndex = floors.Count - 1;
		while(floorIndex > 0 && floors[floorIndex].mytransform.position.y > pos.y)
			floorIndex--;
		return floorIndex;
	}
	
	public Floor GetFloorFromWorldPos(Vector3 pos)
	{
		int floorIndex = GetFloorIndexFromWorldPos(pos);
		return floors[floorIndex];
	}
	
	/// <summary>
	/// For each floor between the ground and the roof, a combo matches when its worksNear kind is
	/// directly above with a positive upperReach, or directly below with a positive lowerReach.
	/// Matches are added through Game.manager and non-matches are removed; the batch is then
	/// finished once.
	/// </summary>
	void UpdateFloorCombos()
	{
		for (int ii = 1; ii < floors.Count - 1; ii++)
		{
			Floor floor = floors[ii];
			Floor nextFloor = floors[ii+1];
			Floor prevFloor = floors[ii-1];
			foreach (FloorComboDescription comboDescription in floor.comboDescriptions)
			{
				bool matchesAbove = false;
				bool matchesBelow = false;
				
				if (comboDescription.combo.upperReach > 0 && comboDescription.combo.worksNear == nextFloor.kind)
				{
					matchesAbove = true;
				}
				
				if (comboDescription.combo.lowerReach > 0 && comboDescription.combo.worksNear == prevFloor.kind)
				{
					matchesBelow = true;
				}
				
				if (matchesAbove || matchesBelow)
				{
					// myFloor is refreshed on every match, including for combos that are already
					// active.
					comboDescription.myFloor = floor;
					if (!comboDescription.isActive)
					{
						Game.manager.AddFloorCombo(comboDescription);
					}

				}
				else if (!matchesAbove && !matchesBelow)
				{
					if (comboDescription.isActive)
					{
						// The flag is cleared here before removal; the adding branch does not set
						// it in this code.
						comboDescription.isActive = false;
						Game.manager.RemoveFloorCombo(comboDescription);
					}
				}
			}
		}
		
		Game.manager.FinishAddingRemovingFloorCombos();
	}
}

/// <summary>
/// Saved floor list that Init reads in order, as the floors above the ground.
/// </summary>
[Serializable]
public class TowerDefinition
{
	[LitJson.JsonIgnore]
	public const string TagName = "Tower";
	
	public string                    	name = string.Empty;

	public List<FloorDefinition> 		floors = new List<FloorDefinition>();
	
	public void Clear()
	{
		floors.Clear();
	}
	
	/// <summary>
	/// Deep copy: each FloorDefinition is cloned, so changes to the copy leave this list's entries
	/// alone.
	/// </summary>
	public TowerDefinition Clone()
	{
		TowerDefinition towerDef = new TowerDefinition();
		towerDef.name = name;
		
		foreach (FloorDefinition floorDef in floors)
		{
			towerDef.floors.Add (floorDef.Clone());
		}
		
		return towerDef;
	}
	
	public static TowerDefinition CreateFrom(XmlNode xml)
	{
		TowerDefinition towerDef = new TowerDefinition();
		towerDef.Load(xml);
		
		return towerDef;
	}
	
	/// <summary>
	/// Appends to any existing floors rather than replacing them, and a missing name attribute
	/// keeps the current name. Only child nodes named FloorDefinition are read.
	/// </summary>
	public void Load(XmlNode xml)
	{
		XmlAttribute att = null;
		att = xml.Attributes["name"];
		if(att != null)
		{
			name = att.Value;
		}

		
		foreach(XmlNode child in xml)
		{
			if(child.Name == "FloorDefinition")
				floors.Add(FloorDefinition.CreateFrom(child));
		}
	}
	
	/// <summary>
	/// Writes a Tower element with a name attribute, then each floor in list order through its own
	/// Save.
	/// </summary>
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
		writer.WriteAttributeString("name", name);
		
		foreach(FloorDefinition floor in floors)
		{
			floor.Save(writer);
		}
		
		writer.WriteEndElement();
	}

	/// <summary>
	/// Produces an object with a name property and a floors array, with each floor written by its
	/// own ToJson.
	/// </summary>
	public void ToJson(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
		
		writer.WritePropertyName("name");
		writer.Write( name );
		
		writer.WritePropertyName("floors");
		writer.WriteArrayStart();
		foreach( FloorDefinition floor in floors )
			floor.ToJson( writer );
		writer.WriteArrayEnd();
		
		writer.WriteObjectEnd();
	}
}
