/*
 * Runs the title screen. Once the game framework is initialized, it starts loading either the
 * tutorial level or the map asynchronously, shows progress and rotating tips, then waits for a tap
 * to hand over to the loaded scene. Update calls two delegates each frame: updater for the main
 * state (Initializer, Loading, WaitForInput or Idle, plus an optional TimeOut) and tipsUpdater for
 * tips. Tapping a social login button blocks input and shows "Connecting..." until a sync or
 * authentication signal, or a timeout after regaining focus, releases it. Only one instance
 * persists; a later copy destroys itself and re-runs OnAwake on the existing one.
 */
using System;
using System.Collections;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using System.Collections.Generic;


public class MainMenu : GameView {

    public TextMesh tapToPlay;
    public TextMesh tapToPlayShadow;

    public GameObject fbButton;
    public GameObject gpButton;
    public TextMesh loadingProgress;
    public TextMesh loadingProgressShadow;

    public TextMesh loadingTip;
    public TextMesh loadingTipShadow;
    
    /// <summary>
    /// The instance that survives scene loads; GoToScene clears it.
    /// </summary>
    public static MainMenu persistentInstance = null;

    public string[] tips;
    public float tipDisplayTime = 3f;

    delegate void Updater();
    Updater updater;
    Updater tipsUpdater;

    AsyncOperation asyncOperation = null;

    Camera myCamera;
    bool willLoadMap = false;
    /// <summary>
    /// Holds -1 until PlayIntroMovie stores the current level music volume, which GoToScene writes
    /// back.
    /// </summary>
    float musicVolume = -1;

    [Inject]
    public ISocialNetworkService socialNetwork { get; set; }   

    [Inject]
    public ISocialService socialService { get; set; }



	[Inject]
    public SocialServiceAuthenticateSignal authenticateSignal { get; set; }

    bool backButtonHandlerState = false;
    bool modelSyncStarted = false;
    /// <summary>
    /// Percentage reached by LoadingCounterInit; it acts as a floor for the shown progress, so the
    /// number never drops when this screen takes over.
    /// </summary>
    int loadingCounterFromInitScene;
   
    float tipDisplayedTime;
    float timeOutTimer = 0;
    bool inputBlocked = false;

    void Awake()
    {
        // A duplicate menu object destroys itself and resets the existing instance instead,
        // leaving the static reference unchanged.
        if (persistentInstance != null)
        {
            Destroy(gameObject);
            persistentInstance.OnAwake();
            return;
        }
        
        // Must be read before the counter object is destroyed on the next line.
        loadingCounterFromInitScene = LoadingCounterInit.loadingCounter;
        Destroy (GameObject.Find("LoadingCounterInit"));
        OnAwake();
    }

    public void OnAwake()
    {
        tapToPlay.gameObject.SetActive(false);
        tapToPlayShadow.gameObject.SetActive(false);

        updater = Initializer;
        tipsUpdater = TipsUpdater;

        DontDestroyOnLoad(gameObject);
        // Game time is paused while the menu is up; GoToScene restores it, which is why the timers
        // here use unscaled time.
        Time.timeScale = 0;
        myCamera = gameObject.GetComponent<Camera>();

        gpButton.SetActive(false) ;
        fbButton.SetActive(false);

        persistentInstance = this;

        willLoadMap = false;

        SetMainText("Tap to play");
        modelSyncStarted = false;
    }

    void Initializer() {
        // Polled each frame until the framework is ready; after that the branch runs once, because
        // updater switches to Loading.
        if (!HQ.center.gameFrameworkInitialized) {
            return;
        }
		
		// A player who hasn't finished the tutorial goes straight into a battle on playerBase with
		// a default floor and hero powers, skipping the map.
		if (HQ.center.mapState.tutorialNotFinished()) {
			//start level scene
			preSelectForBattle();
			IslandState island = HQ.center.mapState.GetState("playerBase");
			HQ.center.prepareForAttack(island, 1);
			HQ.center.islandType = MapIsland.IslandType.GRASS;
			HQ.center.prepareSelectedHeroStatsForTheBattle();
			asyncOperation = Application.LoadLevelAsync("level");
		} else {
			//start map scene
			willLoadMap = true;
			asyncOperation = Application.LoadLevelAsync("map");
		}

		updater = Loading;
		// These listeners are removed in OnDestroy; OnModelSync and OnSocialSync also unsubscribe
		// themselves once they fire.
		HQ.center.modelSync.modelSyncCompletedSignal.AddListener(OnModelSync);
        HQ.center.socialSyncCompletedSignal.AddListener(OnSocialSync);
        
        authenticateSignal.AddListener(OnGPAuthenticate);

        string progress = loadingCounterFromInitScene + "%";
        loadingProgress.text = progress;
        loadingProgressShadow.text = progress;       
    }

