/*
 * Runs one island on the strategy map. Awake binds the island to its named game-state entry and to
 * its Location. Start finds the child sprites (tower, structure, mine, collect marker, dragon and
 * trees) and clones the tower sprite twice to show opponents. RefreshVisuals reads the shared
 * world state through HQ.strategy to choose the tower, banner, opponent and structure sprites, set
 * draw depths, and tint everything by whether the player can reach the island. Update bobs the
 * island, detects presses and adds supply time, and FixedUpdate steps the tower build animation
 * before opening the pre-battle popup, which Tap may also open directly.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects on its own GameObject a UISprite, a UIButton and a collider, plus a child named "built".
/// It also expects a parent carrying a Map and a grandparent carrying a UIScrollView; Start and
/// Awake fail without them.
/// </summary>
public class MapIsland : Atom {

    /// <summary>
    /// Key for both HQ.center.mapState.GetState and HQ.strategy.namedLocations, so it must match a
    /// named location or the dictionary lookup in Awake and RefreshVisuals throws.
    /// </summary>
    public string name = string.Empty;  // unity weirdness - sets this name to be the name in the inspector panel, which is what we actually want to use
    /// <summary>
    /// Optional. Only islands with a banner parse a bannerNumber, and every later banner step is
    /// guarded on it or on bannerSprite.
    /// </summary>
    public GameObject banner;

    [HideInInspector]
    public UISprite islandSprite;
    [HideInInspector]
    public UISprite bannerSprite;
    [HideInInspector]
    public UILabel bannerNumberLabel;
    [HideInInspector]
    public UISprite towerSprite;
    [HideInInspector]
    public UISprite structureSprite;
    [HideInInspector]
    public UISprite opponent1Sprite;
    [HideInInspector]
    public UISprite opponent2Sprite;
    [HideInInspector]
    public UILabel opponent1Label;
    [HideInInspector]
    public UILabel opponent2Label;

    [HideInInspector]
    public UISprite collectSprite;

    [HideInInspector]
    public UISprite mineSprite;
    [HideInInspector]
    public UISprite dragonSprite;

    /// <summary>
    /// The "built" child; its transform is the anchor and scale source for both opponent clones and
    /// for the build-animation sprite.
    /// </summary>
    private GameObject tower;
    private GameObject mine;
    private GameObject collect;
    private GameObject opponent1;
    private GameObject opponent2;
    private GameObject dragon;

    private GameObject structure;

    public List<GameObject> neighbors = new List<GameObject>();

    /// <summary>
    /// Extra fixed steps each animation frame is held. With 1, FixedUpdate counts 1 to 0 on one
    /// step and advances the frame on the next, so each frame shows for two steps.
    /// </summary>
    static int towerAnimationFrameDuration = 1;
    /// <summary>
    /// Fixed steps to wait after a finished build before the popup opens. Counting 10 down to -1 in
    /// FixedUpdate takes 11 steps.
    /// </summary>
    static int towerAnimationPause = 10;
    private int towerAnimationFrameDurationCount = towerAnimationFrameDuration;
    /// <summary>
    /// -1 means no popup is pending; any value of 0 or more is counted down once per FixedUpdate,
    /// and the popup opens when it reaches -1.
    /// </summary>
    private int towerAnimationCount = -1;

    private UIButton islandButton;
    /// <summary>
    /// Copied onto islandButton in Start, together with the press color and the fade duration.
    /// </summary>
    private Color hoverColor = Color.cyan;
    private Color pressedColor = Color.blue;
    private float hoverDuration = 0.05f;

    static Dictionary<string, int> amw;

    /// <summary>
    /// Press tracking for OnPress and Update. pressTime is taken from Time.realtimeSinceStartup, so
    /// holdThreshold is half a second of real time, unaffected by time scale.
    /// </summary>
    bool holding = false;
    float pressTime = 0;
    float holdingTime = 0;
    float holdThreshold = 0.5f;

    /// <summary>
    /// Local position of the scroll surface at press time; scrolledMeanwhile compares against it to
    /// tell a tap from a drag.
    /// </summary>
    Vector3 pressPosition;

    GameObject mapScrollingSurface;
    float bannerFudgeFactorX;
    float bannerFudgeFactorY;


    Map map;

    public enum IslandType { GRASS, SAND, SNOW, SCORCHED, NONE };

    Transform mytransform;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    /// <summary>
    /// Length of one half of the bob cycle, in seconds. Update flips direction each time
    /// elapsedTime reaches it.
    /// </summary>
    float time = 0;      // the time animation should take
    float elapsedTime = 0;   // timer to keep track of how far along we are

    int direction = 1;  // flips with the animation
    float yOffset = 0;  // the range of vertical movement
    /// <summary>
    /// Grey tint for islands the player cannot reach; Color's alpha defaults to 1.
    /// </summary>
    Color disabledColor = new Color(0.4f, 0.4f, 0.4f);

    [HideInInspector]
    public IslandState myState;         // the game state of the player's last visit to this island
    /// <summary>
    /// Set by RefreshVisuals and then read by Tap and colorTheSprites, so it is stale until
    /// RefreshVisuals has run at least once.
    /// </summary>
    bool accessible;
    Zeppelin zeppelin;

    [HideInInspector]
    public List<Pebble> pebbles = new List<Pebble>();
    List<UISprite> trees = new List<UISprite>();

    [HideInInspector]
    public int bannerNumber = -1;

    bool towerAnimating = false;
    bool towerAnimationFinished = false;
    /// <summary>
    /// Current frame of the build animation, from 0 to 15. Stepping past either end, to 16 or -1,
    /// ends the animation in FixedUpdate.
    /// </summary>
    int towerAnimationFrameIndex = 0;
    int towerAnimationDirection = 1;
    GameObject unfinishedTower;
    UISprite unfinishedTowerSprite;
    [HideInInspector]
    public float towerHeight;
    [HideInInspector]
    public StructureDef structureDef;

    /// <summary>
    /// Runs before Start. It needs HQ.center and HQ.strategy ready, and it links this GameObject
    /// into the Location so that world-state code can reach the island.
    /// </summary>
    void Awake() {
        mytransform = transform;
        HQ.center.SayHi();
        myState = HQ.center.mapState.GetState(name);
        Location location = HQ.strategy.namedLocations[name];
        location.mapIsland = gameObject;
        myState.location = location;
        // Bob amplitude and speed are both random per island. For example, yOffset 9 and speed 3
        // give time = 9 / 3 * 2 = 6 seconds per half cycle; since speed lies between 2 and
        // yOffset, time always falls between 2 and yOffset.
        yOffset = UnityEngine.Random.Range(6f, 12f); // vertical bob animation
        float speed = UnityEngine.Random.Range(2, yOffset);
        time = yOffset / speed;
        time = time * 2;
        elapsedTime = 0;
        direction = 1;

        // Lets drags that start on the island scroll the map; the grandparent must carry the
        // UIScrollView.
        UIDragScrollView sv = gameObject.AddComponent<UIDragScrollView>();
        sv.scrollView = transform.parent.parent.GetComponent<UIScrollView>();

    }



    // Use this for initialization
    void Start() {        

        // Refreshes myState from the world state before anything below reads its owner, definition
        // or location.
        myState.copyFromWorldState();

        mapScrollingSurface = transform.parent.parent.gameObject;

        if (myState != null) {
            // Adds HQ.center.suppliesTimeWhileDefending to this island's supply timer once at
            // start-up; Update adds per-frame time afterwards.
            myState.AddTime(HQ.center.suppliesTimeWhileDefending);
        }

        islandSprite = GetComponent<UISprite>();

        // The dragon child is optional; dragon and dragonSprite stay null when it is absent, and
        // later steps check dragonSprite for null.
        Transform dragonTransform = transform.FindChild("dragon");
        if (dragonTransform != null) {
            dragon = dragonTransform.gameObject;
            dragonSprite = dragonTransform.GetComponent<UISprite>();
        }
        animationCurve = new AnimationCurve();

        islandButton = GetComponent<UIButton>();
        // Applies the hover and press colors to the NGUI button; colorTheSprites later drives its
        // enabled state and default color.
        islandButton.isEnabled = true;
        islandButton.duration = hoverDuration;
        islandButton.hover = hoverColor;
        islandButton.pressed = pressedColor;

        // The "built" child is required; without it, the .gameObject access throws.
        tower = transform.FindChild("built").gameObject;
        towerSprite = tower.GetComponent<UISprite>();
        Bounds towerBounds = towerSprite.CalculateBounds(HQ.center.uiManager.uiCamera.transform);
        towerHeight = towerBounds.extents.y;

        map = transform.parent.GetComponent<Map>();

        bannerSprite = null;
        // The banner number comes from the label text, not from the island name.
        if (banner != null) {   // this island is Level X
            bannerSprite = banner.GetComponent<UISprite>();
            banner.SetActive(true);
            bannerNumberLabel = banner.transform.FindChild("IslandNumberLabel").GetComponent<UILabel>();
            bannerNumberLabel.gameObject.SetActive(true);
            int.TryParse(bannerNumberLabel.text, out bannerNumber);
        }

        Transform structureTransform = transform.FindChild("structure");
        structure = null;
        if (structureTransform != null) {
            structure = structureTransform.gameObject;
            structureSprite = structure.GetComponent<UISprite>();
            // Matches the structure child to a StructureDef by sprite name and records it on the
            // Location. The loop doesn't break, so when several defs share a sprite name, the last
            // one enumerated wins.
            foreach (KeyValuePair<string, StructureDef> kvp in Sheets.mapSheet.structureDefs) {
                StructureDef def = kvp.Value;
                if (def != null && def.spriteName == structureSprite.spriteName) {
                    structureDef = def;
                    myState.location.structure = structureDef;
                }
            }
        }

        Transform mineTransform = transform.FindChild("supply");
        if (mineTransform != null) {
            mine = mineTransform.gameObject;
            mineSprite = mine.GetComponent<UISprite>();

            // The collect marker is looked up only when a "supply" child exists. The branches
            // below expect it to be present in that case.
            Transform collectTransform = transform.FindChild("collect");
            if (collectTransform != null) {
                collect = collectTransform.gameObject;
                collectSprite = collectTransform.GetComponent<UISprite>();
            }

            // Gold and gem islands show their mine and load the matching collect icon but keep it
            // hidden until Update finds supplies ready; any other supply kind hides both.
            if (myState.myDefinition.supplyKind == IslandDefinition.SupplyKind.GOLD) {
                mineSprite.spriteName = "mine_gold";
                mineSprite.gameObject.SetActive(true);
                collectSprite.spriteName = "coin_tower";
                collectSprite.gameObject.SetActive(false);
            } else if (myState.myDefinition.supplyKind == IslandDefinition.SupplyKind.GEMS) {
                mineSprite.spriteName = "mine_gem";
                mineSprite.gameObject.SetActive(true);
                collectSprite.spriteName = "gem";
                collectSprite.gameObject.SetActive(false);
            } else {
                mineSprite.gameObject.SetActive(false);
                collectSprite.gameObject.SetActive(false);
            }
        }

        // Both opponent sprites are clones of the tower, made siblings of it so they share its
        // local space. RefreshVisuals repositions, rescales and renames their sprites.
        opponent1 = Instantiate(tower, tower.transform.position, tower.transform.rotation) as GameObject;
        opponent1.transform.parent = tower.transform.parent;
        opponent1.name = "opponent1";
        opponent1Sprite = opponent1.GetComponent<UISprite>();
        
        opponent2 = Instantiate(tower, tower.transform.position, tower.transform.rotation) as GameObject;
        opponent2.transform.parent = tower.transform.parent;
        opponent2.name = "opponent2";
        opponent2Sprite = opponent2.GetComponent<UISprite>();
        
        // Gathers direct children named "tree" for tinting and depth fixes. The opponent clones
        // made above carry other names, so they are not picked up.
        for (int i = 0; i < transform.childCount; i++) {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.name == "tree") {
                UISprite sprite = child.GetComponent<UISprite>();
                trees.Add(sprite);
            }
        }

        // Reached through the UI manager's map rather than through this island's parent Map
        // component.
        zeppelin = HQ.center.uiManager.map.GetComponent<Map>().zeppelin.GetComponent<Zeppelin>();
    }

    public void RefreshVisuals() {


        // Inactive islands are skipped; the method also relies on Start having created the tower
        // and opponent objects.
        if (!gameObject.activeSelf) return;

        Location loc = HQ.strategy.namedLocations[name];

        // Pulls the current owner from the world state into myState before the owner checks below.
        myState.copyFromWorldState();
        int towerHeight = HQ.strategy.worldState.towerHeights[myState.location.index];
        int counter = HQ.strategy.worldState.attackCounters[myState.location.index];
        bool playerIsowner = (HQ.strategy.worldState.owners[myState.location.index] == Strategist.ID.PLAYER);
        bool playerMightWin = HQ.strategy.isBaron(HQ.strategy.worldState.owners[myState.location.index]) && (counter > -1);

   
        // An island is accessible when the player owns it or owns any of its neighbors. For
        // example, a neutral island next to a player island gets "tower_new" and white tint; one
        // with no player neighbor gets "tower_unavailable" and grey.
        accessible = false;     
  
        if (myState.owner == Strategist.ID.PLAYER) {
            tower.SetActive(true);
            opponent1.SetActive(false);
            // Under attack overrides the normal tower sprite for player and baron islands alike.
            if (HQ.strategy.worldState.isUnderAttack(myState.location)) {
                towerSprite.spriteName = "tower_under_attack";
            } else {
                towerSprite.spriteName = "tower_built";
            }
            if (bannerSprite != null) {
                bannerSprite.spriteName = "banner_player";
            }
            accessible = true;

        } else {
            tower.SetActive(true);
            foreach (Location neighbor in myState.location.neighbors) {
                Strategist.ID neiOwner = HQ.strategy.worldState.getOwner(neighbor);
                if (neiOwner == Strategist.ID.PLAYER) {
                    accessible = true;
                }
            }
            // Any owner that is neither the player, a baron nor NEUTRAL leaves the tower and
            // banner sprites as they were.
            if (HQ.strategy.isBaron(myState.owner)) {
                opponent1.SetActive(true);
                if (bannerSprite != null) {
                    bannerSprite.spriteName = "banner_enemy";
                }
                if (HQ.strategy.worldState.isUnderAttack(myState.location)) {
                    towerSprite.spriteName = "tower_under_attack";
                } else {
                    towerSprite.spriteName = "tower_taken";
               }
                opponent1Sprite.spriteName = "orc";
            } else if (myState.owner == Strategist.ID.NEUTRAL) {
                if (bannerSprite != null) {
                    bannerSprite.spriteName = "banner_enemy";
                }
                opponent1.SetActive(false);
                opponent1Sprite.spriteName = "orc";
                if (accessible) {
                    towerSprite.spriteName = "tower_new";
                } else {
                    towerSprite.spriteName = "tower_unavailable";
                }
            }
        }

        // handle both barons living in the same tower. Technically this shouldnt happen anywhere except the end of the
        // first zombie test battle.

        float opponentScale = 1.0f;

        // Each baron listed at this location gets an opponent sprite, with icons looked up in
        // baronDefs by the enum's name. Only the first two are drawn; a third is only logged.
        List<Strategist.ID> enemies = HQ.strategy.worldState.getBarons(myState.location.index);
        if (enemies.Count > 0) {
            opponent1.SetActive(enemies.Count > 0);
            opponent1Sprite.spriteName = Sheets.mapSheet.baronDefs[enemies[0].ToString()].mapIconName;
            if (enemies.Count == 2) {
                opponent2Sprite.spriteName = Sheets.mapSheet.baronDefs[enemies[1].ToString()].mapIconName;
            } else if (enemies.Count > 2) {
                Debug.Log("ERROR: too many barons on an island!");
            }
        } else if (myState.owner != Strategist.ID.PLAYER) {
            // With no barons present, a non-player island shows creep-sized opponents. This scale
            // is used only if opponent1 was activated above, for example a baron-owned island
            // whose location lists no baron.
            opponentScale *= map.creepScaleFactor;

        }

        if (opponent1.activeSelf) {
            calculateOpponentSpritePosition(opponent1Sprite, opponentScale, 1.0f);
        }

        // The second opponent exists only when two barons share the island, and it is mirrored by
        // passing -1.
        opponent2.SetActive(enemies.Count > 1);
        if (opponent2.activeSelf) {
            calculateOpponentSpritePosition(opponent2Sprite, opponentScale, -1.0f);
        }

        if (structureSprite != null) {
            // A neutral owner shows the structure in its ruined form; any other owner shows the
            // intact sprite.
            if (myState.location.structure != null) {
                if (myState.owner == Strategist.ID.NEUTRAL) {
                    structureSprite.spriteName = myState.location.structure.ruinedSpriteName;
                } else {
                    structureSprite.spriteName = myState.location.structure.spriteName;
                }
            }
        }

        // depth stuff - this is a serious hack and will make anybody's eyes bleed, but only A VERY LITTLE - I PROMISE
        if (opponent1.activeSelf) {
            // Opponents are drawn just above the tower, and sprites that were already above the
            // tower are pushed up by the same amount to stay in front. For example, with the tower
            // at depth 5 and two opponents, they take 6 and 7 and a tree at 6 moves to 8.
            int depthDelta = 1;

            opponent1Sprite.depth = towerSprite.depth + depthDelta;
            if (opponent2.activeSelf) {
                depthDelta++;
                opponent2Sprite.depth = towerSprite.depth + depthDelta;
            }

            if (mineSprite != null && mineSprite.depth > towerSprite.depth) {
                mineSprite.depth = mineSprite.depth + depthDelta;
            }
            if (dragonSprite != null && dragonSprite.depth > towerSprite.depth) {
                dragonSprite.depth = dragonSprite.depth + depthDelta;
            }

            foreach (UISprite tree in trees) {
                if (tree.depth > towerSprite.depth) {
                    tree.depth = tree.depth + depthDelta;
                }
            }
            
            if (collectSprite != null && collectSprite.gameObject.activeSelf && collectSprite.depth > towerSprite.depth) {
                // The collect marker and banner are pinned to fixed offsets above the island
                // sprite: 7 for the marker and 9 for the banner, rather than shifted by
                // depthDelta.
                collectSprite.depth = islandSprite.depth + 7;
            }

            if ((bannerSprite != null) && banner.activeSelf) {
                bannerSprite.depth = islandSprite.depth + 9;
            }
        }

        colorTheSprites(accessible);

        // Repeated outside the opponent branch so the banner (+9) and its number (+10) always sit
        // above the glow (+8) and the collect marker (+7).
        if ((bannerSprite != null) && banner.activeSelf) {
            bannerSprite.depth = islandSprite.depth + 9;
            bannerNumberLabel.depth = islandSprite.depth + 10;
        }

        // This relies on the enum's declaration order; phases up to VUE_CONFIRMED glow the banner
        // where the zeppelin sits, or on "playerBase" while the map tutorial is unfinished.
        if (map.mapSequencePhase <= Map.MapSequencePhase.VUE_CONFIRMED) {
            if (bannerSprite != null && (zeppelinHere() || (((myState.name == "playerBase" && !HQ.center.mapTutorialFinished))))) {
                map.bannerGlow.transform.localPosition = bannerSprite.transform.localPosition;
                map.bannerGlow.depth = islandSprite.depth + 8;
            }
        } else {
            // In later phases, a reachable island the player has never conquered gets a yellow
            // banner and the glow, replacing the banner sprite chosen above.
            if (bannerSprite != null && accessible && HQ.strategy.worldState.neverConqueredByPlayer(myState.location)) {
                bannerSprite.spriteName = "banner_yellow";
                map.bannerGlow.transform.localPosition = bannerSprite.transform.localPosition;
                map.bannerGlow.depth = islandSprite.depth + 8;
            }
        }

        // Turning the collider off stops NGUI press events, so unreachable islands ignore OnPress
        // and never reach Tap.
        collider.enabled = accessible;
    }

    /// <summary>
    /// Chooses one tint for the button and every island sprite. The banner instead follows
    /// accessible directly.
    /// </summary>
    private void colorTheSprites(bool accessible) {
        islandButton.isEnabled = !Map.manager.clickingDisabled;
        Color theCurrentColor;
        // The map's next target island, if still unconquered by the player, ignores accessibility:
        // it is grey up to VUE_CONFIRMED and white afterwards. Every other island is white when
        // accessible and grey otherwise.
        if (map.nextIslandLoc != null && map.nextIsland != null && HQ.strategy.worldState.neverConqueredByPlayer(map.nextIslandLoc) && name == map.nextIsland.myState.name) {
            theCurrentColor = (map.mapSequencePhase <= Map.MapSequencePhase.VUE_CONFIRMED) ? disabledColor : Color.white;
        } else {
            theCurrentColor = accessible? Color.white : disabledColor;
        }
        islandButton.defaultColor = theCurrentColor;
        // Reapplies the button's color at once with the new default color instead of waiting for a
        // hover change.
        islandButton.UpdateColor(islandButton.enabled, true);
        if ((banner != null) && banner.activeSelf) {
            bannerSprite.color = accessible? Color.white : disabledColor;
        }
        if (tower.activeSelf) {
            towerSprite.color = theCurrentColor;
            towerSprite.Update();
        }
        if (structure != null) {
            structureSprite.color = theCurrentColor;
            structureSprite.Update();
        }
        if (mine != null) {
            mineSprite.color = theCurrentColor;
            mineSprite.Update();
        }
        if (dragonSprite!= null) {
            dragonSprite.color = theCurrentColor;
            dragonSprite.Update();
        }
        if (opponent1.activeSelf) {
            opponent1Sprite.color = theCurrentColor;
            opponent1Sprite.Update();
        }
        if (opponent2.activeSelf) {
            opponent2Sprite.color = theCurrentColor;
            opponent2Sprite.Update();
        }

        foreach (UISprite tree in trees) {
            tree.color = theCurrentColor;
            tree.Update();
        }
    }

    /// <summary>
    /// Places an opponent beside the tower's lower-left corner. direction 1 keeps the tower's x
    /// scale and -1 mirrors it, while both use the tower scale times opponentScale.
    /// </summary>
    private void calculateOpponentSpritePosition(UISprite opponentSprite, float opponentScale, float direction) {

        // calculate opponents position and scale
        GameObject opponentGameObject = opponentSprite.gameObject;
        opponentGameObject.transform.localScale = new Vector3(tower.transform.localScale.x * opponentScale * direction, tower.transform.localScale.y * opponentScale, tower.transform.localScale.z);

        Bounds towerBounds = towerSprite.CalculateBounds(HQ.center.uiManager.uiCamera.transform);
        // Measured after the new scale is applied, so the extents below reflect the scaled
        // opponent.
        Bounds opponentBounds = opponentSprite.CalculateBounds(HQ.center.uiManager.uiCamera.transform);
        float leftRightProtrusion = 0.9f;
        float bottomBoundsOverlap = 0.2f;

        float opponentLocalX;
        if (direction == 1) {
            // For example, with the tower at x 0, tower half-width 20 and opponent half-width 10,
            // direction 1 gives 0 - 20 - 9 = -29 and direction -1 gives 0 - 20 + 9 = -11.
            opponentLocalX = tower.transform.localPosition.x - towerBounds.extents.x - (opponentBounds.extents.x * leftRightProtrusion);
        } else {
            opponentLocalX = tower.transform.localPosition.x - towerBounds.extents.x + (opponentBounds.extents.x * leftRightProtrusion);
        }
        // The opponent's y sits at the tower's bottom edge plus 20% of its own half-height; for
        // example, tower y 0, half-height 30 and opponent half-height 10 give -30 + 2 = -28.
        float opponentLocalY = tower.transform.localPosition.y - towerBounds.extents.y + (opponentBounds.extents.y * bottomBoundsOverlap);

        opponentGameObject.transform.localPosition = new Vector3(opponentLocalX,
                                                                    opponentLocalY,
                                                                    opponentGameObject.transform.localPosition.z);

        
    }

    // Update is called once per frame
    void Update() {

        // Each frame moves the island by curve(progress) * yOffset * deltaTime in the current
        // direction, and the direction flips once elapsedTime reaches time, so the island drifts
        // up and back down.
        elapsedTime += Time.deltaTime;
        float deltaY = animationCurve.Evaluate(elapsedTime / time) * yOffset * Time.deltaTime;

        mytransform.localPosition = new Vector3(mytransform.localPosition.x, mytransform.localPosition.y + (deltaY * direction), mytransform.localPosition.z);
        if (elapsedTime >= time) {
            elapsedTime = 0;
            direction = -direction;
        }

        // A press held past holdThreshold without the map scrolling counts as tap-and-hold.
        // EndHolding resets holdingTime to 0, so the later release still passes OnPress's
        // threshold check.
        if (holding) {
            holdingTime = Time.realtimeSinceStartup - pressTime;

            if (holdingTime >= holdThreshold) {
                if (!scrolledMeanwhile()) {
                    TapAndHold();
                }
                EndHolding();
            }
        }

        if (myState != null) {

            // Cleared every frame, then re-evaluated through AddTime only for player-owned islands
            // whose definition has a nonzero maxSupplies. Once it reads true, the collect marker
            // is shown, and nothing here hides it again.
            myState.readyToCollect = false;

            if (myState.myDefinition != null && myState.myDefinition.maxSupplies != 0 && myState.owner == Strategist.ID.PLAYER) {

                myState.AddTime(HQ.deltaTime);

                if (collectSprite != null && myState.readyToCollect && !collectSprite.gameObject.activeInHierarchy) {
                    if (myState.myDefinition.supplyKind != IslandDefinition.SupplyKind.NONE) {
                        collectSprite.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    void FixedUpdate() {
        // The sprite name is set before the index moves, so frame 0 shows "Tower_Build_Anim_000"
        // and frame 15 shows "Tower_Build_Anim_015" before the index reaches 16. Each frame is
        // held for towerAnimationFrameDuration + 1 steps.
        if (towerAnimating && !towerAnimationFinished) {
            unfinishedTowerSprite.spriteName = "Tower_Build_Anim_0" + towerAnimationFrameIndex.ToString("D2");
            if (towerAnimationFrameDurationCount > 0) {
                towerAnimationFrameDurationCount--;
            } else {
                towerAnimationFrameIndex += towerAnimationDirection;
                towerAnimationFrameDurationCount = towerAnimationFrameDuration;
            }
            if (towerAnimationFrameIndex == 16 || towerAnimationFrameIndex == -1) {
                towerAnimationFinished = true;
            }
            if (towerAnimationFinished) {
                towerAnimating = false;
                // A forward build swaps the animation for the built tower and starts the popup
                // countdown. A teardown that reaches -1 only removes the animation, and on
                // "Island_2" it shows the tutorial arrow.
                if (towerAnimationFrameIndex == 16) {       // built tower animation gets converted to built tower
                    Destroy(unfinishedTower);
                    towerSprite.spriteName = "tower_built";
                    tower.SetActive(true);
                    towerAnimationCount = towerAnimationPause;
                } else {
                    Destroy(unfinishedTower);
                    if (myState.name == "Island_2") {
                        map.islandTapTutorialArrow.SetActive(true);
                    }
                }
            }
        } else if (towerAnimationCount >= 0) {
            towerAnimationCount--;
            if (towerAnimationCount == -1) {
                HQ.center.prepareForAttack(myState, bannerNumber);
                PrePrePopupDef data = fillPrePrePopupDef();
                HQ.center.uiManager.prePreBattlePopup.openPanel(data);
            }
        }
    }

    bool scrolledMeanwhile() {
        // A press becomes a drag once the scroll surface has moved more than 3 local units since
        // the press.
        return ((mapScrollingSurface.transform.localPosition - pressPosition).magnitude > 3.0f);
    }

    /// <summary>
    /// NGUI press event. A press starts timing only if no hold is active; on release, a press
    /// shorter than the threshold without scrolling becomes a Tap.
    /// </summary>
    void OnPress(bool pressed) {
        if (pressed) {
            if (!holding) {
                holding = true;
                pressTime = Time.realtimeSinceStartup;
                pressPosition = mapScrollingSurface.transform.localPosition;
            }
        } else {
            if (holdingTime <= holdThreshold) {
                EndHolding();
                if (!scrolledMeanwhile()) {
                    Tap();
                }
            }
        }
    }

    public void EndHolding() {
        holdingTime = 0;
        holding = false;
    }

    public void Click() {
    }

    // GUI events

    public void Tap() {
        if (myState == null) {
            return; // initialization hasn't happened yet
        }
        // Taps are dropped while map clicking is off, after another island has been tapped, and in
        // any phase other than WAITING_TAP. Once anyIslandTapped is set below, only the
        // automatic-win branch here clears it again.
        if (Map.manager.clickingDisabled) return;
        if (map.anyIslandTapped) return;
        if (map.mapSequencePhase != Map.MapSequencePhase.WAITING_TAP) return;
                
        AudioController.Play("button");

        // game-specific detection of a tap
        Location firstLocation = HQ.strategy.namedLocations["Island_2"];
        // Until "Island_2" has been conquered, it is the only island a tap may proceed on. Tapping
        // it finishes the map tutorial and moves the zeppelin there if needed, while any other
        // island shows a bubble and stops.
        if(HQ.strategy.worldState.neverConqueredByPlayer(firstLocation)) {
            if (myState.name == "Island_2") {
                HQ.center.mapTutorialFinished = true;
                if (HQ.center.playerState.zeppelinIslandName != "Island_2") {
                    zeppelin.jumpTo(gameObject);
                }
            } else {
                PrincessBubbleMap.Show("We've just conquered it, let's go to the next one!", false, 4f);
                return;
            }
        }

        // Checked after the tutorial gate, so an unreachable island ends the tap only once that
        // gate has been passed.
        if (!accessible) {
            return;
        }

        zeppelin.hideArrow();
        map.islandTapTutorialArrow.SetActive(false);
        map.anyIslandTapped = true;       
        if (HQ.strategy.whoseTurn == Strategist.Turn.PLAYER) {

            // The automatic win skips the battle and applies its results in order: bookkeeping,
            // rewards, victory count, takeover and hero unlocks. It then moves the zeppelin, hands
            // the turn to the barons, and clears anyIslandTapped so the next tap is accepted.
            if (HQ.strategy.automaticWin) {
                
                Debug.Log("====================================");
                HQ.center.prepareForAttack(myState, bannerNumber);
                doAttackBookkeeping();
                Rewards bounty = HQ.center.getRewardsForCurrentIsland();
                HQ.center.applyRewards(bounty);
                // Indexed by HQ.center.currentIsland, which is read only after prepareForAttack
                // has been called with this island's state.
                HQ.strategy.worldState.numVictories[HQ.center.currentIsland.location.index]++;
                HQ.strategy.takeOverIsland(HQ.strategy.worldState, name, Strategist.ID.PLAYER);
                HQ.center.checkHeroUnlocking();

                zeppelin.jumpTo(gameObject);
                HQ.strategy.switchTurnTo(Strategist.Turn.BARONS);
                map.anyIslandTapped = false;
                HQ.center.uiManager.itemShopGUI.lockOrUnlockShopTabs();

            } else {
                
        
                HQ.center.tappedIslandName = name;

                // With the zeppelin here, a missing tower is built first and the popup follows
                // from FixedUpdate; an existing tower opens the popup now. Away from here, a
                // never-conquered island pulls the zeppelin over and builds, and any other island
                // opens the popup directly.
                if (zeppelinHere()) {

                    if (!towerPresent()) {
                
                        startBuildingTower();
                
                    } else {

                        HQ.center.prepareForAttack(myState, bannerNumber);
                        PrePrePopupDef data = fillPrePrePopupDef();
    
                        HQ.center.uiManager.prePreBattlePopup.openPanel(data);
                    }
                } else {
                    if (HQ.strategy.worldState.neverConqueredByPlayer(myState.location)) {
                        zeppelin.jumpTo(gameObject);
                        startBuildingTower();
                    } else {
                        HQ.center.prepareForAttack(myState, bannerNumber);
                        PrePrePopupDef data = fillPrePrePopupDef();
    
                        HQ.center.uiManager.prePreBattlePopup.openPanel(data);
                    }
                }
            }
        }
    }
  
    public void TapAndHold() {
    }

    /// <summary>
    /// A player island that is not under attack can't be attacked. As a side effect this writes the
    /// chosen opponent into HQ.center.baronID, and the TWO_BARONS result also yields false.
    /// </summary>
    public bool attackPossible() {
        if (myState.owner == Strategist.ID.PLAYER && !HQ.strategy.worldState.isUnderAttack(myState.location)) {
            return false;
        }
        HQ.center.baronID = HQ.strategy.worldState.pickBaronOpponent(myState.location);
        if (HQ.center.baronID == Strategist.ID.TWO_BARONS) {
            return false;	// there are two Barons here, so there is no opponent
        }
        return true;
    }
	
    public void doAttackBookkeeping() {
        // record that the player does not aquiesce to owning this island, and that long suffering barons are really pissed off

        if (!HQ.strategy.worldState.warStarted && HQ.strategy.isBaron(myState.owner)) {
            HQ.strategy.awakeGodOfWar();
        }

        if (HQ.strategy.isBaron(myState.owner)) {
            HQ.strategy.worldState.pissTheOwnerOff(Strategist.ID.PLAYER, myState.location.index);
        }

        // Only islands under attack have excess floors removed; the island is recorded as visited
        // in every case.
        if (HQ.strategy.worldState.isUnderAttack(myState.location)) {
            HQ.strategy.removeExcessFloors(myState.location);
        }

        HQ.center.visitIsland(myState.location);
    }
   
    // Boolean Methods

    bool zeppelinHere() {
        // Compares GameObjects, so it depends on the zeppelin's currentIsland being this island's
        // own GameObject.
        return zeppelin.currentIsland == gameObject;
    }

    public PrePrePopupDef fillPrePrePopupDef() {

		// Returns null before initialization or while clicking is disabled; the callers in this
		// class pass the result straight to openPanel.
		if (myState == null) {
			return null; // initialization hasn't happened yet
		}
		if (Map.manager.clickingDisabled) return null;

		PrePrePopupDef data = new PrePrePopupDef();

		// Name and description come from this island's definition, while the mode, rewards and
		// unlock lookup read HQ.center.currentIsland. Every call site here calls prepareForAttack
		// with this island's state first.
		IslandDefinition islandDef = Sheets.mapSheet.islandDefinitions[myState.location.name];
		data.locationName = myState.location.name;
		data.islandDescriptiveName = islandDef.descriptiveName;
		data.islandDesc = islandDef.description;

        data.gameMod = HQ.center.currentIsland.myDefinition.gameMode;
        switch (data.gameMod) {
            case Game.Mode.NORMAL:
                data.goal = "Reclaim the Island";
                break;
            case Game.Mode.LOCKED_FLOORS_AND_POWERS:
                // Fewer than 4 floors and fewer than 4 powers count as a normal reclaim. For
                // example, 3 floors and 5 powers gives "Survive with Some Items Locked". Modes not
                // listed leave goal unset.
                if (HQ.center.numFloorsEnabled < 4 && HQ.center.numPowersEnabled < 4) {
                    data.goal = "Reclaim the island";
                } else {
                    data.goal = "Survive with Some Items Locked";
                }
                break;
            case Game.Mode.SURVIVE_WITH_GIVEN_TOWER:
                data.goal = "Survive with Given Tower";
                break;
            case Game.Mode.SURVIVE_WITH_PRE_CHOSEN_FLOORS:
                data.goal = "Survive with Pre-chosen Floors";
                break;
            case Game.Mode.NO_DAMAGE_TO_BASE:
                data.goal = "Take No Damage to the Base";
                break;
            case Game.Mode.TIMED_VICTORY:
                data.goal = "Timed victory";
                break;
        }

		Rewards bounty = HQ.center.getRewardsForCurrentIsland();
		data.rewardGems = bounty.gemsGain;
		data.rewardGold = bounty.goldGain;
		
        data.unlockItemKind = PrePrePopupDef.UnlockItemKind.NONE;

        Location loc = HQ.strategy.namedLocations[HQ.center.currentIsland.name];

        ShopItemState unlockState = null;
        // Unlock priority: a hero first, then a dragon born on this island, then a power and
        // finally a floor that needs this island's structure. A hero sets a portrait only for the
        // "wizard" icon.
        HeroDef hero = findHeroToUnlock(loc.name);
        if (hero != null) {
            data.unlockItemKind = PrePrePopupDef.UnlockItemKind.HERO;
            if (hero.iconName == "wizard") {
                data.rewardItemSpriteName =  "PORTRAIT_" + hero.iconName;
            }
        } else if (loc.isDragon) {
            unlockState = findDragonToUnlock(loc.name);
            data.unlockItemKind = PrePrePopupDef.UnlockItemKind.SHOP_ITEM;
        } else if (loc.structure != null) {
            unlockState = findPowerToUnlock(loc.structure.name);
            if (unlockState == null) {
                unlockState = findFloorToUnlock(loc.structure.name);
            }
            if (unlockState != null) {
                data.unlockItemKind = PrePrePopupDef.UnlockItemKind.SHOP_ITEM;
            }
        }

        if (unlockState != null) {
            // The reward icon is always the level-0 icon of the unlocked shop item.
            data.rewardItemSpriteName = unlockState.definition.levels[0].iconName;
        }

		return data;
	}

    HeroDef findHeroToUnlock(string islandName) {
        // Returns the first hero in mapState.heroes whose definition unlocks after this island,
        // looking definitions up by prefab name.
        foreach (KeyValuePair<string, HeroState> kvp in HQ.center.mapState.heroes) {
            HeroState heroState = kvp.Value;
            HeroDef heroDef = Sheets.mapSheet.heroDefs[heroState.prefabName];
            if (heroDef.unlocksAfterIsland == islandName) {
                return heroDef;
            }
        }
        return null;
    }
    
    ShopItemState findDragonToUnlock(string islandName) {
        DragonDef islandDragon = null;
        // Dragons are found among the power item states by matching the power item's definition
        // name to the dragon's name; the first dragon born on the island is used.
        foreach (KeyValuePair<string, DragonDef> kvp in Sheets.mapSheet.dragonDefs) {
            DragonDef dragonDef = kvp.Value;
            if (dragonDef.birthIslandName == islandName) {
                islandDragon = dragonDef;
                break;
            }
        }
        if (islandDragon != null) {
            foreach (KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.powerItemStates) {
                ShopItemState powerItemState = kvp.Value;
                if (powerItemState.definition.name == islandDragon.name) {
                    return powerItemState;
                }
            }
        }
        return null;
    }

    ShopItemState findFloorToUnlock(string structureName) {
        // Returns the first floor item whose level-0 requirements include the given structure
        // name; the loop stops at that match.
        foreach (KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.floorItemStates) {
            ShopItemState floorItemState = kvp.Value;
            foreach (StructureRequired structureRequired in floorItemState.definition.levels[0].structuresRequired) {
                if (structureRequired.structureName == structureName) {
                    return floorItemState;
                }
            }
        }
        return null;
    }
    ShopItemState findPowerToUnlock(string structureName) {
        // Same search as the floor version, over power items; fillPrePrePopupDef tries this before
        // floors.
        foreach (KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.powerItemStates) {
            ShopItemState powerItemState = kvp.Value;
            foreach (StructureRequired structureRequired in powerItemState.definition.levels[0].structuresRequired) {
                if (structureRequired.structureName == structureName) {
                    return powerItemState;
                }
            }
        }
        return null;
    }


    public bool towerPresent() {
        // Only these three sprite names count as a tower, so "tower_new" and "tower_unavailable"
        // both mean no tower.
        return (towerSprite.spriteName == "tower_built" || towerSprite.spriteName == "tower_taken" || towerSprite.spriteName == "tower_under_attack");
    }

    public void startBuildingTower() {
        // An animation object already on screen, for example mid-teardown, is reused and continues
        // forward from its current frame; otherwise a new one starts at frame 0.
        if (unfinishedTower == null) {
            instantiateUnfinishedTowerForAnimation(0);
            towerAnimationFrameIndex = 0;
        } 
        towerAnimating = true;
        towerAnimationFinished = false;
        towerAnimationDirection = 1;
    }
	
    public void startDeconstructingTower() {
        // A new teardown starts from frame 15 and swaps the tower to "tower_new" so that only the
        // animation shows the tower.
        if (unfinishedTower == null) {
            instantiateUnfinishedTowerForAnimation(15);
            towerSprite.spriteName = "tower_new";
            towerAnimationFrameIndex = 15;
        }
        towerAnimating = true;
        towerAnimationFinished = false;
        towerAnimationDirection = -1;
    }

    public void instantiateUnfinishedTowerForAnimation(int beginFrame) {
        // The animation sprite shares the tower's parent, scale and depth.
        unfinishedTower = Instantiate(HQ.center.templateTowerAnimationSprite.gameObject) as GameObject;
        unfinishedTower.transform.parent = tower.transform.parent;
        unfinishedTower.transform.localScale = tower.transform.localScale;

        Transform rootTransform = HQ.center.uiManager.uiRoot.transform;
        Matrix4x4 rootMatrix = rootTransform.localToWorldMatrix;

        Vector3 towerPosition = tower.transform.position;
        // Both bounds are measured relative to the UI root so their extents are in the same space.
        Bounds towerBounds = towerSprite.CalculateBounds(rootTransform);
        unfinishedTowerSprite = unfinishedTower.GetComponent<UISprite>();
        unfinishedTowerSprite.spriteName = "Tower_Build_Anim_0" + beginFrame.ToString("D2");
        unfinishedTowerSprite.depth = towerSprite.depth;
        Bounds unfinishedTowerBounds = unfinishedTowerSprite.CalculateBounds(rootTransform);


        Vector3 towerBottomPosition = new Vector3(0f, -towerBounds.extents.y, 0f);
        Vector3 worldTowerBottomPosition = rootMatrix.MultiplyPoint3x4(towerBottomPosition);

        Vector3 unfinishedTowerBottomPosition = new Vector3(0f, unfinishedTowerBounds.extents.y, 0f);
        Vector3 worldUnfinishedTowerBottomPosition = rootMatrix.MultiplyPoint3x4(unfinishedTowerBottomPosition);

        // The new position is the tower's world position plus the root-matrix images of two
        // points: half the tower's height down, and half the animation sprite's height up.
        Vector3 newUnfinishedPosition = tower.transform.position + worldTowerBottomPosition + worldUnfinishedTowerBottomPosition;
        unfinishedTower.transform.position = newUnfinishedPosition;
    }

    public IslandType getIslandType() {
        // The island type is the second '_'-separated part of the island sprite name; for example,
        // "island_snow_2" gives SNOW. A name with no '_' makes splits[1] throw, and an unknown
        // part gives NONE.
        string[] splits = islandSprite.spriteName.Split('_');
        string myType = splits[1];
        switch (myType) {
            case "grass":
                return IslandType.GRASS;
            case "sand":
                return IslandType.SAND;
            case "snow":
                return IslandType.SNOW;
            case "scorched":
                return IslandType.SCORCHED;
            default:
                return IslandType.NONE;
        }
    }

    public void placeTapMarkerToThisIsland() {
        Transform rootTransform = HQ.center.uiManager.uiRoot.transform;

        // World-space widget bounds; the arrow goes to the bottom-center of the tower sprite.
        Bounds towerBounds = NGUIMath.CalculateAbsoluteWidgetBounds(towerSprite.transform);
        float bottomEdge = towerBounds.center.y - towerBounds.extents.y;

        Vector3 newPosition = new Vector3(towerBounds.center.x, bottomEdge, towerBounds.center.z);

        // The arrow is the "TutorialArrow" child of the map's parent, and it is activated after it
        // has been moved.
        GameObject theArrow = map.transform.parent.FindChild("TutorialArrow").gameObject;
        theArrow.transform.position = newPosition;
        theArrow.SetActive(true);

    }
}
