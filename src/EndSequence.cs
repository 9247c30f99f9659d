/*
 * Runs the win and lose result screens as a state machine that Update advances one step per frame.
 * Win or Lose takes a snapshot of the currency, clears projectiles and the build pointer, and
 * blocks the back button. If the revive menu is still open, it first waits one second and then
 * closes it. Otherwise it hides the gameplay UI and counts down a starting delay. The screen then
 * plays its "start" animation, shows the play buttons, reveals gems and then coins on timers, and
 * slides in the top bar. An external call to FinishSequence ends the sequence, or on a win with an
 * unlocked item reverses the animation and moves to the unlock popup.
 */
using UnityEngine;

public class EndSequence : MonoBehaviour
{
	/// <summary>
	/// The usual win order is STARTING_DELAY, SEQUENCE, READY_FOR_GEMS, READY_FOR_COINS,
	/// FULLY_DISPLAYED, and then FinishSequence. The lose order follows the same pattern.
	/// </summary>
	public enum State
	{
		IDLE,
		
		WIN_SEQUENCE_STARTING_DELAY,
		WIN_SEQUENCE,
		WIN_SEQUENCE_READY_FOR_UNLOCKS,
		WIN_SEQUENCE_READY_FOR_GEMS,
		WIN_SEQUENCE_READY_FOR_COINS,
		WIN_SEQUENCE_FULLY_DISPLAYED,
		WIN_SEQUENCE_CLOSING,
		START_UNLOCK_POPUP,
		UNLOCK_POPUP,
		
		LOSE_SEQUENCE_STARTING_DELAY,
		LOSE_SEQUENCE,
		LOSE_SEQUENCE_READY_FOR_GEMS,
		LOSE_SEQUENCE_READY_FOR_COINS,
		LOSE_SEQUENCE_FULLY_DISPLAYED,
		
		WIN_FINISHED,
		LOSE_FINISHED,
		
		WIN_WAIT_TO_REVIVE_BE_CLOSED,
		LOSE_WAIT_TO_REVIVE_BE_CLOSED
	}
	
	public State state;
	
	
	/// <summary>
	/// Hidden when a sequence starts, and again when the result screen appears.
	/// </summary>
	public GameObject[]		uiToHide = null;
	public GameObject 		overlay = null;
	
	public float			delayWinSequence		= 2.5f;
	public GameObject 		completeWinScreen		= null;
	public EndScreenCharacters winCharacters		= null;
	public GameObject 		winPlayButtonGroup 		= null;
	public UILabel   		winGemsLabelGroup		= null;
	public UISprite  		winGemsIcon				= null;
	public UILabel   		winCoinsLabelGroup		= null;
	public UISprite  		winCoinsIcon			= null;
	public UISprite 		winCoinsDoublerLabel	= null;
	public Animation		winAnimation			= null;
	public float			timeBeforeWinGemsAppear = 1f;
	public float			timeBeforeWinCoinsAppear = 1f;
	
	/// <summary>
	/// One countdown shared by every timed state. Each transition reloads it for the next state.
	/// </summary>
	float					timer					= 0f;

	bool					coinsDoubled			= false;

	public float			delayLoseSequence 	= 1.3f;
	public GameObject 		completeLoseScreen 	= null;
	public EndScreenCharacters loseCharacters	= null;
	public GameObject 		losePlayButtonGroup = null;
	public UILabel  		loseGemsLabelGroup	= null;
	public UISprite  		loseGemsIcon		= null;
	public UILabel   		loseCoinsLabelGroup = null;
	public UISprite  		loseCoinsIcon		= null;
	public Animation		loseAnimation		= null;
	
	public GameObject leaderboardButtonWin = null;
	public GameObject leaderboardButtonLose = null;
	
	public GameObject    	navigationTopBar 	= null;
	public UILabel    		coinsNavigationTopBar = null;
	public UILabel    		gemsNavigationTopBar = null;
	
	/// <summary>
	/// Null means there is no unlock popup. FinishSequence checks it to choose between finishing
	/// and closing toward the popup.
	/// </summary>
	[HideInInspector] public UnlockedItemData 	unlockItemData = null;

	public bool endSequenceIsVisible = false;

	float timerEffect;
	float timerShield;

