/*
 * Switches scenes behind an animated loading screen from one persistent object. The static LoadMap
 * and LoadLevel entry points create the loader from the Loader resource if none exists, record the
 * target in loadWhat and hand control to a small state machine. Each frame, Update calls the
 * current updater delegate, and each state replaces it with the next. The sequence is: optionally
 * close the curtain, optionally pass through the intermediate loader scene, load the target
 * asynchronously while showing a percentage and a random tip, then reopen the curtain or go idle.
 * LoadMenu bypasses all of this with a synchronous load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TabTale;

public class LevelLoader : MonoBehaviour {

    public Camera myCamera;
    /// <summary>
    /// Scene name that LoadTargetScene loads; it is set before each load.
    /// </summary>
    public static string loadWhat = "map";
    /// <summary>
    /// Set in Awake, which Unity runs during Instantiate, so callers of CreateLoader can use it
    /// straight away.
    /// </summary>
    private static LevelLoader theLoader = null;

    public GameObject visuals;
    public Animation loadingAnimation;
    public Animation cog;
    public TextMesh loadingText;
    public TextMesh loadingTextShadow;

    public TextMesh loadingTips;
    public TextMesh loadingTipsShadow;

    delegate void Updater();
    Updater updater;

    bool loadDirectly = false;
    bool showLoadingScreen = true;

    AsyncOperation asyncOperation = null;

    /// <summary>
    /// Maps each tip text to the lowest islandNumberOnTheBanner at which it may appear.
    /// </summary>
    Dictionary<string, int> allTips = new Dictionary<string, int>();
    List<string> unlockedTips = new List<string>();

    void Awake() {
        theLoader = this;
        updater = Idle;
        GameObject.DontDestroyOnLoad(gameObject);

        // Keys must be unique, because Dictionary.Add throws on a repeated tip text.
        if (allTips.Count == 0) {

            allTips.Add("You can use\nthe top tower door as\ncover from enemies", 1);
            allTips.Add("Sack traps are\ngreat for holding\nenemies still while\nyou fire from above.", 1);
            allTips.Add("Don't forget to\nupgrade your hero's stats!\nThey make a huge difference.", 1);
            allTips.Add("Tower floors\nget more expensive\nwhen your tower\ngets taller.", 1);

            allTips.Add("Upgrade\nfireball floors\nto deal more damage\nto armored enemies.", 1);
            allTips.Add("Upgrading\nmagic resistance\nprotects you from\nmage projectiles.", 1);

            allTips.Add("Footmen are\ngreat for holding back\nlarge enemies.", 3);
            allTips.Add("You can\ndestroy goblin hooks\nwhen they grab on\nto the floor.", 5);
            allTips.Add("The Rogue hero\nhas faster hits\nthan other heroes.", 5);

            allTips.Add("Rocket floors\ncan shoot above\nand below, but can't hit\nenemies standing on it", 7);
            allTips.Add("Rocket goblins\nexplode when they die\n- watch out!", 7);
            allTips.Add("Do not let\nthe Enforcers hit you.\nIt hurts.", 7);
            allTips.Add("Building\ntwo blacksmiths\nlets you wear\narmor more often.", 7);
            allTips.Add("Hatchlings can\nfly past\n most floors.\nOnly the hero can stop them.", 10);
            allTips.Add("Try rushing\nenemy waves\nthen burning them\nwith the dragon power!", 10);
            allTips.Add("You can\ndestroy dork portals,\nbut they will create more\nunless you kill them!", 15);
        }
        
        
        
    }

    void Idle() {
    }

    void Update() {
        updater();
    }

    static void CreateLoader() {
        if (theLoader == null) {
            GameObject loaderPrefab = Resources.Load("Loader") as GameObject;
            Instantiate(loaderPrefab);
        }
    }

    /// <summary>
    /// Both entry points show the curtain by default; loadDirectly skips the intermediate loader
    /// scene.
    /// </summary>
    public static void LoadMap(bool showLoadingScreen = true, bool loadDirectly = false) {
        CreateLoader();
        theLoader.LoadMapInternal(showLoadingScreen, loadDirectly);
    }

    public static void LoadLevel(bool showLoadingScreen = true, bool loadDirectly = false) {
        CreateLoader();
        theLoader.LoadLevelInternal(showLoadingScreen, loadDirectly);
    }

    void LoadMapInternal(bool showLoadingScreen = true, bool loadDirectly = false) {
        loadWhat = "map";

        Resources.UnloadUnusedAssets();

        this.loadDirectly = loadDirectly;
        this.showLoadingScreen = showLoadingScreen;

        StartLoading();
    }

    /// <summary>
    /// Loads the menu scene synchronously, with no curtain and without touching the updater state
    /// machine.
    /// </summary>
    public static void LoadMenu() {
        loadWhat = "menu";

        Resources.UnloadUnusedAssets();

        Application.LoadLevel("menu");
    }

    void LoadLevelInternal(bool showLoadingScreen = true, bool loadDirectly = false) {
        loadWhat = "level";

        Resources.UnloadUnusedAssets();

        this.loadDirectly = loadDirectly;
        this.showLoadingScreen = showLoadingScreen;
        StartLoading();
    }

    void HideText() {
        loadingText.gameObject.SetActive(false);
        loadingTips.gameObject.SetActive(false);
    }

    void ShowText() {
        loadingText.gameObject.SetActive(true);
        SetText(string.Empty);
        
        loadingTips.gameObject.SetActive(true);
        SetTips(string.Empty);
        unlockedTips.Clear();


        // The pool holds every tip whose threshold is at or below the current island. On island 7,
        // the tips tagged 1, 3, 5 and 7 qualify, 13 in all.
        foreach (KeyValuePair<string, int> item in allTips) {

            if (HQ.center.islandNumberOnTheBanner >= item.Value) {
                unlockedTips.Add(item.Key);
            }
        }

        // Random.Range with int bounds excludes the maximum, so the index is valid; at least one
        // tip must be unlocked.
        SetTips(unlockedTips[UnityEngine.Random.Range(0, unlockedTips.Count)]);

    }

    void SetText(string text) {
        loadingText.text = text;
        loadingTextShadow.text = text;
    }
    void SetTips(string text) {
        loadingTips.text = text;
        loadingTipsShadow.text = text;
    }

    /// <summary>
    /// Chooses the first state: with the loading screen, close the curtain first; otherwise go
    /// straight to loading, either the target or the loader scene. The text and the cog stay hidden
    /// until the curtain has closed.
    /// </summary>
    void StartLoading() {
        HideText();
        cog.gameObject.SetActive(false);
        if (showLoadingScreen) {
            updater = CloseLoadingScreen;
        }
        else if (loadDirectly) {
            updater = LoadTargetScene;
        }
        else {
            updater = LoadLoaderScene;
        }

        // Restores normal game time in case the caller left it paused or slowed.
        Time.timeScale = 1;
    }

    void CloseLoadingScreen() {
        visuals.SetActive(true);

        // Leaving the level scene through the loader tells EventManager the level ended, whatever
        // the outcome.
        if (Application.loadedLevelName == "level") {
            EventManager.manager.LevelFinishedInAnyWay();
        }

        loadingAnimation.Play("close");
        if (AudioController.Instance != null)
        {
            AudioController.Play("Close_Loading_Screen");
        }

        updater = WaitForLoadingAnimationClose;

        // Tells the back-button handler to wait while the curtain is up;
        // WaitForLoadingAnimationOpen clears the flag.
        BackButtonMenager.waitOnLoadingGoldenGate = true;
    }

    void OpenLoadingScreen() {
        loadingAnimation.Play("open");
        if (AudioController.Instance != null)
        {
            AudioController.Play("Open_Loading_Screen");
        }
        cog.gameObject.SetActive(false);

        updater = WaitForLoadingAnimationOpen;
    }

    void WaitForLoadingAnimationOpen() {
        if (!loadingAnimation.IsPlaying("open")) {
            updater = Idle;
            visuals.SetActive(false);
            BackButtonMenager.waitOnLoadingGoldenGate = false;
        }
    }

    /// <summary>
    /// Polls each frame until the close clip stops, then starts the cog and moves on to loading,
    /// through the loader scene unless loadDirectly is set.
    /// </summary>
    void WaitForLoadingAnimationClose() {
        if (!loadingAnimation.IsPlaying("close")) {
            cog.gameObject.SetActive(true);
            cog.Play("play");

            if (loadDirectly) {
                updater = LoadTargetScene;
            }
            else {
                updater = LoadLoaderScene;
            }
        }
    }

    void LoadTargetScene() {

        // Only starts the async load; WaitForTargetScene polls its progress on later frames.
        asyncOperation = Application.LoadLevelAsync(loadWhat);
        updater = WaitForTargetScene;
        ShowText();
    }

    void WaitForTargetScene() {

        if (asyncOperation == null)
        {
            Debug.LogWarning("``````````````````` async null?!??!!!??");
        }

        if (asyncOperation.isDone) {
            asyncOperation = null;
            HideText();

            // The curtain reopens only if it was closed at the start; otherwise the state machine
            // just stops.
            if (showLoadingScreen) {
                OpenLoadingScreen();
            }
            else {
                updater = Idle;
            }
        } else {

            // While below 50, the shown percentage snaps up to the next of 5, 15, 30 or 50; from
            // 50 on it is shown as is. Raw 0.12 shows 15%, 0.42 shows 50% and 0.7 shows 70%.
            int progress = (int)(asyncOperation.progress * 100);

            if (progress < 5) {
                progress = 5;
            }
            else if (progress < 15) {
                progress = 15;
            }
            else if (progress < 30) {
                progress = 30;
            }
            else if (progress < 50) {
                progress = 50;
            }

            SetText(progress + "%");
        }
    }

    /// <summary>
    /// Loads the intermediate loader scene first, so the previous scene's assets can be freed
    /// before the target loads.
    /// </summary>
    void LoadLoaderScene() {
        asyncOperation = Application.LoadLevelAsync("loader");
        updater = WaitForLoaderScene;

        // An interstitial is requested only for map loads, and only when the player state doesn't
        // skip ads.
        if (!HQ.center.playerState.skipAds && loadWhat == "map")
        {
			TabTale.GameApplication.Instance.LocationManager.Show(ApplicationLocation.Interstitial, true);
		}
	}

    void WaitForLoaderScene() {
        if (asyncOperation.isDone) {
            asyncOperation = null;
            
            // force unused asset collection now
            System.GC.Collect();
            UIDrawCall.ReleaseAll();
            Resources.UnloadUnusedAssets();

            // The target load starts in the same frame that the loader scene finishes.
            LoadTargetScene();
        }
    }
}