    void OnDestroy()
    {
        HQ.center.modelSync.modelSyncCompletedSignal.RemoveListener(OnModelSync);
        HQ.center.socialSyncCompletedSignal.RemoveListener(OnSocialSync);
        HQ.center.modelSync.modelSyncStartSignal.RemoveListener(OnModelSyncStart);
        if (authenticateSignal != null)
        {
            authenticateSignal.RemoveListener(OnGPAuthenticate);
        }
    }

    void TipsUpdater() {      
        // tipDisplayedTime starts at 0, so the first call shows a tip at once.
        tipDisplayedTime -= Time.unscaledDeltaTime;
        if (tipDisplayedTime <= 0) {
            tipDisplayedTime = tipDisplayTime;
            if (tips.Length > 0) {
                int r = UnityEngine.Random.Range(0, tips.Length);
                string tip = tips[r];
                loadingTip.text = tip;
                loadingTipShadow.text = tip;
                
            }
        }
    }

    void Idle() {
    }

    /// <summary>
    /// Removing before adding keeps at most one TimeOut in the multicast delegate, so repeated
    /// calls restart the timer instead of running it twice per frame.
    /// </summary>
    void SetInputBlockerTimeOut(float timeout)
    {
        timeOutTimer = timeout;
        updater -= TimeOut;
        updater += TimeOut;
    }

    void TimeOut()
    {
        // Counts down with RealTime, since Time.deltaTime stays at zero while timeScale is 0.
        timeOutTimer -= RealTime.deltaTime;
        if (timeOutTimer <= 0)
        {
            updater -= TimeOut;
            // While a model sync runs, input stays blocked past the timeout; OnModelSync releases
            // it.
            if (!modelSyncStarted)
            {
                inputBlocked = false;
                SetMainText("Tap to play");
            }
        }
    }