	/// <summary>
	/// Starts with every result-screen element hidden and the back button handled normally, so only
	/// Win, Lose or ShowUnlock can make the screen visible.
	/// </summary>
	void Awake()
	{
		state = State.IDLE;
		overlay.SetActive(false);

		completeWinScreen.SetActive(false);
		winCharacters.gameObject.SetActive(false);
		winPlayButtonGroup.SetActive(false);
		winGemsLabelGroup.gameObject.SetActive(false);
		winGemsIcon.gameObject.SetActive(false);
		winCoinsLabelGroup.gameObject.SetActive(false);
		winCoinsIcon.gameObject.SetActive(false);
		leaderboardButtonWin.gameObject.SetActive(false);
		
		HideNavigationTopBar();
		
		winCoinsDoublerLabel.gameObject.SetActive(false);
		coinsDoubled = false;
		
		completeLoseScreen.SetActive(false);
		loseCharacters.gameObject.SetActive(false);
		losePlayButtonGroup.SetActive(false);
		loseGemsLabelGroup.gameObject.SetActive(false);
		loseGemsIcon.gameObject.SetActive(false);
		loseCoinsLabelGroup.gameObject.SetActive(false);
		loseCoinsIcon.gameObject.SetActive(false);
		leaderboardButtonLose.gameObject.SetActive(false);

		endSequenceIsVisible = false;

		BackButtonMenager.handleBackButton = true;
	}
	
	void Start()
	{
	
	}

	/// <summary>
	/// With coinsDoubled, the analytics reward grows by goldIncrease percent. For example, gold 100
	/// with goldIncrease 50 gives 100 + 100 × 0.5 = 150. The goldReward field stores the gold value
	/// as passed in.
	/// </summary>
	public void Win(int gold, int gems, UnlockedItemData newItemData, bool coinsDoubled = false)
	{
		// Currency captured before any reward is added; ShowNavigationTopBar adds the rewards to
		// these values.
		goldNavTopBarState = HQ.center.currency.gold;
		gemNavTopBarState = HQ.center.currency.gems;

		int goldReward = gold;
		if(coinsDoubled)
		{	
			goldReward = (int)(goldReward + goldReward*(HQ.center.playerState.goldIncrease/100.0f));
		}

		InGameUI.manager.rewardedCoinsForGA = goldReward;
		InGameUI.manager.rewardedGemsForGA = gems;

		if( (Tower.sharedTower.buildFloorPointer != null) && Tower.sharedTower.buildFloorPointer.activeSelf && Tower.sharedTower.buildFloorPointerShowed)
		{
			Tower.sharedTower.buildFloorPointer.SetActive(false);
		}
		InGameUI.manager.RemoveAllProjectilesAfterWinOrLose();

		endSequenceIsVisible = true;
		//!prevent back button doing something on results screen
		BackButtonMenager.handleBackButton = false;

		this.coinsDoubled = coinsDoubled;
		
		// Waits one second so the revive menu can finish its exit before Update closes it.
		if(InGameUI.manager.reviveMenuActive && !InGameUI.manager.reviveExitAnimationFinished)
		{
			state = State.WIN_WAIT_TO_REVIVE_BE_CLOSED;
			timer = 1f;
		}
		else
		{
			state = State.WIN_SEQUENCE_STARTING_DELAY;
			timer = delayWinSequence;
			
			foreach( GameObject go in uiToHide )
			{
				go.SetActive(false);
			}
		}
		
		this.goldReward = gold;
		this.gemReward = gems;
		unlockItemData = newItemData;

		AudioController.StopMusic(0.3f);
		AudioController.Play("Victory_background");
	}
	
	int goldReward = 0;
	int gemReward = 0;
	/// <summary>
	/// In the revive branch, the early return skips the reward reset and the music change below.
	/// </summary>
	public void Lose()
	{
		goldNavTopBarState = HQ.center.currency.gold;
		gemNavTopBarState = HQ.center.currency.gems;
		if( (Tower.sharedTower.buildFloorPointer != null) && Tower.sharedTower.buildFloorPointer.activeSelf && Tower.sharedTower.buildFloorPointerShowed)
		{
			Tower.sharedTower.buildFloorPointer.SetActive(false);
		}
		InGameUI.manager.RemoveAllProjectilesAfterWinOrLose();

		endSequenceIsVisible = true;
		//!prevent back button doing something on results screen
		BackButtonMenager.handleBackButton = false;
		
		// Reports the level as not completed to analytics.
		HQ.center.AnalyticsLevelFinished(HQ.center.islandNumberOnTheBanner, false, HQ.center.islandNumberOnTheBanner);
		
		if(InGameUI.manager.reviveMenuActive && !InGameUI.manager.reviveExitAnimationFinished)
		{
			state = State.LOSE_WAIT_TO_REVIVE_BE_CLOSED;
			timer = 1f;
			return;
		}
		else
		{
			state = State.LOSE_SEQUENCE_STARTING_DELAY;
			timer = delayLoseSequence;
			
			foreach( GameObject go in uiToHide )
			{
				go.SetActive(false);
			}
		}
		
		goldReward = 0;
		gemReward = 0;

		AudioController.StopMusic(0.3f);
		AudioController.Play("Loose_background");
	}

