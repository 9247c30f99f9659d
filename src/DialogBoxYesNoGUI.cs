/*
 * Keeps a single dialog box in a static field. Opening a new one first closes any box already
 * open, then spawns the prefab under the NGUI root and shows either the OK button or the Yes and
 * No pair. Every button and the back-button event lead to CloseDialogBox, which unsubscribes,
 * clears the on-screen flag and destroys the box.
 */
using UnityEngine;

// a message box over the UI: an OK button, or Yes and No; any of them closes it
public class DialogBoxYesNoGUI : MonoBehaviour
{
	public UILabel messageLabel;
	public GameObject okButton;
	public GameObject yesButton;
	public GameObject noButton;

	static GameObject dialogBox = null;

	public static void OpenDialogBoxPanel(string message, bool yesNo)
	{
		CloseDialogBox();
		dialogBox = Instantiate(Resources.Load("Prefabs/DialogBoxYesNo") as GameObject) as GameObject;
		dialogBox.name = "DialogBoxYesNo";
		dialogBox.transform.parent = RealMoneyShop.GetUIRootNGUI();
		dialogBox.transform.localScale = RealMoneyShop.GetUIRootNGUI().localScale;
		dialogBox.transform.localPosition = Vector3.zero;

		DialogBoxYesNoGUI gui = dialogBox.GetComponent<DialogBoxYesNoGUI>();
		gui.messageLabel.text = message;
		gui.okButton.SetActive(!yesNo);
		gui.yesButton.SetActive(yesNo);
		gui.noButton.SetActive(yesNo);
		UIEventListener.Get(gui.okButton).onClick = gui.onButtonClick;
		UIEventListener.Get(gui.yesButton).onClick = gui.onButtonClick;
		UIEventListener.Get(gui.noButton).onClick = gui.onButtonClick;

		BackButtonMenager.dialogBoxOnScreen = true;
		EventManager.manager.onBackButtonClick += CloseDialogBox;
	}

	void onButtonClick(GameObject button)
	{
		AudioController.Play("button");
		CloseDialogBox();
	}

	static void CloseDialogBox()
	{
		// Returning early when nothing is open keeps a repeated call from touching the event and
		// the flag again.
		if (dialogBox == null) return;
		EventManager.manager.onBackButtonClick -= CloseDialogBox;
		BackButtonMenager.dialogBoxOnScreen = false;
		Destroy(dialogBox);
		dialogBox = null;
	}
}
