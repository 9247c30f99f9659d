/*
 * Shows one speech bubble at a time through a scale tween, using the instance registered in Awake.
 * Show starts the grow animation, and ScaleTweenFinished moves the state to SHOWN and reveals the
 * stored text, or, after Hide, moves it to HIDDEN and deactivates the object. A positive stay time
 * hides the bubble automatically; Tapped hides it only when Show was called with fullScreenClick.
 */
using UnityEngine;

public class TowerBubble : MonoBehaviour 
{	
	[HideInInspector]
	public static TowerBubble towerBubble = null;
	
	public UILabel label;
	public TweenScale scaleTween;
	public UISprite speakerPointer;
	public UISprite speechBubble;
	
	public enum State { HIDDEN = 0, ANIMATING_IN, SHOWN, ANIMATING_OUT }
	
	private State state = State.HIDDEN;
	/// <summary>
	/// Seconds left before the bubble hides itself; zero or below turns this off. It counts down
	/// with RealTime.deltaTime.
	/// </summary>
	private float timer = -1f;
	private bool fullScreenClick;
	
	string text;
	
	void Awake()
	{
		towerBubble = this;
		// Starts inactive; Show activates it.
		gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		towerBubble = null;
	}
	
	void Start()
	{
		speakerPointer.gameObject.SetActive(false);
		label.gameObject.SetActive(false);
		
	}
	
	void Update()
	{
		if(timer > 0f)
		{
			timer -= RealTime.deltaTime;
			
			if(timer <= 0f)
			{
				timer = -1f;
				Hide();
			}
		}
		
	}
	
	public void Tapped()
	{
		if(!fullScreenClick)
			return;
		
		if(towerBubble.state != State.ANIMATING_OUT)
			Hide();
	}
	
	public void ScaleTweenFinished()
	{
		if(state == State.ANIMATING_IN)
		{
			state = State.SHOWN;
			speakerPointer.gameObject.SetActive(true);
			label.gameObject.SetActive(true);
			// The stored text appears only once the grow animation has finished.
			label.text = text;
		}
		else if(state == State.ANIMATING_OUT)
		{
			state = State.HIDDEN;
			gameObject.SetActive(false);
		}
	}
	
	public static void Show(string text, bool fullScreenClick=false, float stayTime = -1f)
	{
		towerBubble.gameObject.SetActive(true);
		towerBubble.speechBubble.gameObject.SetActive(true);
		towerBubble.label.text = string.Empty;
		towerBubble.label.gameObject.SetActive(false);
		towerBubble.text = text;
		towerBubble.scaleTween.enabled = true;
		towerBubble.scaleTween.PlayForward();
		towerBubble.scaleTween.ResetToBeginning();
		towerBubble.state = State.ANIMATING_IN;
		towerBubble.timer = stayTime;
		towerBubble.fullScreenClick = fullScreenClick;
	}
	
	public static void Hide()
	{
		towerBubble.scaleTween.enabled = true;
		towerBubble.scaleTween.PlayReverse();
		towerBubble.label.gameObject.SetActive(false);
		towerBubble.speakerPointer.gameObject.SetActive(false);
		towerBubble.state = State.ANIMATING_OUT;
	}
	
	/// <summary>
	/// Also true while the bubble is animating out, unlike IsOnScreen.
	/// </summary>
	public static bool IsShown()
	{
		return towerBubble.gameObject.activeSelf;
	}
	
	public static bool IsOnScreen()
	{
		if(towerBubble.state == State.ANIMATING_IN || towerBubble.state == State.SHOWN)
			return true;
		
		return false;
	}
}
