/*
 * Shows a tutorial princess with a speech bubble that slides in and out on a TweenPosition, driven
 * through static Show and Hide calls on one shared instance. Show picks which picture, bubble and
 * help lines appear for the requested ShowingState, sets the text, and restarts the slide-in only
 * if the bubble is hidden or leaving. An optional stay time counts down in Update and then
 * dismisses the bubble through TappedTemp. PositionTweenFinished moves the AnimationState on when
 * a slide ends.
 */
using UnityEngine;

public class PrincessBubble : MonoBehaviour
{
    /// <summary>
    /// Show sets MOVING_IN; PositionTweenFinished then turns MOVING_IN into SHOWN and MOVING_AWAY
    /// into HIDDEN.
    /// </summary>
    public enum AnimationState
    {
        HIDDEN,
        MOVING_IN,
        SHOWN,
        MOVING_AWAY
    }

    public enum ShowingState
    {
        NORMAL,
        DISTRESSED,
        HELP
    }

    public TweenPosition positionTween;

    public GameObject fullScreenClicker;

    public GameObject tutorialControl;

    public GameObject curveLineHelp;

    public GameObject curveLineHelpDown;

    public UISprite speechBubble;

    public UILabel speechBubbleLabel;

    public UISprite speechBubbleHelp;

    public UILabel label;

    public UILabel labelHelp;

    /// <summary>
    /// The instance registered in Awake and cleared in OnDestroy. Show and Hide dereference it
    /// directly, so they can be called only while an instance exists.
    /// </summary>
    private static PrincessBubble shared = null;

    /// <summary>
    /// The mode passed to the previous Show; leaving HELP for another mode restarts the tutorial's
    /// tower-health check.
    /// </summary>
    private ShowingState previusShowingState;

    private AnimationState state;

    /// <summary>
    /// Seconds until automatic dismissal; a value of 0 or less means none.
    /// </summary>
    private float timer = -1f;

    /// <summary>
    /// Hides every picture, bubble and help line and deactivates the object, so nothing appears
    /// until the first Show.
    /// </summary>
    private void Awake()
    {
        shared = this;
        TutorialControl control = shared.tutorialControl.GetComponent<TutorialControl>();
        control.princessNormalPicture.gameObject.SetActive(false);
        control.princessDistressedPicture.gameObject.SetActive(false);
        shared.speechBubble.gameObject.SetActive(false);
        shared.speechBubbleLabel.gameObject.SetActive(false);
        shared.speechBubbleHelp.gameObject.SetActive(false);
        shared.curveLineHelp.gameObject.SetActive(false);
        shared.curveLineHelpDown.gameObject.SetActive(false);
        base.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        shared = null;
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (timer > 0f)
        {
            // RealTime.deltaTime is NGUI's unscaled frame time, so the countdown keeps running
            // when the game's time scale is changed.
            timer -= RealTime.deltaTime;
            if (timer <= 0f)
            {
                timer = -1f;
                TappedTemp();
            }
        }
    }

    public void Tapped()
    {
    }

    /// <summary>
    /// Slides the bubble back out and raises princessBubbleWillMoveAway; Hide does neither of these
    /// on its own.
    /// </summary>
    public void TappedTemp()
    {
        positionTween.PlayReverse();
        state = AnimationState.MOVING_AWAY;
        EventManager.manager.princessBubbleWillMoveAway();
    }

    public void PositionTweenFinished()
    {
        if (state == AnimationState.MOVING_IN)
        {
            state = AnimationState.SHOWN;
        }
        else if (state == AnimationState.MOVING_AWAY)
        {
            state = AnimationState.HIDDEN;
            base.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// stayTime -1 (the default) keeps the bubble up until Hide or TappedTemp.
    /// </summary>
    public static void Show(string text, ShowingState showingState = ShowingState.NORMAL, bool fullScreenClick = false, float stayTime = -1f)
    {
        TutorialControl control = shared.tutorialControl.GetComponent<TutorialControl>();
        switch (showingState)
        {
            case ShowingState.NORMAL:
                control.princessNormalPicture.gameObject.SetActive(true);
                shared.speechBubble.gameObject.SetActive(true);
                shared.speechBubbleLabel.gameObject.SetActive(true);
                control.princessDistressedPicture.gameObject.SetActive(false);
                shared.speechBubbleHelp.gameObject.SetActive(false);
                shared.curveLineHelp.gameObject.SetActive(false);
                shared.curveLineHelpDown.gameObject.SetActive(false);
                // Coming back from HELP, the tutorial control records the base's current health
                // and resumes checking tower health.
                if (shared.previusShowingState == ShowingState.HELP)
                {
                    control.currentHealth = Game.manager.theBase.traits.health;
                    control.checkTowerHealth = true;
                }
                break;
            case ShowingState.DISTRESSED:
                control.princessDistressedPicture.gameObject.SetActive(true);
                shared.speechBubble.gameObject.SetActive(true);
                shared.speechBubbleLabel.gameObject.SetActive(true);
                control.princessNormalPicture.gameObject.SetActive(false);
                shared.speechBubbleHelp.gameObject.SetActive(false);
                shared.curveLineHelp.gameObject.SetActive(false);
                shared.curveLineHelpDown.gameObject.SetActive(false);
                if (shared.previusShowingState == ShowingState.HELP)
                {
                    control.currentHealth = Game.manager.theBase.traits.health;
                    control.checkTowerHealth = true;
                }
                break;
            // HELP shows the distressed picture with the help bubble and upward curve line, and
            // hides the normal bubble and its label.
            case ShowingState.HELP:
                control.princessDistressedPicture.gameObject.SetActive(true);
                shared.speechBubbleHelp.gameObject.SetActive(true);
                shared.curveLineHelp.gameObject.SetActive(true);
                shared.curveLineHelpDown.gameObject.SetActive(false);
                control.princessNormalPicture.gameObject.SetActive(false);
                shared.speechBubble.gameObject.SetActive(false);
                shared.speechBubbleLabel.gameObject.SetActive(false);
                break;
        }
        shared.timer = stayTime;
        shared.gameObject.SetActive(true);
        shared.label.text = text;
        shared.speechBubble.UpdateAnchors();
        // While already moving in or shown, only the content changes; the slide is not restarted.
        if (shared.state == AnimationState.MOVING_AWAY || shared.state == AnimationState.HIDDEN)
        {
            shared.positionTween.enabled = true;
            // The slide ends at a fixed y of 160 and an x that depends on the screen aspect ratio.
            shared.positionTween.to = new Vector3(calculatePrincessX(), 160f, 0f);
            shared.positionTween.ResetToBeginning();
            shared.positionTween.PlayForward();
            if (!shared.gameObject.activeSelf)
            {
                shared.gameObject.SetActive(true);
            }
        }
        shared.state = AnimationState.MOVING_IN;
        shared.previusShowingState = showingState;
    }

    public static void Hide()
    {
        if (shared.state == AnimationState.MOVING_IN || shared.state == AnimationState.SHOWN)
        {
            shared.positionTween.enabled = true;
            shared.positionTween.PlayReverse();
        }
        shared.state = AnimationState.MOVING_AWAY;
    }

    /// <summary>
    /// Linear in aspect ratio. An aspect of 0.75 gives 228; an aspect of 4/3 gives 228 + 0.5833 *
    /// 68 / 0.1875 ≈ 439.6.
    /// </summary>
    private static float calculatePrincessX()
    {
        float aspect = (float)Screen.width / (float)Screen.height;
        float aspectDiff = 0.75f - aspect;
        return 228f - aspectDiff * 68f / 0.1875f;
    }
}
