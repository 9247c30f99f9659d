// The host's table for the Level scene's objects and the prefabs it loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LevelScene
{
	// A storey's path winds once around the tower in Steps waypoints, rising Tower.FLOOR_OFFSET: the hero's circular walk keeps to it.
	public const int Steps = 16;
	public const float Radius = 1f;
	const string UI = "UI Root (2D)/Camera";

	// Adds this part's prefabs to Engine.Prefabs.
	public static void Register()
	{
		Floors<Floor>(Floor.Kind.STANDARD_STONE, (floor, path) => { });
		foreach (MapIsland.IslandType type in Enum.GetValues(typeof(MapIsland.IslandType)))
			Prefab("Floors/TowerBaseFloor_" + type, k => Storey<Floor>(k, Floor.Kind.GROUND, 1));
		Prefab("Floors/Roof", k => MakeRoof());
		Prefab("Prefabs/TowerBottomReached", k => Box(k, 1, typeof(TowerBottomReached)));
		foreach (string hero in new[] { "Hero1", "Hero3" })
			Prefab("Prefabs/" + hero, k => Agent<HumanPlayer>(k, hero, 1.2f, "die").gameObject.tag = "Player");
		foreach (string enemy in new[] { "knight", "mage" })
			Prefab("Prefabs/" + enemy, k => Agent<NPC>(k, enemy, 0.8f).gameObject.layer = Tables.Enemies);
		Prefab("Loader", k => Loader(Build.Add<LevelLoader>(k)));
	}

	// The loader's texts, each with its shadow inside.
	static void Loader(LevelLoader loader)
	{
		loader.loadingTextShadow = Build.Add<TextMesh>("Loader/Text/Shadow");
		loader.loadingText = Build.Add<TextMesh>("Loader/Text");
		loader.loadingTipsShadow = Build.Add<TextMesh>("Loader/Tips/Shadow");
		loader.loadingTips = Build.Add<TextMesh>("Loader/Tips");
	}

	// A prefab whose root is named after the last part of its path.
	public static void Prefab(string path, Action<string> make)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		Engine.Prefabs[path] = () => { Build.Begin(); make(name); return Build.Obj(name); };
	}

	// The floor of the kind at levels 1 to 3: a storey of the tower with what it holds.
	public static void Floors<T>(Floor.Kind kind, Action<T, string> fill) where T : Floor
	{
		for (int level = 1; level <= 3; level++)
		{
			int l = level;
			Prefab("Floors/" + kind + "_" + l, name => fill(Storey<T>(name, kind, l), name));
		}
	}

	// The names of the prefabs registered under the folder.
	static IEnumerable<string> Named(string folder)
	{
		return Engine.Prefabs.Keys.Where(k => k.StartsWith(folder + "/")).Select(k => k.Substring(folder.Length + 1)).ToList();
	}

	// A point of the path, step by step from a storey's start.
	public static Vector3 Path(float step)
	{
		return Quaternion.AngleAxis(360f * step / Steps, Vector3.up) * new Vector3(Radius, 0, 0) + Vector3.up * (Tower.FLOOR_OFFSET * step / Steps);
	}

	// A storey at path with its waypoints along the path.
	public static T Storey<T>(string path, Floor.Kind kind, int level, int steps = Steps) where T : Floor
	{
		T floor = Build.Add<T>(path);
		floor.kind = kind;
		floor.level = level;
		for (int i = 0; i < steps; i++)
		{
			Waypoint waypoint = Build.Add<Waypoint>(path + "/Waypoint" + i);
			waypoint.transform.localPosition = Path(i);
			floor.waypoints.Add(waypoint);
		}
		return floor;
	}

	// The roof: a landing at the top of the path, then the door in the middle where the base stands.
	static void MakeRoof()
	{
		Roof roof = Storey<Roof>("Roof", Floor.Kind.ROOF, 1, 2);
		Waypoint door = Build.Add<Waypoint>("Roof/Door");
		door.transform.localPosition = new Vector3(0, Path(1).y, 0);
		roof.waypoints.Add(door);
		roof.spawnPoint = door.transform;
		Box("Roof", 0.5f, typeof(Animation)).GetComponent<BoxCollider>().center = new Vector3(0, 1.5f, 0);
		Base theBase = Agent<Base>("Roof/Base", "Base", 0.5f);
		theBase.roof = roof;
		theBase.GetComponent<BoxCollider>().center = new Vector3(0, 1.5f, 0);
	}

	// A trigger box of the size (1.5 high) standing on the object's feet.
	public static GameObject Box(string path, float size, params Type[] components)
	{
		BoxCollider box = Build.Add<BoxCollider>(path);
		box.isTrigger = true;
		box.size = new Vector3(size, 1.5f, size);
		box.center = new Vector3(0, 0.75f, 0);
		return Build.Obj(path, components);
	}

	// An agent of the sheet, its box, and its animation with the clips the code plays by name.
	public static T Agent<T>(string path, string sheet, float size, params string[] clips) where T : Agent
	{
		T agent = Box(path, size).AddComponent<T>();
		agent.defaultSheetName = sheet;
		agent.anim = Build.Add<Animation>(path);
		foreach (string clip in clips)
			agent.anim.AddClip(new AnimationClip { length = 1 }, clip);
		return agent;
	}

	// A button whose clicks run the methods.
	static UIButton Button(string path, params EventDelegate[] onClick)
	{
		UIButton button = Build.Add<UIButton>(path);
		button.onClick.AddRange(onClick);
		return button;
	}

	// Builds this part's objects (Build.Begin has run).
	public static void Make()
	{
		Game game = Build.Add<Game>("Game");
		// the hero stands at the top of the highest storey, below the roof
		game.startingFloor = -2;
		game.startingWaypoint = Steps - 1;
		Build.Add<Tower>("Tower");
		WaveManager waves = Build.Add<WaveManager>("WaveManager");
		waves.enabled = false;
		waves.agentInfos.AddRange(Named("Prefabs").Select(name => new AgentResourceInfo { agentName = name, prefabName = name }));
		Build.Add<EffectFactory>("Factories").effectInfos.AddRange(Named("Effects").Select(name => new EffectResourceInfo { prefabName = name }));
		Build.Add<ProjectileFactory>("Factories").templates.AddRange(Named("Projectiles").Select(name => (GameObject)Resources.Load("Projectiles/" + name)));
		Build.Add<DropManager>("Factories");
		Build.Add<Camera>("Main Camera").gameObject.tag = "MainCamera";
		Build.Add<CameraCtrl>("Main Camera");

		InGameUI gui = Build.Add<InGameUI>(UI);
		gui.oreLabel = Build.Add<UILabel>(UI + "/HUD/Ore");
		gui.enemiesLabel = Build.Add<UILabel>(UI + "/HUD/Enemies");
		gui.waveLabel = Build.Add<UILabel>(UI + "/HUD/Wave");
		gui.power1Button = Button(UI + "/HUD/Power1Button");
		gui.power2Button = Button(UI + "/HUD/Power2Button");
		gui.power3Button = Button(UI + "/HUD/Power3Button");
		gui.pauseButton = Button(UI + "/HUD/PauseButton");
		gui.nextWaveButton = Button(UI + "/HUD/NextWaveButton");
		Build.Add<UILabel>(UI + "/HUD/NextWaveButton/Label").text = "Next wave";
		gui.buildPanel = Build.Add<InGameUI.BuildPanel>(UI + "/BuildPanel");
		for (int i = 1; i <= 3; i++)
		{
			string path = UI + "/BuildPanel/Floor" + i + "Button";
			gui.buildPanel.floorButtons.Add(Build.Obj(path, typeof(UISprite), typeof(UIButton), typeof(ChangeableFloor)).GetComponent<ChangeableFloor>());
			Build.Add<UILabel>(path + "/Price");
		}
		gui.buildPanel.upgradeButton = Button(UI + "/BuildPanel/UpgradeButton");
		Build.Add<UILabel>(UI + "/BuildPanel/UpgradeButton/Label").text = "Upgrade";
		gui.buildPanel.upgradePriceLabel = Build.Add<UILabel>(UI + "/BuildPanel/UpgradeButton/Price");
		gui.reviveMenu = Build.Obj(UI + "/ReviveMenu");
		gui.reviveCostLabel = Build.Add<UILabel>(UI + "/ReviveMenu/Cost");
		gui.reviveGemsButton = Button(UI + "/ReviveMenu/GemsButton");
		gui.reviveVideoButton = Button(UI + "/ReviveMenu/VideoButton");
		gui.reviveNoButton = Button(UI + "/ReviveMenu/NoButton");
		gui.pauseMenu = Build.Obj(UI + "/PauseMenu");
		gui.resumeButton = Button(UI + "/PauseMenu/ResumeButton");

		EndSequence end = game.endSequence = Build.Add<EndSequence>(UI + "/EndSequence");
		end.uiToHide = new[] { Build.Obj(UI + "/HUD"), gui.buildPanel.gameObject };
		end.winPlayButtonGroup = Button(UI + "/EndSequence/Win/PlayButton", new EventDelegate(end, "FinishSequence")).transform.parent.gameObject;
		end.losePlayButtonGroup = Button(UI + "/EndSequence/Lose/PlayButton", new EventDelegate(end, "FinishSequence")).transform.parent.gameObject;
		end.winAnimation = Build.Add<Animation>(UI + "/EndSequence/WinAnimation");
		end.winAnimation.AddClip(new AnimationClip { length = 1 }, "start");
		end.navigationTopBar = Build.Obj(UI + "/EndSequence/TopBar", typeof(UISprite), typeof(TweenPosition));
		end.coinsNavigationTopBar = Build.Add<UILabel>(UI + "/EndSequence/TopBar/Coins");
		end.gemsNavigationTopBar = Build.Add<UILabel>(UI + "/EndSequence/TopBar/Gems");

		gui.unlockPopup = Build.Add<UnlockItemPopup>(UI + "/UnlockPopup");
		Button(UI + "/UnlockPopup/CoolButton", new EventDelegate(gui.unlockPopup, "OnCoolClick"), new EventDelegate(end, "FinishSequence"));
		gui.unlockPopupShownPosition = Build.Obj(UI + "/UnlockPopupShown");
		Build.Add<PopupSlideInSlideOut>(UI + "/UnlockPopupShown").popup = gui.unlockPopup.gameObject;

		TutorialControl tutorial = Build.Add<TutorialControl>(UI + "/TutorialControl");
		PrincessBubble princess = Build.Add<PrincessBubble>(UI + "/PrincessBubble");
		princess.tutorialControl = tutorial.gameObject;
		princess.speechBubbleLabel = princess.label = Build.Add<UILabel>(UI + "/PrincessBubble/SpeechBubble/Label");
		princess.positionTween = Build.Add<TweenPosition>(UI + "/PrincessBubble");
		princess.positionTween.onFinished.Add(new EventDelegate(princess, "PositionTweenFinished"));
		TowerBubble tower = Build.Add<TowerBubble>(UI + "/TowerBubble");
		tower.scaleTween = Build.Add<TweenScale>(UI + "/TowerBubble");
		tower.scaleTween.onFinished.Add(new EventDelegate(tower, "ScaleTweenFinished"));
	}
}
