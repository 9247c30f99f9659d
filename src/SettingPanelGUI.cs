/*
 * Builds and runs the settings pop-up. The static OpenSettingPanel loads the prefab from
 * Resources, parents it under the shop's NGUI root and stretches its anchors over that root, while
 * the static settingPanel field keeps a second copy from opening and the back button closes it.
 * Instance methods handle the buttons for music and effects volume, FB and GP sign-in, restoring
 * purchases, credits, links, and restarting the game after a confirm panel. Start sets the toggle
 * sprites and connect buttons from the current volumes and sign-in state.
 */
using UnityEngine;

public class SettingPanelGUI : MonoBehaviour {
    /// <summary>
    /// Only used by the call that instantiates it, since each opening loads the prefab again.
    /// </summary>
    private static GameObject settingPrefab = null;
    /// <summary>
    /// Guards against opening a second panel, and both close paths reset it to null.
    /// </summary>
    public static GameObject settingPanel;

    public GameObject sound;
    public GameObject sfx;
    public GameObject faceBook;
    public GameObject tutorial;
    public GameObject restorePurchases;
    public GameObject buildVer;
    public GameObject confirmPanle;
    public GameObject gplusButton;
    public UIButton connectToFB;
    public UIButton connectToGP;
    public GameObject fbCheckmark;
    public GameObject gpCheckmark;
    public GameObject twoOptionsInFirstRow;
    public GameObject threeOptionsInFirstRow;
    public UILabel connectTitleLabel;
    public UILabel connectTextLabel;

    UISprite soundToggle;
    UISprite sfxToggle;

    bool soundState;
    bool sfxState;

    public static void OpenSettingPanel()
    {
        if (settingPanel == null)
        {
            // Subscribed once per opening and removed again by each closing path, so the handler
            // does not pile up.
            EventManager.manager.onBackButtonClick += CloseSetingPanel;
            settingPrefab = Resources.Load("Prefabs/SettingPanel") as GameObject;
            settingPanel = Instantiate(settingPrefab) as GameObject;
            settingPanel.name = "SettingPanel";
            settingPanel.transform.parent = RealMoneyShop.GetUIRootNGUI();
            settingPanel.transform.localScale = RealMoneyShop.GetUIRootNGUI().localScale;
            settingPanel.transform.localPosition = Vector3.zero;
            SettingPanelGUI settingScript = settingPanel.GetComponent<SettingPanelGUI>();
            UIPanel uIPanelComponent = settingPanel.gameObject.GetComponent<UIPanel>();
            GameObject popUpContainer = RealMoneyShop.GetUIRootNGUI().gameObject;
            // Relative 0 on left and bottom and 1 on right and top pin the panel's edges to the
            // root's edges, so it covers the whole root.
            uIPanelComponent.SetAnchor(popUpContainer);
            uIPanelComponent.leftAnchor.target = popUpContainer.transform;
            uIPanelComponent.leftAnchor.relative = 0f;
            uIPanelComponent.rightAnchor.target = popUpContainer.transform;
            uIPanelComponent.rightAnchor.relative = 1f;
            uIPanelComponent.bottomAnchor.target = popUpContainer.transform;
            uIPanelComponent.bottomAnchor.relative = 0f;
            uIPanelComponent.topAnchor.target = popUpContainer.transform;
            uIPanelComponent.topAnchor.relative = 1f;
            uIPanelComponent.UpdateAnchors();
            // The prefab layout is switched to the two-option first row, with the GP connect
            // button shown.
            settingScript.threeOptionsInFirstRow.SetActive(false);
            settingScript.twoOptionsInFirstRow.SetActive(true);
            settingScript.connectToGP.gameObject.SetActive(true);
        }
    }

    public static void CloseSetingPanel()
    {
        if (settingPanel != null)
        {
            EventManager.manager.onBackButtonClick -= CloseSetingPanel;
            AudioController.Play("button");
            Destroy(settingPanel);
            settingPanel = null;
        }
    }

