/*
 * Keeps at most one popup alive, held in a static field, and slides it in with its tween at the
 * end of the frame after Start. Either button slides it back out, and both report to analytics;
 * the connect button also starts the login. Only when the reverse tween finishes does the popup
 * destroy itself and clear the static field, which lets a later call open it again.
 */
using System.Collections;
using UnityEngine;

// asks a player who is not logged in to connect to Facebook, after set islands (as the rate-us popup does)
public class ConnectToFBGUI : MonoBehaviour
{
	public TweenPosition movePanel;
	public GameObject connectButton;
	public GameObject closeButton;

	static GameObject connectToFB = null;
	/// <summary>
	/// Lets the tween's finish callback tell the two plays apart: the opening play leaves this
	/// false, so only the closing play destroys the popup.
	/// </summary>
	bool closing;

	public static void OpenConnectToFB()
	{
		int num = HQ.center.islandNumberOnTheBanner;
		// Only islands 5 and 15 pass this check; island 6, for example, returns here.
		if (connectToFB != null || HQ.center.socialNetwork.IsLoggedIn || (num != 5 && num != 15)) return;

		SendGAEvents.instanc.FbPopUp("shown");
		connectToFB = Instantiate(Resources.Load("Prefabs/ConnectToFB") as GameObject) as GameObject;
		connectToFB.name = "ConnectToFB";
		connectToFB.transform.parent = RealMoneyShop.GetUIRootNGUI();
		connectToFB.transform.localScale = RealMoneyShop.GetUIRootNGUI().localScale;
		connectToFB.transform.localPosition = new Vector3(0, -660, 0);
	}

	void Start()
	{
		UIEventListener.Get(connectButton).onClick = onConnectClick;
		UIEventListener.Get(closeButton).onClick = onCloseClick;
		movePanel.onFinished.Add(new EventDelegate(onTweenFinished));
		StartCoroutine(WaitFrameToOpen());
	}

	IEnumerator WaitFrameToOpen()
	{
		yield return new WaitForEndOfFrame();
		movePanel.PlayForward();
	}

	void onConnectClick(GameObject button)
	{
		AudioController.Play("button");
		SendGAEvents.instanc.FbPopUp("connect");
		HQ.center.socialNetwork.Login();
		close();
	}

	void onCloseClick(GameObject button)
	{
		AudioController.Play("button");
		SendGAEvents.instanc.FbPopUp("close");
		close();
	}

	void close()
	{
		closing = true;
		movePanel.PlayReverse();
	}

	void onTweenFinished()
	{
		if (!closing) return;
		Destroy(gameObject);
		connectToFB = null;
	}
}