    /// <summary>
    /// Checks for a tap each frame: the editor reads the left mouse button, while devices take the
    /// first touch that began this frame.
    /// </summary>
    void WaitForInput() {

        if (HQ.center.uiManager != null) {
            HQ.center.uiManager.gameObject.SetActive(false);
        }

        Vector3? screenPos = null;

        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                screenPos = Input.mousePosition;
            }
        }
        else
        {
            if (Input.touchCount != 0) 
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        screenPos = new Vector3(touch.position.x, touch.position.y, 0);
                        break;
                    }
                }
            }
        }

        if (screenPos.HasValue)
        {
            // A tap that is not blocked and hits neither social button starts the game; updater
            // goes Idle, so only one tap is acted on.
            if (!ProcessInputFromScreenPos(screenPos.Value))
            {
                updater = Idle;
                PlayIntroMovie();
            }
        }
    }

    bool ProcessInputFromScreenPos(Vector3 screenPos)
    {
        // Returning true means the tap was consumed and the game must not start.
        if (inputBlocked || HQ.center.cbShown)
        {
            return true;//don't go the game
        }

        Ray ray = myCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;

        // The raycast reaches 100 units and only hits layers this camera renders.
        if (Physics.Raycast(ray, out hit, 100, myCamera.cullingMask)) {
			if (hit.collider.gameObject == fbButton) {
				Debug.LogWarning("FEEEEJSSSS");
				AudioController.Play("button");
                inputBlocked = true;
                SetMainText("Connecting...");
                // Listens for the start of a model sync, so a sync triggered by this login keeps
                // input blocked.
                HQ.center.modelSync.modelSyncStartSignal.AddListener(OnModelSyncStart);
                socialNetwork.Login();
                
                return true;//don't go the game
			} else if (hit.collider.gameObject == gpButton) {
                Debug.LogWarning("GUUUUUGL");
                AudioController.Play("button");
                inputBlocked = true;
                SetMainText("Connecting...");
                HQ.center.modelSync.modelSyncStartSignal.AddListener(OnModelSyncStart);
                HQ.center.socialService.Authenticate();


                return true;//don't go the game
            }
        }

        return false;//go the game
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            if (inputBlocked)
            {
                // Regaining focus with input still blocked allows 3 s for a sync signal before the
                // prompt returns.
                SetInputBlockerTimeOut(3);
            }
        }
    }

    void OnGPAuthenticate(bool result, string text)
    {
        Debug.LogWarning("######## MM auth");
        if (!modelSyncStarted)
        {
            SetMainText("Tap to play");
        }
        gpButton.SetActive(false);
        inputBlocked = false;
    }

    void OnSocialSync()
    {
        Debug.LogWarning("######## FB login");
        if(!modelSyncStarted)
        {
            SetMainText("Tap to play");
        }
        HQ.center.socialSyncCompletedSignal.RemoveListener(OnSocialSync);
        inputBlocked = false;
        updater -= TimeOut;
    }

    void OnModelSyncStart()
    {
        if (socialNetwork.IsLoggedIn)
        {
            Debug.LogWarning("######## @MM: model sync START");
            HQ.center.modelSync.modelSyncStartSignal.RemoveListener(OnModelSyncStart);
            inputBlocked = true;
            SetMainText("Connecting...");
            modelSyncStarted = true;
        }
    }

    void OnModelSync(bool dataWasDownloaded)
    {
        Debug.LogWarning("######## @MM: model sync COMPLETE");
        HQ.center.modelSync.modelSyncCompletedSignal.RemoveListener(OnModelSync);
        modelSyncStarted = false;
        inputBlocked = false;
        updater -= TimeOut;
        // When data was downloaded, the "Connecting..." text stays even though input is unblocked;
        // otherwise the tap prompt returns.
        if (!dataWasDownloaded)
        {
            SetMainText("Tap to play");
        }
        else
        {
            SetMainText("Connecting...");
        }
    }

    void Loading() {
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

        // Example: raw 0.2 snaps to 30%, but if the init scene already reached 42%, the display
        // shows 42%.
        if (progress < loadingCounterFromInitScene)
        {
            progress = loadingCounterFromInitScene;
        }
        string progressString = progress + "%";
		
        // Once the load finishes, the progress and tips give way to the prompt and to whichever
        // social buttons the player still needs.
        if (asyncOperation.isDone) {
            tapToPlay.gameObject.SetActive(true);
            tapToPlayShadow.gameObject.SetActive(true);

            updater = WaitForInput;
            progressString = "100%";

            if (socialService.IsAuthenticated)
            {
                gpButton.SetActive(false);
            }
            else
            {
                gpButton.SetActive(true);
            }
            if (!socialNetwork.IsLoggedIn)
            {
                fbButton.SetActive(true);
            }

            loadingProgress.gameObject.SetActive(false);
            loadingProgressShadow.gameObject.SetActive(false);

            loadingTip.gameObject.SetActive(false);
            loadingTipShadow.gameObject.SetActive(false);

            tipsUpdater = Idle;
        }

        loadingProgress.text = progressString;
        loadingProgressShadow.text = progressString;
    }

    void Update() {
        updater();
        tipsUpdater();
    }

    /// <summary>
    /// Stores the music volume and calls GoToScene directly, without playing a movie.
    /// </summary>
    void PlayIntroMovie()
    {
        musicVolume = HQ.GetLevelMusicVolume(); 
		GoToScene();
	}

    /// <summary>
    /// Coroutine that plays the intro movie full screen, waits for two end-of-frame points, then
    /// enters the scene.
    /// </summary>
    IEnumerator VideoPlayer()
    {  
    	Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

        GoToScene();
    }

    public static void RePlayVideo() {
        Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
    }

    /// <summary>
    /// Hands over to the loaded scene: destroys the persistent menu, clears the static instance,
    /// restores the time scale and re-shows the UI manager that WaitForInput hid.
    /// </summary>
    void GoToScene() {
        BackButtonMenager.dialogBoxOnScreen = false;
        HQ.SetLevelMusicVolume(musicVolume);
        asyncOperation = null;
        Destroy(gameObject);
        persistentInstance = null;
        Time.timeScale = 1;
        if (HQ.center.uiManager != null) {
            HQ.center.uiManager.gameObject.SetActive(true);

        }
        
    }

    /// <summary>
    /// Replaces the battle loadout with one level-1 default tutorial floor plus every power whose
    /// definition is a hero power, each at its current level.
    /// </summary>
    void preSelectForBattle() {
        HQ.center.playerState.battleFloors.Clear();
        HQ.center.playerState.battlePowers.Clear();
        BattleFloor battleFloor;
        battleFloor = new BattleFloor();
        battleFloor.kind = TutorialFloor.defaultFloor;
        battleFloor.level = 1;
        HQ.center.playerState.battleFloors.Add(battleFloor);
        foreach (KeyValuePair<int, ShopItemState> itemKeyPair in HQ.center.mapState.powerItemStates) {
            ShopItemState state = itemKeyPair.Value;
            if (state.definition.kind == (int)PowerSheet.Kind.HERO_POWER) {
                BattlePower battlePower = new BattlePower();
                battlePower.kind = (PowerSheet.Kind)state.definition.kind;
                battlePower.level = state.currentLevel;
                HQ.center.playerState.battlePowers.Add(battlePower);
            }
        }
    }

    void SetMainText(string text)
    {
        tapToPlay.text = text;
        tapToPlayShadow.text = text;
    }
}
