// The host's scene and prefab tables: what Unity's scenes and prefabs would hold, as far as the code looks it up.
using UnityEngine;

public static class Tables
{
	public static readonly string[] tips = { "Upgrade your floors in the shop.", "Powers cool down after use." };

	// The project's physics layers: the player's shots meet only the enemies.
	public const int PlayersShots = 8, Enemies = 9;

	public static void Register()
	{
		for (int layer = 0; layer < 32; layer++)
			Physics.IgnoreLayerCollision(PlayersShots, layer, layer != Enemies);
		Engine.Scenes["init"] = Init;
		Engine.Scenes["menu"] = Menu;
		Engine.Scenes["loader"] = () => { };
		Engine.Scenes["map"] = () => { Build.Begin(); MapScene.Make(); ShopScene.Make(); };
		Engine.Scenes["level"] = () => { Build.Begin(); LevelScene.Make(); };
		MapScene.Register();
		ShopScene.Register();
		LevelScene.Register();
		BattlePrefabs.Register();
	}

	// The first scene: the loading counter and the game's start.
	static void Init()
	{
		Build.Begin();
		Build.Add<LoadingCounterInit>("LoadingCounterInit").tips = tips;
		Build.Add<GameStart>("GameStart");
	}

	// The title screen: a camera with the texts and the Facebook and Google Play buttons in front of it.
	static void Menu()
	{
		Build.Begin();
		Camera camera = Build.Add<Camera>("Camera");
		camera.orthographic = true;
		MainMenu menu = Build.Add<MainMenu>("Camera");
		menu.tips = tips;
		menu.fbButton = Button("Camera/fbButton", -1.5f);
		menu.gpButton = Button("Camera/gpButton", 1.5f);
	}

	// A button 1 x 1 at (x, -3) in front of the camera: a touch at screen point (320 + 113.6 x, 227) meets it.
	static GameObject Button(string path, float x)
	{
		GameObject go = Build.Obj(path, typeof(BoxCollider));
		go.transform.localPosition = new Vector3(x, -3, 5);
		return go;
	}
}
