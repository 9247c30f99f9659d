/*
 * Each frame, an Escape press fires the shared back-button event unless waitOnLoadingGoldenGate is
 * set, handleBackButton is off, the main menu's persistent instance exists, or nothing is
 * subscribed.
 */
using UnityEngine;

public class BackButtonMenager : MonoBehaviour
{
	public static bool handleBackButton = true;
	public static bool dialogBoxOnScreen;
	public static bool reviveScreenIsOn;
	public static bool waitOnLoadingGoldenGate;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && handleBackButton && !waitOnLoadingGoldenGate
			&& MainMenu.persistentInstance == null
			&& EventManager.manager.onBackButtonClick != null)
			EventManager.manager.onBackButtonClick();
	}
}
