using UnityEngine;

public class BattleLoadPanelGUI : MonoBehaviour {
	bool loadingStarted = false;
	bool loadingEnded = false;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// The first frame only sets the flag so the panel is drawn before the blocking load. The
		// third frame resets the flags and hides the panel.
		if (!loadingStarted)
		{
			loadingStarted = true;
		}
		else if (!loadingEnded)
		{
			Resources.UnloadUnusedAssets();
			LevelLoader.LoadLevel(true);
			loadingEnded = true;
		}
		else
		{
			loadingStarted = false;
			loadingEnded = false;
			gameObject.SetActive(false);
		}
		
	}
}