	int goldNavTopBarState = 0;
	int gemNavTopBarState = 0;
	string itemName;
	/// <summary>
	/// Skips the result screens and shows the unlock popup once delayTime has run down in Update.
	/// </summary>
	public void ShowUnlock(UnlockedItemData itemData, float delayTime)
	{
		endSequenceIsVisible = true;
		timer = delayTime;
		unlockItemData = itemData;
		
		foreach( GameObject go in uiToHide )
		{
			go.SetActive(false);
		}
		state = State.START_UNLOCK_POPUP;
	}
	
	/// <summary>
	/// Shows the snapshot plus the rewards. With coinsDoubled the gold reward is doubled, so a
	/// snapshot of 500 with a reward of 100 shows 700. When beforeWinAmount is true, it shows the
	/// current live currency instead. The top and bottom anchors are detached before the position
	/// tween plays.
	/// </summary>
	public void ShowNavigationTopBar(int goldReward = 0, int gemsReward = 0, bool beforeWinAmount = false)
	{
		if(coinsDoubled)
			goldReward *= 2;

		if(!beforeWinAmount)
		{
			coinsNavigationTopBar.text = (goldNavTopBarState+goldReward).ToString();
			gemsNavigationTopBar.text = (gemNavTopBarState+gemsReward).ToString();
		}
		else
		{
			coinsNavigationTopBar.text = HQ.center.currency.gold.ToString();
			gemsNavigationTopBar.text = HQ.center.currency.gems.ToString();
		}

		navigationTopBar.SetActive(true);
		navigationTopBar.GetComponent<UISprite>().topAnchor.target = null;
		navigationTopBar.GetComponent<UISprite>().bottomAnchor.target = null;
		navigationTopBar.GetComponent<TweenPosition>().PlayForward();
	}
	
