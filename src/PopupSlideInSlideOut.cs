using UnityEngine;

// slides a popup in from hiddenPosition to this object's position (Show) and back out (Hide), hiding it at the end
public class PopupSlideInSlideOut : MonoBehaviour
{
	public GameObject popup;
	public GameObject hiddenPosition;
	public float duration = 0.4f;

	TweenPosition tween;
	bool hiding;

	public void Show()
	{
		hiding = false;
		popup.SetActive(true);
		slide(hiddenPosition, gameObject);
	}

	public void Hide()
	{
		hiding = true;
		slide(gameObject, hiddenPosition);
	}

	void slide(GameObject from, GameObject to)
	{
		if (tween == null)
		{
			tween = popup.AddComponent<TweenPosition>();
			tween.onFinished.Add(new EventDelegate(slideFinished));
		}
		Transform parent = popup.transform.parent;
		tween.from = parent.InverseTransformPoint(from.transform.position);
		tween.to = parent.InverseTransformPoint(to.transform.position);
		tween.duration = duration;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	void slideFinished()
	{
		if (hiding) popup.SetActive(false);
	}
}