    void Start()
    {
        confirmPanle.SetActive(false);

        buildVer.GetComponent<UILabel>().text = "1.1.49";

        sfxToggle = sfx.GetComponent<UISprite>();
        soundToggle = sound.GetComponent<UISprite>();
        // Music drives sound_on/off and effects drive mute_on/off, and any volume above zero
        // counts as on.
        soundToggle.spriteName = HQ.GetLevelMusicVolume() > 0 ? "sound_on" : "sound_off";
        sfxToggle.spriteName = HQ.GetLevelSFXVolume() > 0 ? "mute_on" : "mute_off";

        // A button is disabled and checked once its service is already signed in, so it cannot be
        // pressed again.
        if (HQ.center.socialService.IsAuthenticated)
        {
            connectToGP.isEnabled = false;
            gpCheckmark.SetActive(true);
        }
        else
        {
            connectToGP.isEnabled = true;
            gpCheckmark.SetActive(false);
        }

        if (HQ.center.socialNetwork.IsLoggedIn)
        {
            connectToFB.isEnabled = false;
            fbCheckmark.SetActive(true);
        }
        else
        {
            connectToFB.isEnabled = true;
            fbCheckmark.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes the sprite from the stored volume and reports whether music is on, so the click
    /// handler toggles from the real setting rather than from the sprite.
    /// </summary>
    bool TestSoundState()
    {
        soundToggle.spriteName = HQ.GetLevelMusicVolume() > 0 ? "sound_on" : "sound_off";
        return HQ.GetLevelMusicVolume() > 0 ? true : false;
    }

    bool TestSFXState()
    {
        sfxToggle.spriteName = HQ.GetLevelSFXVolume() > 0 ? "mute_on" : "mute_off";
        return HQ.GetLevelSFXVolume() > 0 ? true : false;
    }

    public void FBBUtton()
    {
        AudioController.Play("button");
        // The listener stays attached until a sync finds the user logged in or the panel is
        // destroyed, so a failed attempt leaves it waiting for the next sync.
        HQ.center.socialSyncCompletedSignal.AddListener(OnFBAuthenticate);
        HQ.center.socialNetwork.Login();
    }

    void OnDestroy()
    {
        HQ.center.socialSyncCompletedSignal.RemoveListener(OnFBAuthenticate);
    }

    void OnFBAuthenticate()
    {
        Debug.LogWarning("######## FB auth");

        if(HQ.center.socialNetwork.IsLoggedIn)
        {
            connectToFB.isEnabled = false;
            fbCheckmark.SetActive(true);
            HQ.center.socialSyncCompletedSignal.RemoveListener(OnFBAuthenticate);
        }
    }

    public void GPBUtton()
    {
        AudioController.Play("button");
        // AddOnce runs the handler for one signal only, so each press waits for a single result.
        HQ.center.authenticateSignal.AddOnce(OnGPAuthenticate);
        HQ.center.socialService.Authenticate();
    }

    public void onTutorialButtonClickHandler()
    {
        AudioController.Play("button");
        MainMenu.RePlayVideo();
    }

    public void onRestorePurchasesButtonClickHandler()
    {
        Debug.Log(" Restore Purchases Click! ");
    }

    public void onCloseButtonClickHandler()
    {
        EventManager.manager.onBackButtonClick -= CloseSetingPanel;
        AudioController.Play("button");
        // Destroys the panel's own object, which is the one settingPanel points to when the panel
        // was opened through OpenSettingPanel.
        Destroy(this.gameObject);
        settingPanel = null;
    }

    public void onSoundButtonClickHandler()
    {
        AudioController.Play("button");

        // Any volume above zero is turned off to 0, and zero is turned back on to full 1.0.
        if (!TestSoundState())
        {
            soundToggle.spriteName = "sound_on";
            HQ.SetLevelMusicVolume(1.0f);      
        }
        else
        {
            soundToggle.spriteName = "sound_off";
            HQ.SetLevelMusicVolume(0);   
        }  
    }

    public void onSFXButtonClickHandler()
    {
        AudioController.Play("button");

        if (!TestSFXState())
        {
            sfxToggle.spriteName = "mute_on";
            HQ.SetLevelSFXVolume(1.0f);     
        }
        else
        {
            sfxToggle.spriteName = "mute_off";
            HQ.SetLevelSFXVolume(0);
        }    
    }

    public void onYesClickHandler()
    {
        AudioController.Play("button");
        // Unsubscribed before the restart, which leaves by reloading the menu scene instead of
        // going through a close path.
        EventManager.manager.onBackButtonClick -= CloseSetingPanel;
        RestartGame();
    }

    public void onNoClickHandler()
    {
        AudioController.Play("button");
        confirmPanle.SetActive(false);
    }

    public void onRestartGameClickHandler()
    {
        AudioController.Play("button");
        confirmPanle.SetActive(true);
    }

    void OnGPAuthenticate(bool result, string text)
    {
        if (HQ.center.socialService.IsAuthenticated)
        {
            Debug.LogWarning("######## SP auth");
            connectToGP.isEnabled = false;
            gpCheckmark.SetActive(true);
            HQ.center.authenticateSignal.RemoveListener(OnGPAuthenticate);
        }
    }

    void RestartGame()
    {
        Debug.Log(" RESTART GAME!");
        // delete progress
        Sheets.ResetSaveGame();
  
        // Loads the menu scene after the save is reset, so it starts from fresh progress.
        Application.LoadLevel("menu");
    }

    public void onMoreGamesClickHandler()
    {
        AudioController.Play("button");
        TabTale.GameApplication.Instance.AppShelf.Show(TabTale.ApplicationLocation.MoreApps, true);
    }

    public void OpenCredits()
    {
        HQ.center.uiManager.credits.GetComponent<Credits>().Show();
    }

    public void OnFollowFBButtonClickHandler()
    {
        AudioController.Play("button");
        OpenLink("https://www.facebook.com/examplestudiogames");
    }

    public void OnFollowTwitterButtonClickHandler()
    {
        AudioController.Play("button");
        OpenLink("https://twitter.com/examplestudiogames");
    }

    public void OpenLink(string url)
    {
        Application.OpenURL(url);
    }

    public void OnRestoreButtonClickHandler()
    {
        AudioController.Play("button");
        InAppListener.Init();
        // The listener set-up and the restore flag come before the request, so both are in place
        // for any results it reports.
        RealMoneyShop.restoreItem=true;
        TabTale.GameApplication.Instance.BillingService.RestorePurchases();      
    }
}
