/*
 * Drives the world map screen as a phase machine that Update steps once per frame. After an
 * outside caller sets mapInitialized, it restores store purchases once, picks the next island to
 * conquer, may open the item shop, and may lift cover clouds off a newly reached map segment. It
 * then flies the zeppelin to that island and fires the tutorial, rating and connect prompts.
 * phaseTimer supplies the fixed delays, while other phases poll the shop, a segment's
 * cloudsRemoved flag or the player's zeppelinIslandName. toggleMapSegments derives which scroll
 * segments and islands are visible from conquest state.
 */
using UnityEngine;
using System.Collections.Generic;



//Controls zeppelin and map banner related logic
public class Map : Atom
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened Map.
	/// </summary>
	public static Map manager = null;

	[HideInInspector]
	public bool mapInitialized = false;
	
	public bool clickingDisabled;

	private GameObject darkScreen;

	public Bounds initialScreenSize;

	/// <summary>
	/// Start appends each direct child that has a MapIsland to whatever the list already holds.
	/// </summary>
	public List<MapIsland> islands = new List<MapIsland>();
	/// <summary>
	/// Order matters: reachedRevealIsland and toggleMapSegments treat each entry as the segment
	/// that follows the previous one, and the first entry seeds the visible map bounds.
	/// </summary>
	public List<GameObject> scrollLimiters = new List<GameObject>();

	/// <summary>
	/// MapCloud reads these ranges; the "high" values apply to clouds whose z is below the map's z,
	/// the "low" ones to the rest.
	/// </summary>
	public float minParalaxLowClouds;
	public float maxParalaxLowClouds;
	public float maxParalaxHighClouds;
	public float minSpeedLowClouds;
	public float maxSpeedLowClouds;
	public float minSpeedHighClouds;
	public float maxSpeedHighClouds;

	/// <summary>
	/// MapCloud multiplies these by Screen.width and Screen.height to get the distance from centre
	/// at which a cloud wraps.
	/// </summary>
	public float cloudWrapXFactor;
	public float cloudWrapYFactor;

	public float creepScaleFactor;
	public float baronScaleFactor;
	public float bannerScaleFactor;

	public float bannerFudgeFactorX;
	public float bannerFudgeFactorY;

	public GameObject zeppelin;
	public GameObject bannerTemplate;
	public GameObject cameraTarget;
	public GameObject shopOpenTutorialArrow;
	public GameObject islandTapTutorialArrow;

	public MapTutorialPanel tutorialPanel;

	[HideInInspector]
	public Vector3 initialCameraTargetPosition;

	[HideInInspector]
	public UISprite bannerGlow;
	
	private Zeppelin zeppelinScript;

	private GameObject secondIsland;

	public UISprite staticCoverClouds;
	public UISprite movingCoverClouds;
	public UILabel moreKingdomsToComeLabel;

	[HideInInspector]
	public bool anyIslandTapped = false;

	[HideInInspector]
	public Location secondIslandLoc;

	public Location upgradeTutorialIslandLoc;
	public Location upgradeTutorialNextIslandLoc;
	public Location wizardUnlockTutorialIslandLoc;

	/// <summary>
	/// Phases run roughly in declaration order. WAIT_STORE_UNLOCK and WAIT_STORE_CLOSE are used
	/// only when the shop opens, and WAITING_CLOUD_REVEAL only when a segment is revealed.
	/// </summary>
	public enum MapSequencePhase
	{
		WAITING_MAP_INITIALIZATION = 0,
		WAIT_STORE_UNLOCK,
		WAIT_STORE_CLOSE,
		BEGIN_MAP_ENTER_SEQUENCE,

		WAITING_CLOUD_REVEAL,

		WAITING_NEXT_ISLAND_UNLOCK,
		/// <summary>
		/// Shares the value of WAITING_NEXT_ISLAND_UNLOCK, so either name selects the same Update
		/// case.
		/// </summary>
		VUE_CONFIRMED = WAITING_NEXT_ISLAND_UNLOCK,
		IGNITING_ZEPPELIN,
		TRAVELING_TO_NEXT_ISLAND,
		NEW_ISLAND_TRIGGERS,
		WAITING_TAP
	}

	[HideInInspector]
	public MapSequencePhase mapSequencePhase = MapSequencePhase.WAITING_MAP_INITIALIZATION;

	[HideInInspector]
	public Location nextIslandLoc = null;

	[HideInInspector]
	public MapIsland nextIsland;
	
	
	/// <summary>
	/// Set by checkNextSegmentReveal in the first phase; when true, BEGIN_MAP_ENTER_SEQUENCE pulls
	/// up clouds before the zeppelin leaves.
	/// </summary>
	private bool revealingNextSegment = false;



	/// <summary>
	/// Times the waits of WAIT_STORE_UNLOCK, WAITING_NEXT_ISLAND_UNLOCK and IGNITING_ZEPPELIN.
	/// </summary>
	private Timer phaseTimer = new Timer();

	/// <summary>
	/// Seconds from starting the unlock wait to ignition, then from ignition to takeoff.
	/// </summary>
	private float islandUnlockTime = 0.5f;
	private float zeppelinIgnitionTime = 0.1f;

	private MapScrollLimiter lastMapSegmentReached = null;

	/// <summary>
	/// Filled as out parameters by reachedRevealIsland each time checkNextSegmentReveal runs, so
	/// every call overwrites them.
	/// </summary>
	private MapScrollLimiter segmentToLeaveAfterReveal = null;
	private MapScrollLimiter segmentToReveal = null;

	/// <summary>
	/// Set once the first phase finds a pending move; nothing in this class sets it back to false.
	/// </summary>
	private bool shouldMoveToNextIsland = false;
	
	/// <summary>
	/// Set only through closeShopOnCloseButton; WAIT_STORE_CLOSE needs it as well as a closed shop.
	/// </summary>
	private bool shopClosedOnCloseButton = false;
	
	/// <summary>
	/// Limits the purchase restore in the first phase to one call per Map instance.
	/// </summary>
	private bool rmStoreRestored = false;
	
	//Custom find for islands. this is kind of a bootstrap method
	public MapIsland findIsland(string islandName)
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			MapIsland t = transform.GetChild(i).GetComponent<MapIsland>();
			if(t != null && islandName == t.name)
			{
				return t;
			}
		}
		return null;
	}
	
	void Awake()
	{
		manager = this;
	}

	void Start()
	{
		// Filled first because enableClicking, disableClicking and TRAVELING_TO_NEXT_ISLAND
		// refresh islands through this list.
		for(int i = 0; i < transform.childCount; i++)
		{
			GameObject t = transform.GetChild(i).gameObject;
			MapIsland m = t.GetComponent<MapIsland>();
			if(m != null)
			{
				islands.Add(m);
			}
		}

		// The dark screen is found under the parent by the name "DarkScreen"; it starts hidden and
		// is toggled by disableClicking and enableClicking.
		darkScreen = transform.parent.FindChild("DarkScreen").gameObject;
		darkScreen.SetActive(false);

		

		UIScrollView mapScroll = HQ.center.uiManager.mapScrollPanel.GetComponent<UIScrollView>();
		initialScreenSize = NGUIMath.CalculateRelativeWidgetBounds(HQ.center.uiManager.uiCamera.transform, mapScroll.transform);

		initialCameraTargetPosition = cameraTarget.transform.position;

		//First island should always be player base, don't check for that
		Location playerBase = HQ.strategy.namedLocations["playerBase"];
		HQ.strategy.worldState.markIslandInhabitableByBaronArmies(playerBase);

		bannerGlow = transform.FindChild("IslandNumbers/BannerGlow").GetComponent<UISprite>();

		// These locations must be set before checkTutorialTriggers and checkTutorialUpdates below,
		// which compare against them.
		secondIslandLoc = HQ.strategy.namedLocations["Island_2"];
		secondIsland = findIsland("Island_2").gameObject;
		
		upgradeTutorialIslandLoc = HQ.strategy.namedLocations["Island_4"];
		upgradeTutorialNextIslandLoc = HQ.strategy.namedLocations["Island_6"];
		
		wizardUnlockTutorialIslandLoc = HQ.strategy.namedLocations["Island_18"];

		moreKingdomsToComeLabel.gameObject.SetActive(false);
		
		// A countdown that keeps its finished state after expiry, so phases can poll finished
		// until SetTime rearms it.
		phaseTimer.name = "mapEntrancePhaseTimer";
		phaseTimer.countDown = true;
		phaseTimer.forgetAfterFinish = false;
		phaseTimer.autoUpdate = true;


		zeppelinScript = zeppelin.GetComponent<Zeppelin>();
		
		checkTutorialTriggers();
		checkTutorialUpdates();

		staticCoverClouds.transform.FindChild("StaticCoverBlank").gameObject.SetActive(true);
		
		AudioController.PlayMusic("Map_music");
	}

	/// <summary>
	/// Picks the target in priority order: the second island if never conquered, else the island
	/// the zeppelin stands on if never conquered, else the first never-conquered entry of
	/// playerStrategist.accessible. If none qualifies, nextIslandLoc ends null and nextIsland keeps
	/// its previous value.
	/// </summary>
	private void initializeNextIsland()
	{	
		nextIslandLoc = null;

		if (HQ.strategy.worldState.neverConqueredByPlayer(secondIslandLoc))
		{
			nextIslandLoc = secondIslandLoc;
			nextIsland = secondIsland.GetComponent<MapIsland>();

			return;
		}

		Location coliseumIslandLoc = HQ.strategy.namedLocations[HQ.center.playerState.zeppelinIslandName];

		if (HQ.strategy.worldState.neverConqueredByPlayer(coliseumIslandLoc))
		{
			nextIslandLoc = coliseumIslandLoc;
			nextIsland = coliseumIslandLoc.mapIsland.GetComponent<MapIsland>();
		
			return;
		}

		foreach (Location loc in HQ.strategy.playerStrategist.accessible)
		{
			if (HQ.strategy.worldState.neverConqueredByPlayer(loc))
			{
				nextIslandLoc = loc;
				break;
			}
		}

		if (nextIslandLoc != null)
		{
			nextIsland = findIsland(nextIslandLoc.name);
			nextIsland.RefreshVisuals();
		}
		else
		{
			nextIslandLoc = null;
		}
	}

	/// <summary>
	/// Arms the 0.5 s unlock delay; Update then moves on to ignition and travel.
	/// </summary>
	public void startNextIslandSequence()
	{
		mapSequencePhase = MapSequencePhase.WAITING_NEXT_ISLAND_UNLOCK;
		phaseTimer.SetTime(islandUnlockTime);
	}

	//For Effect. AND to check if the user has beaten an island so that our
	//next island or whatever can open
	void Update()
	{
		// At most one phase runs per frame, so each transition takes effect on the next frame.
		switch(mapSequencePhase)
		{
		case MapSequencePhase.WAITING_MAP_INITIALIZATION:

			if(mapInitialized == false) return;

			if (rmStoreRestored == false)
			{
				// The restore flag is raised before RestorePurchases is called.
				RealMoneyShop.restoreItem = true;

				TabTale.GameApplication.Instance.BillingService.RestorePurchases();
				rmStoreRestored = true;
			}


			// The target is chosen only while nextIsland is unset. When no island remains, the
			// more-kingdoms label is shown instead.
			if(nextIsland == null)
			{
				initializeNextIsland();
				
				if (nextIslandLoc != null)
				{
					findIsland(nextIslandLoc.name).RefreshVisuals();
				}
				else
				{
					moreKingdomsToComeLabel.gameObject.SetActive(true);
				}
			}

			// A move is pending when the zeppelin is not already on the target. Example: after
			// conquering Island_2 with Island_3 chosen as next, the names differ and the move
			// starts.
			if(nextIslandLoc != null && HQ.center.playerState.zeppelinIslandName != nextIslandLoc.name)
			{
				shouldMoveToNextIsland = true;

				// Also stores the segment whose clouds will be pulled and the segment to reveal,
				// used later by BEGIN_MAP_ENTER_SEQUENCE and toggleMapSegments.
				revealingNextSegment = checkNextSegmentReveal();

				if (revealingNextSegment)
				{
					movingCoverClouds.gameObject.SetActive(true);
					staticCoverClouds.gameObject.SetActive(false);
					HQ.center.uiManager.uiScrollViewMap.enabled = false; // so that player doesn't see the next island click triggers before map reset
				}

			}

			if(shouldMoveToNextIsland)
			{
				// if zeppelin is going to move to next location, then either:
				// 1. begin map entrance, if there is no special store unlock happening in current 
				// 2. wait to go to shop, then go to map entrance after shop is closed, if store unlock happens in current location

				bool isStoreUnlocking = justConqueredShopUnlockingIsland();
				if(isStoreUnlocking)
				{
					HQ.center.turnOffAlertsRaisedBeforeOpeningOfTheShop();
				}
				
				if (shouldAutomaticallyOpenShopOnMap())
				{
					if(isStoreUnlocking)
					{
						// On the shop-unlocking island the shop opens after a 1.3 s wait.
						// Otherwise it opens at once and the phase skips straight to waiting for
						// it to close.
						phaseTimer.SetTime (1.3f);
						mapSequencePhase = MapSequencePhase.WAIT_STORE_UNLOCK;
					}
					else
					{
						HQ.center.uiManager.itemShopGUI.openShopAutomaticallyOnLevelEntrance (false);
						checkStoreTutorials();
						mapSequencePhase = MapSequencePhase.WAIT_STORE_CLOSE;
					}
				}
				else
				{
					mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
				}
			}
			else
			{
				// With no move pending, BEGIN_MAP_ENTER_SEQUENCE sends the state to
				// NEW_ISLAND_TRIGGERS on the next frame.
				mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
			}
		
			break;
			
			
		case MapSequencePhase.WAIT_STORE_UNLOCK:
			
			if (phaseTimer.finished)
			{
				HQ.center.uiManager.itemShopGUI.openShopAutomaticallyOnLevelEntrance (true);
				checkStoreTutorials();
				
				mapSequencePhase = MapSequencePhase.WAIT_STORE_CLOSE;
			}
			
			break;
			
			
		case MapSequencePhase.WAIT_STORE_CLOSE:
			// Both the close-button flag and a closed shop are required, so closing the shop any
			// other way keeps the map waiting.
			if (shopClosedOnCloseButton && HQ.center.uiManager.itemShopGUI.isClosed())
			{
				mapSequencePhase = MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE;
			}
			
			break;
		
		
		case MapSequencePhase.BEGIN_MAP_ENTER_SEQUENCE:
			
			if (shouldMoveToNextIsland)
			{
				if (revealingNextSegment)
				{
					// Clouds are pulled from the segment before the one being revealed, and
					// WAITING_CLOUD_REVEAL waits for it to report cloudsRemoved.
					segmentToLeaveAfterReveal.PullUpClouds();
					mapSequencePhase = MapSequencePhase.WAITING_CLOUD_REVEAL;
				}
				else
				{
					startNextIslandSequence();
				}
			}
			else
			{
				mapSequencePhase = MapSequencePhase.NEW_ISLAND_TRIGGERS;
				
				if (nextIslandLoc != null)
				{
					findIsland(nextIslandLoc.name).RefreshVisuals();
				}
			}

			break;
			
		case MapSequencePhase.WAITING_CLOUD_REVEAL:

			if (segmentToLeaveAfterReveal.cloudsRemoved)
			{
				startNextIslandSequence();
			}
			break;	
			
		case MapSequencePhase.WAITING_NEXT_ISLAND_UNLOCK:
			if(phaseTimer.finished)
			{
				phaseTimer.SetTime(zeppelinIgnitionTime);
				mapSequencePhase = MapSequencePhase.IGNITING_ZEPPELIN;

				findIsland(nextIslandLoc.name).RefreshVisuals();
			}
			break;
			
		case MapSequencePhase.IGNITING_ZEPPELIN:

			if(phaseTimer.finished)
			{
				AudioController.Play("Zeppelin_fly");

				// travelTo only starts the flight; the next phase polls zeppelinIslandName, which
				// must change to the target's name before the sequence continues.
				zeppelinScript.travelTo(nextIsland.gameObject);
				
				mapSequencePhase = MapSequencePhase.TRAVELING_TO_NEXT_ISLAND;
			}
			break;
			
		case MapSequencePhase.TRAVELING_TO_NEXT_ISLAND:
			
			if (HQ.center.playerState.zeppelinIslandName == nextIslandLoc.name)
			{
				// Scrolling, disabled when a reveal began, returns on arrival; then visible
				// segments, cover clouds and every island are recomputed.
				HQ.center.uiManager.uiScrollViewMap.enabled = true;

				toggleMapSegments();
				staticCoverClouds.gameObject.SetActive(true);


				foreach (MapIsland island in islands)
				{

					island.RefreshVisuals();
				}
				
				mapSequencePhase = MapSequencePhase.NEW_ISLAND_TRIGGERS;
				
				if (nextIslandLoc.name == secondIslandLoc.name)
				{
					islandTapTutorialArrow.SetActive(true);
				}
			}
			break;
			
		case MapSequencePhase.NEW_ISLAND_TRIGGERS:
			
			// Runs once per pass before the map idles in WAITING_TAP, and the rating and connect
			// prompts are requested on each pass.
			checkTutorialTriggers();
			mapSequencePhase = MapSequencePhase.WAITING_TAP;
			
			RateUsGUI.OpenRateUs ();
			ConnectToFBGUI.OpenConnectToFB ();
			
			break;
		
		case MapSequencePhase.WAITING_TAP:
			
			checkTutorialUpdates();
			break;
		}
	}
	
	
	/// <summary>
	/// Starts the wizard unlock shop tutorial only when justConqueredWizardUnlockIsland holds;
	/// since that requires it unstarted, this fires once.
	/// </summary>
	private void checkStoreTutorials()
	{	
		if (justConqueredWizardUnlockIsland())
		{
			HQ.center.tutorialState.mageUnlockOpenShopStarted = true;	
		}
	}
	
	/// <summary>
	/// True only while that tutorial has not started, the zeppelin is on the Island_18 location and
	/// the player has conquered it.
	/// </summary>
	public bool justConqueredWizardUnlockIsland()
	{
		if (HQ.center.tutorialState.mageUnlockOpenShopStarted == false
		    && HQ.center.playerState.zeppelinIslandName == wizardUnlockTutorialIslandLoc.name
		    && HQ.strategy.worldState.conqueredByPlayer(wizardUnlockTutorialIslandLoc))
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Starts the shop-open tutorial when the upgrade tutorial is unfinished and the zeppelin is on
	/// the conquered Island_4 location or on Island_6, with Island_6 never conquered. shopUnlocked
	/// limits this to once per Map instance.
	/// </summary>
	private void checkTutorialTriggers()
	{
		if (HQ.center.tutorialState.shopUpgradeTutorialDone == false)
		{
			if(	(
				HQ.center.playerState.zeppelinIslandName == upgradeTutorialIslandLoc.name
			    && HQ.strategy.worldState.conqueredByPlayer(upgradeTutorialIslandLoc)
				) || (
				HQ.center.playerState.zeppelinIslandName == upgradeTutorialNextIslandLoc.name
			    && HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialNextIslandLoc)
				))
			{
				if (HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialNextIslandLoc)
				    && !shopUnlocked)
				{		
					shopUnlocked = true;
					HQ.center.tutorialState.shopOpenTutorialStarted = true;
				}
			}
		}
	}
	
	/// <summary>
	/// True when the zeppelin stands on the conquered Island_4 location while Island_6 is still
	/// never conquered.
	/// </summary>
	public bool justConqueredShopUnlockingIsland()
	{	
		return 
		(HQ.center.playerState.zeppelinIslandName == upgradeTutorialIslandLoc.name
		 && HQ.strategy.worldState.conqueredByPlayer(upgradeTutorialIslandLoc)
		 && HQ.strategy.worldState.neverConqueredByPlayer(upgradeTutorialNextIslandLoc));
	}

	public bool betweenFirstAndSecondIsland()
	{
		return HQ.strategy.worldState.neverConqueredByPlayer(secondIslandLoc);
	}

	private void restoreRMStoreIfNeeded()
	{

	}
	
	/// <summary>
	/// Latches mapTutorialFinished once the second island is conquered. Until then the arrow shows
	/// only while the zeppelin is on "Island_2"; afterwards it stays hidden.
	/// </summary>
	private void checkTutorialUpdates()
	{
		bool show = true;
		if (HQ.center.mapTutorialFinished)
		{
			show = false;
		}
		else
		{
			HQ.center.mapTutorialFinished = !HQ.strategy.worldState.neverConqueredByPlayer(secondIslandLoc);
			if (HQ.center.mapTutorialFinished == false && HQ.center.playerState.zeppelinIslandName == "Island_2")
			{
				show = true;
			}
			else 
			{
				show = false;
			}
		}
		islandTapTutorialArrow.SetActive(show);
	}
	
	private bool shopUnlocked = false;   
	/// <summary>
	/// False whenever the UI manager or the shop GUI is missing, or the shop is not accessible;
	/// otherwise follows isShopUnlocked.
	/// </summary>
	private bool shouldAutomaticallyOpenShopOnMap()
	{
		if (HQ.center.uiManager == null
		    || HQ.center.uiManager.itemShopGUI == null
		    || !HQ.center.uiManager.shopAccesible)
		{
			return false;
		}
		
		if (HQ.center.uiManager.itemShopGUI.isShopUnlocked())
		{
			return true;
		}
		
		return false;
	}
	
	public void closeShopOnCloseButton()
	{
		shopClosedOnCloseButton = true;
	}
	
	/// <summary>
	/// Raises the flag before refreshing the islands, then shows the dark screen; enableClicking
	/// reverses both.
	/// </summary>
	public void disableClicking()
	{
		clickingDisabled = true;

		foreach (MapIsland island in islands)
		{
			if (island.gameObject != null)
			{
				island.RefreshVisuals();
			}
		}

		darkScreen.SetActive(true);
	}

	public void enableClicking()
	{
		clickingDisabled = false;
	
		foreach (MapIsland island in islands)
		{
			island.RefreshVisuals();
		}

		darkScreen.SetActive(false);
	}

	/// <summary>
	/// True only when the zeppelin is on a conquered island that some segment unlocks after, that
	/// segment has a predecessor, and the predecessor's clouds are still in place. Each call also
	/// rewrites both segment fields and some cloudsRemoved flags.
	/// </summary>
	public bool checkNextSegmentReveal()
	{
		return (reachedRevealIsland(out segmentToLeaveAfterReveal, out segmentToReveal)
		&& segmentToLeaveAfterReveal != null
		   && !segmentToLeaveAfterReveal.cloudsRemoved);
	}

	[HideInInspector]
	public UIWidget lastReachedSegmentWidget;

	/// <summary>
	/// Walks scrollLimiters keeping the previous segment, and stops at the first whose
	/// unlocksAfterIsland is the zeppelin's conquered island. Example with A, B, C matching at C: A
	/// is marked cleared, B is marked not cleared, and the outs are B leaving and C revealing. With
	/// no match both outs are null.
	/// </summary>
	private bool reachedRevealIsland(out MapScrollLimiter leavingSegment, out MapScrollLimiter revealingSegment)
	{
		MapScrollLimiter segmentToLeave = null;
		
		foreach (GameObject mapScroll in scrollLimiters)
		{
			MapScrollLimiter mapScrollScript = mapScroll.GetComponent<MapScrollLimiter>();

			MapIsland island = mapScrollScript.unlocksAfterIsland.GetComponent<MapIsland>();

			Location islandLoc = HQ.strategy.namedLocations[island.name];
			
			if (HQ.center.playerState.zeppelinIslandName == island.name
			    && HQ.strategy.worldState.conqueredByPlayer(islandLoc))
			{
				revealingSegment = mapScrollScript;
				leavingSegment = segmentToLeave;

				if (segmentToLeave != null)
				{
					segmentToLeave.cloudsRemoved = false;
				}

				return true;
			}
			else
			{
				if (segmentToLeave != null)
				{
					segmentToLeave.cloudsRemoved = true;
				}

				segmentToLeave = mapScrollScript;
			}
		}
		
		revealingSegment = null;
		leavingSegment = null;

		return false;
	}

	/// <summary>
	/// A segment is active when its island is playerBase, or is conquered and is not the one
	/// awaiting reveal. Active segments merge into one bounding box; islands whose sprite misses it
	/// are hidden with their banners, and the static clouds follow the last active segment.
	/// </summary>
	public void toggleMapSegments()
	{	
		MapScrollLimiter mapSegmentToLeave = null;

		MapScrollLimiter startingSegment = null;

		lastMapSegmentReached = null;

		Bounds mapScrollBounds = new Bounds();




				
		foreach (GameObject mapScroll in scrollLimiters)
		{
	
			MapScrollLimiter mapScrollScript = mapScroll.GetComponent<MapScrollLimiter>();
	
			MapIsland island = mapScrollScript.unlocksAfterIsland.GetComponent<MapIsland>();
			Location islandLoc = HQ.strategy.namedLocations[island.name];

			if (startingSegment == null)
			{
				startingSegment = mapScrollScript;
				// The first segment seeds the bounds whether or not it ends up active, so its area
				// always stays inside.
				mapScrollBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, mapScrollScript.transform);
			}

	    	// checkNextSegmentReveal runs again for each conquered segment, and each run rewrites
	    	// the segment fields and cloudsRemoved flags.
	    	if (islandLoc.name == "playerBase"
			    || (HQ.strategy.worldState.conqueredByPlayer(islandLoc)
			    && (checkNextSegmentReveal() == false // no reveal pending means all conquered are to be revealed
			    || segmentToReveal != mapScrollScript))) // segment to be revealed should be revealed, well, at the end of timer

			{

				mapScroll.SetActive(true);
				mapScroll.GetComponent<BoxCollider>().enabled = true;

				lastMapSegmentReached = mapScrollScript;
				lastReachedSegmentWidget = mapScrollScript.GetComponent<UIWidget>();
				Bounds scrollBounds = lastReachedSegmentWidget.CalculateBounds(transform);

				// z is fixed to -1000..1000 so only x and y limit visibility. Example: x -500..500
				// merged with a segment at 300..900 gives -500..900.
				Vector3 min = new Vector3(Mathf.Min(scrollBounds.min.x, mapScrollBounds.min.x), Mathf.Min(scrollBounds.min.y, mapScrollBounds.min.y), -1000);
				Vector3 max = new Vector3(Mathf.Max(scrollBounds.max.x, mapScrollBounds.max.x), Mathf.Max(scrollBounds.max.y, mapScrollBounds.max.y), 1000);

				mapScrollBounds.SetMinMax(min, max);

				if (mapSegmentToLeave != null)
				{
					// Once a later segment is active, the previously active one is marked cleared.
					mapSegmentToLeave.cloudsRemoved = true;
				}
			}
			else
			{
				mapScroll.SetActive(false);
				// Inactive segments are hidden and marked as still covered.
				mapScrollScript.cloudsRemoved = false;
			}
			mapSegmentToLeave = lastMapSegmentReached;
		}


		foreach (MapIsland island in islands)
		{
			Bounds iSpriteBounds = island.GetComponent<UISprite>().CalculateBounds(transform);

			if (mapScrollBounds.Intersects(iSpriteBounds) == false)
			{
				island.banner.SetActive(false);
				island.gameObject.SetActive(false);
			}
			else
			{
				island.gameObject.SetActive(true);
				island.banner.SetActive(true);
				island.RefreshVisuals();
			}
		}
		
		setStaticCoverClouds(lastMapSegmentReached);
	}
	
	/// <summary>
	/// Uses only the segment's local y; x is set to 0 and the clouds keep their own z. mapSegment
	/// must not be null.
	/// </summary>
	private void setStaticCoverClouds(MapScrollLimiter mapSegment)
	{
		Vector3 position = new Vector3(0.0f, mapSegment.transform.localPosition.y, staticCoverClouds.transform.localPosition.z);
		staticCoverClouds.GetComponent<CoverClouds>().newLocalPosition = position;
	}
}
