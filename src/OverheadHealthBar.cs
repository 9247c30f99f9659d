/*
 * Setup records the bar's full x scale and stops any blinking. Show scales the bar to a 0 to 1
 * fraction of that width. While blinking, Update switches the renderer on or off every
 * blinkInterval seconds.
 */
using UnityEngine;

// the bar over a character: its width is the health left; it blinks when asked
public class OverheadHealthBar : MonoBehaviour
{
	public MeshRenderer barRenderer;
	public float blinkInterval = 0.2f;

	float fullWidth;
	bool blinking;
	float blinkTimer;

	public void Setup()
	{
		// A fullWidth of zero means no width is recorded yet, so later Setup calls keep the first
		// width instead of a shrunken one.
		if (fullWidth == 0)
			fullWidth = barRenderer.transform.localScale.x;
		blinking = false;
		barRenderer.enabled = true;
	}

	public void Show(float amount, bool blink = false)
	{
		Transform bar = barRenderer.transform;
		Vector3 scale = bar.localScale;
		// For example, amount 0.25 with a full width of 2 gives 0.5, and amounts outside 0 to 1
		// are clamped.
		scale.x = fullWidth * Mathf.Clamp01(amount);
		bar.localScale = scale;
		blinking = blink;
		if (!blink)
			barRenderer.enabled = true;
	}

	void Update()
	{
		if (!blinking)
			return;
		blinkTimer -= Time.deltaTime;
		if (blinkTimer <= 0)
		{
			blinkTimer = blinkInterval;
			barRenderer.enabled = !barRenderer.enabled;
		}
	}
}
