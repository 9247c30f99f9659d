using UnityEngine;

// the credits page opened from the settings; the back button or its close button hides it
public class Credits : MonoBehaviour
{
	public void Show()
	{
		AudioController.Play("button");
		gameObject.SetActive(true);
		EventManager.manager.onBackButtonClick += Hide;
	}

	public void Hide()
	{
		EventManager.manager.onBackButtonClick -= Hide;
		gameObject.SetActive(false);
	}
}