	public void HideNavigationTopBar()
	{
		navigationTopBar.SetActive(false);
	}
	
	
	// Update is called once per frame
	void Update()
	{
		if(state == State.IDLE)
		{
			return;
		}
		else
		if( state == State.WIN_WAIT_TO_REVIVE_BE_CLOSED)
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				InGameUI.manager.CloseReviveMenu();
				
				state = State.WIN_SEQUENCE_STARTING_DELAY;
				timer = delayLoseSequence;
			}
		}
		else
		if( state == State.WIN_SEQUENCE_STARTING_DELAY )
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				completeWinScreen.SetActive(true);
				winCharacters.gameObject.SetActive(true);
				overlay.SetActive(true);
				// "start" and then "stay" are queued; WIN_SEQUENCE polls until "start" stops
				// playing.
				winAnimation.PlayQueued("start");
				winAnimation.PlayQueued("stay");

				foreach( GameObject go in uiToHide )
				{
					go.SetActive(false);
				}
				
				state = State.WIN_SEQUENCE;
			}
		}
		else
		if( state == State.WIN_SEQUENCE )
		{
			if(!winAnimation.IsPlaying("start"))
			{
				state = State.WIN_SEQUENCE_READY_FOR_GEMS;
				winPlayButtonGroup.SetActive(true);
				timer = timeBeforeWinGemsAppear;
				// The play buttons and the character slide-in start as soon as the opening
				// animation ends.
				winCharacters.MoveIn();
			}
		}
		else
		if( state == State.WIN_SEQUENCE_READY_FOR_GEMS )
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				winGemsLabelGroup.gameObject.SetActive(true);
				winGemsIcon.gameObject.SetActive(true);
				winGemsLabelGroup.text = "x"+gemReward.ToString();
				timer = timeBeforeWinCoinsAppear;
				
				state = State.WIN_SEQUENCE_READY_FOR_COINS;
			}
		}
		else
		if( state == State.WIN_SEQUENCE_READY_FOR_COINS )
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				winCoinsLabelGroup.gameObject.SetActive(true);
				winCoinsIcon.gameObject.SetActive(true);
				leaderboardButtonWin.gameObject.SetActive(true);
				winCoinsLabelGroup.text = "x"+goldReward.ToString();
				if(coinsDoubled)
				{
					winCoinsDoublerLabel.gameObject.SetActive(true);
				}
				state = State.WIN_SEQUENCE_FULLY_DISPLAYED;

				// Adds the won gold and gems to the snapshot shown in the top bar.
				ShowNavigationTopBar(goldReward, gemReward);
			}
		}
		else
		if( state == State.WIN_SEQUENCE_CLOSING )
		{
			// Waits for the reversed "start" to finish. START_UNLOCK_POPUP then counts down
			// whatever timer value is left from the state FinishSequence interrupted.
			if(!winAnimation.IsPlaying("start"))
			{
				state = State.START_UNLOCK_POPUP;
			}
		}
		else
		if( state == State.LOSE_WAIT_TO_REVIVE_BE_CLOSED)
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				InGameUI.manager.CloseReviveMenu();
				
				state = State.LOSE_SEQUENCE_STARTING_DELAY;
				timer = delayLoseSequence;
			}
		}
		else
		if( state == State.LOSE_SEQUENCE_STARTING_DELAY )
		{	
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{	
				completeLoseScreen.SetActive(true);
				loseCharacters.gameObject.SetActive(true);
				overlay.SetActive(true);
				loseAnimation.PlayQueued("start");
				loseAnimation.PlayQueued("stay");
				
				foreach( GameObject go in uiToHide )
				{
					go.SetActive(false);
				}
				
				state = State.LOSE_SEQUENCE;
			}
		}
		else
		if( state == State.LOSE_SEQUENCE )
		{
			if(!loseAnimation.IsPlaying("start"))
			{
				state = State.LOSE_SEQUENCE_READY_FOR_GEMS;
				losePlayButtonGroup.SetActive(true);
				// The lose screen reuses the win timing fields for its reveal delays.
				timer = timeBeforeWinGemsAppear;
				loseCharacters.MoveIn();
			}
		}
		else
		if( state == State.LOSE_SEQUENCE_READY_FOR_GEMS )
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				loseGemsLabelGroup.gameObject.SetActive(true);
				// Lose sets gemReward and goldReward to zero, so these labels show x0 unless the
				// early revive return skipped that reset.
				loseGemsLabelGroup.text = "x"+gemReward.ToString();
				loseGemsIcon.gameObject.SetActive(true);
				timer = timeBeforeWinCoinsAppear;
				state = State.LOSE_SEQUENCE_READY_FOR_COINS;
			}
		}
		else
		if( state == State.LOSE_SEQUENCE_READY_FOR_COINS )
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				loseCoinsLabelGroup.gameObject.SetActive(true);
				loseCoinsLabelGroup.text = "x"+goldReward.ToString();
				loseCoinsIcon.gameObject.SetActive(true);
				state = State.LOSE_SEQUENCE_FULLY_DISPLAYED;
				// With no arguments, the top bar shows the snapshot taken in Lose, unchanged.
				ShowNavigationTopBar();
			}
		}
		else
		if( state == State.START_UNLOCK_POPUP )
		{
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				// The popup reads unlockItemData as set by Win or ShowUnlock.
				InGameUI.manager.unlockPopup.Show(unlockItemData);
				state = State.UNLOCK_POPUP;
			}
		}
	}
	
	public void Idle( )
	{
		state = State.IDLE;
	}
	
	/// <summary>
	/// Events are always removed from the level. The state changes only from the listed win or lose
	/// states or from UNLOCK_POPUP. Calls during the delays or the revive wait do nothing more.
	/// </summary>
	public void FinishSequence()
	{
		InGameUI.manager.RemoveEventsFromLevel();
		if(state == State.WIN_SEQUENCE || 
			state == State.WIN_SEQUENCE_FULLY_DISPLAYED || 
			state == State.WIN_SEQUENCE_READY_FOR_COINS || 
			state == State.WIN_SEQUENCE_READY_FOR_GEMS)
		{
			if(unlockItemData == null)
			{
				state = State.WIN_FINISHED;
				endSequenceIsVisible = false;
				
				//!return to normal flow when the results screen ends
				BackButtonMenager.handleBackButton = true;
			}
			else
			{
				winPlayButtonGroup.SetActive(false);
				winGemsLabelGroup.gameObject.SetActive(false);
				winGemsIcon.gameObject.SetActive(false);
				winCoinsLabelGroup.gameObject.SetActive(false);
				winCoinsIcon.gameObject.SetActive(false);
				leaderboardButtonWin.gameObject.SetActive(false);
				leaderboardButtonLose.gameObject.SetActive(false);
				winCoinsDoublerLabel.gameObject.SetActive(false);
				// A negative speed plays "start" backwards, which reverses the opening while the
				// characters move out.
				winAnimation["start"].speed = -1.0f;
				winAnimation.Play("start");
				winCharacters.MoveOut();
				state = State.WIN_SEQUENCE_CLOSING;
			}
		}
		else
		if( state == State.UNLOCK_POPUP )
		{
			state = State.WIN_FINISHED;
			endSequenceIsVisible = false;
			//!return to normal flow when the results screen ends
			BackButtonMenager.handleBackButton = true;
		}
		else
		if(state == State.LOSE_SEQUENCE || 
			state == State.LOSE_SEQUENCE_FULLY_DISPLAYED || 
			state == State.LOSE_SEQUENCE_READY_FOR_COINS || 
			state == State.LOSE_SEQUENCE_READY_FOR_GEMS)
		{
			state = State.LOSE_FINISHED;
			endSequenceIsVisible = false;
			//!return to normal flow when the results screen ends
			BackButtonMenager.handleBackButton = true;
		}
	}
	
	private void ShowReplayButton()
	{
	}
	
	private void HideReplayButton()
	{
	}
}
