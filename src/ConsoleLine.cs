/*
 * The most recently awakened instance becomes the shared line. Show replaces its text, and Update
 * clears it once the given seconds have passed. A time of zero or less leaves the text up until
 * the next Show.
 */
using UnityEngine;

// one line of debug text on screen
public class ConsoleLine : MonoBehaviour
{
	public static ConsoleLine line;

	public UILabel label;
	float timeLeft;

	void Awake()
	{
		line = this;
	}

	public void Show(string text, float time)
	{
		label.text = text;
		timeLeft = time;
	}

	void Update()
	{
		if (timeLeft > 0)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0)
				label.text = string.Empty;
		}
	}
}
