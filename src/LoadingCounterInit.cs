/*
 * Shows a loading percentage in the first scene and survives scene loads, so MainMenu can read the
 * static loadingCounter and then destroy this object. Every 0.2 s the counter rises by 1, up to a
 * cap of 99. The first tick only swaps the big label for the counter and tip, and a random tip
 * appears whenever the count is a multiple of 7.
 */
using UnityEngine;

public class LoadingCounterInit : MonoBehaviour {
	
	public static int loadingCounter = 0;
	private double time;
	
	private float incrementTime = 0.2f;
	private float incrementBy = 1;

	public TextMesh loadingCounterText;
	public TextMesh loadingCounterShadow;

	public TextMesh loadingTip;
	public TextMesh loadingTipShadow;

	public GameObject bigLoadingLabel;

	public string[] tips;
	
	string counterText = string.Empty;

	void Start () {
		DontDestroyOnLoad (gameObject);
	}

	
	
	void Update ()
	{
		time += Time.deltaTime;

		// The loop catches up on long frames: a 0.5 s frame gives two ticks and carries 0.1 s
		// over.
		while (time > incrementTime) {
			time -= incrementTime;
			if (loadingCounter == 0)
			{
				bigLoadingLabel.SetActive(false);
				loadingCounterText.gameObject.SetActive(true);
				loadingTip.gameObject.SetActive(true);
				loadingCounter += (int)incrementBy;
			}
			else
			{
				loadingCounter = Mathf.Min(loadingCounter + (int)incrementBy, 99);
				counterText = loadingCounter + "%";
				loadingCounterText.text = counterText;
				loadingCounterShadow.text = counterText;

				if (loadingCounter % 7 == 0)
				{
					int r = UnityEngine.Random.Range(0, tips.Length);
					string tip = tips[r];
					loadingTip.text = tip;
					loadingTipShadow.text = tip;
				}
			}

		}

	}
}
