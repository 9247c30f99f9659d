using UnityEngine;

public class PrincessBubble : MonoBehaviour
{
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

    private static PrincessBubble shared = null;

    private ShowingState previusShowingState;

    private AnimationState state;

    private float timer = -1f;

    private void Awake()
    {
        shared = this;
        TutorialControl component = shared.tutorialControl.GetComponent<TutorialControl>();
        component.princessNormalPicture.gameObject.SetActive(false);
        component.princessDistressedPicture.gameObject.SetActive(false);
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

    public static void Show(string text, ShowingState showingState = ShowingState.NORMAL, bool fullScreenClick = false, float stayTime = -1f)
    {
        TutorialControl component = shared.tutorialControl.GetComponent<TutorialControl>();
        switch (showingState)
        {
            case ShowingState.NORMAL:
                component.princessNormalPicture.gameObject.SetActive(true);
                shared.speechBubble.gameObject.SetActive(true);
                shared.speechBubbleLabel.gameObject.SetActive(true);
                component.princessDistressedPicture.gameObject.SetActive(false);
                shared.speechBubbleHelp.gameObject.SetActive(false);
                shared.curveLineHelp.gameObject.SetActive(false);
                shared.curveLineHelpDown.gameObject.SetActive(false);
                if (shared.previusShowingState == ShowingState.HELP)
                {
                    component.currentHealth = Game.manager.theBase.traits.health;
                    component.checkTowerHealth = true;
                }
                break;
            case ShowingState.DISTRESSED:
                component.princessDistressedPicture.gameObject.SetActive(true);
                shared.speechBubble.gameObject.SetActive(true);
                shared.speechBubbleLabel.gameObject.SetActive(true);
                component.princessNormalPicture.gameObject.SetActive(false);
                shared.speechBubbleHelp.gameObject.SetActive(false);
                shared.curveLineHelp.gameObject.SetActive(false);
                shared.curveLineHelpDown.gameObject.SetActive(false);
                if (shared.previusShowingState == ShowingState.HELP)
                {
                    component.currentHealth = Game.manager.theBase.traits.health;
                    component.checkTowerHealth = true;
                }
                break;
            case ShowingState.HELP:
                component.princessDistressedPicture.gameObject.SetActive(true);
                shared.speechBubbleHelp.gameObject.SetActive(true);
                shared.curveLineHelp.gameObject.SetActive(true);
                shared.curveLineHelpDown.gameObject.SetActive(false);
                component.princessNormalPicture.gameObject.SetActive(false);
                shared.speechBubble.gameObject.SetActive(false);
                shared.speechBubbleLabel.gameObject.SetActive(false);
                break;
        }
        shared.timer = stayTime;
        shared.gameObject.SetActive(true);
        shared.label.text = text;
        shared.speechBubble.UpdateAnchors();
        if (shared.state == AnimationState.MOVING_AWAY || shared.state == AnimationState.HIDDEN)
        {
            shared.positionTween.enabled = true;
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

    private static float calculatePrincessX()
    {
        float num = (float)Screen.width / (float)Screen.height;
        float num2 = 0.75f - num;
        return 228f - num2 * 68f / 0.1875f;
    }
}
