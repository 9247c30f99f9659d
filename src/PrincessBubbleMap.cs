/*
 * A map-screen princess with a speech bubble that slides in and out on a TweenPosition through
 * static Show and Hide calls on one shared instance. Show sets the text, anchors the princess
 * widget one half screen width to the left of this object, restarts the slide from its start and
 * turns on the click blockers. Hide reverses the slide and turns the blockers off. A positive stay
 * time makes Update dismiss the bubble through TappedTemp.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrincessBubbleMap : MonoBehaviour
{
    public enum State
    {
        IDLE,
        MOVING_IN,
        MOVING_AWAY
    }

    public TweenPosition positionTween;

    public UILabel label;

    public GameObject tutorialControl;

    public UIWidget princessBubbleMapWidget;

    public UIWidget princessSizeAndPositionWidget;

    public UIWidget bottomPosition;

    public UIWidget topPosition;

    public UISprite speechBubble;

    public UISprite princessPicture;

    public UIWidget edgeOffset;

    public UIWidget screenHalfWidthMeasure;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Show and Hide dereference it, while IsShown checks it
    /// for null first.
    /// </summary>
    private static PrincessBubbleMap shared = null;

    private State state;

    private bool startingASlide;

    private int ticksPassedSinceSlideStart;

    /// <summary>
    /// Seconds until automatic dismissal; a value of 0 or less means none.
    /// </summary>
    private float timer = -1f;

    /// <summary>
    /// Objects switched on while the bubble is showing and off again by Hide.
    /// </summary>
    public List<GameObject> clickBlockers = new List<GameObject>();

    private Vector3 resetPosition = default(Vector3);

    private void Awake()
    {
        shared = this;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        shared = null;
    }

    private void Start()
    {
        speechBubble.gameObject.SetActive(true);
        GetComponent<UIWidget>().leftAnchor.target = null;
    }

    /// <summary>
    /// Detaches the vertical anchors so the manual position is not overwritten, moves the bubble to
    /// topPosition, and zeroes the princess widget's local y.
    /// </summary>
    public void switchHeightforBattlescreenTutorial()
    {
        princessSizeAndPositionWidget.bottomAnchor.target = null;
        princessSizeAndPositionWidget.topAnchor.target = null;
        princessSizeAndPositionWidget.UpdateAnchors();
        princessBubbleMapWidget.transform.localPosition = topPosition.transform.localPosition;
        Vector3 localPosition = new Vector3(princessSizeAndPositionWidget.transform.localPosition.x, 0f, princessSizeAndPositionWidget.transform.localPosition.z);
        princessSizeAndPositionWidget.transform.localPosition = localPosition;
    }

    private void Update()
    {
        if (timer > 0f)
        {
            timer -= RealTime.deltaTime;
            if (timer <= 0f)
            {
                timer = -1f;
                TappedTemp();
            }
        }
        if (startingASlide)
        {
        }
    }

    public void Tapped()
    {
    }

    /// <summary>
    /// Reverses the slide and raises princessBubbleWillMoveAway.
    /// </summary>
    public void TappedTemp()
    {
        positionTween.PlayReverse();
        state = State.MOVING_AWAY;
        EventManager.manager.princessBubbleWillMoveAway();
    }

    /// <summary>
    /// Both slide endings return to IDLE. Only the slide-out deactivates the object; the slide-in
    /// makes the speech bubble visible.
    /// </summary>
    public void PositionTweenFinished()
    {
        if (state == State.MOVING_IN)
        {
            state = State.IDLE;
            speechBubble.gameObject.SetActive(true);
        }
        else if (state == State.MOVING_AWAY)
        {
            state = State.IDLE;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike PrincessBubble.Show, this always restarts the slide from the beginning, even if the
    /// bubble is already up.
    /// </summary>
    public static void Show(string text, bool fullScreenClick = false, float stayTime = -1f)
    {
        shared.timer = stayTime;
        shared.gameObject.SetActive(true);
        shared.label.text = text;
        shared.label.UpdateAnchors();
        shared.speechBubble.UpdateAnchors();
        shared.princessSizeAndPositionWidget.leftAnchor.target = shared.transform;
        // A negative absolute offset equal to the measured half screen width places the princess
        // widget's left edge that far left of this object.
        shared.princessSizeAndPositionWidget.leftAnchor.absolute = -shared.screenHalfWidthMeasure.width;
        shared.positionTween.enabled = true;
        shared.positionTween.ResetToBeginning();
        shared.positionTween.PlayForward();
        shared.state = State.MOVING_IN;
        foreach (GameObject clickBlocker in shared.clickBlockers)
        {
            clickBlocker.SetActive(true);
        }
        shared.startingASlide = true;
        shared.ticksPassedSinceSlideStart = 0;
    }

    public static void Hide()
    {
        shared.positionTween.enabled = true;
        shared.positionTween.PlayReverse();
        shared.state = State.MOVING_AWAY;
        foreach (GameObject clickBlocker in shared.clickBlockers)
        {
            clickBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Unity's overloaded null check also treats a destroyed GameObject as null.
    /// </summary>
    public static bool IsShown()
    {
        if (shared == null)
        {
            return false;
        }
        if (shared.gameObject == null)
        {
            return false;
        }
        return shared.gameObject.activeSelf;
    }

    /// <summary>
    /// Uses the same formula as PrincessBubble: an aspect of 0.75 gives 228, and narrower screens
    /// give smaller values.
    /// </summary>
    private static float calculatePrincessX()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        float aspectDifference = 0.75f - aspectRatio;
        return 228f - aspectDifference * 68f / 0.1875f;
    }
}
