/*
 * Animates a sparkle sprite over a button: its scale and rotation tweens play together. When the
 * scale tween finishes, both restart with a shared random delay and a new random position inside
 * the button's bounds.
 */
using UnityEngine;

public class SparklingButtonGUI : MonoBehaviour {

	private UISprite sparkle;
	private TweenScale scaleTween;
	private TweenRotation rotationTween;
	private Bounds bounds;
	private UISprite buttonSprite;


	// Use this for initialization
	void Start () {

		buttonSprite = gameObject.transform.GetComponent<UISprite>();
		bounds = buttonSprite.CalculateBounds(gameObject.transform);
		Transform sparkleTransform = gameObject.transform.FindChild("Sparkle");
		// Without a Sparkle child the tween and sparkle fields stay null, and the other methods
		// use them.
		if (sparkleTransform == null ) return;
		sparkle = sparkleTransform.GetComponent<UISprite>();

		
		scaleTween = sparkle.transform.GetComponent<TweenScale>();
		rotationTween = sparkle.transform.GetComponent<TweenRotation>();
		rotationTween.PlayForward();
		scaleTween.PlayForward();
		jumpToRandomPositionInsideButton();
	}
	
	private void jumpToRandomPositionInsideButton() {
		// Keeps the sparkle within 80% of the half-extents, so a button 100 wide gives x between
		// -40 and 40.
		Vector3 pos = new Vector3(Random.Range(-0.8f, 0.8f) * bounds.extents.x, Random.Range(-0.8f, 0.8f) * bounds.extents.y, 0);
		sparkle.transform.localPosition = pos;
	}
	
	public void hideOrShowSparkle(bool isLocked) {
		sparkle.gameObject.SetActive(!isLocked);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void onFinishScaleTween() {
		scaleTween.ResetToBeginning();
		rotationTween.ResetToBeginning();
		// Both tweens share one delay of 0 to 0.5 seconds so they stay in step.
		scaleTween.delay = Random.Range(0, 0.5f);
		rotationTween.delay = scaleTween.delay;
		jumpToRandomPositionInsideButton();
		scaleTween.PlayForward();
		rotationTween.PlayForward();
	}
}
