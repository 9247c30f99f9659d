/*
 * Opens and closes the guide-book panel. While the item shop reports it is opening, neither Show
 * method changes the panel. Otherwise the first open fills the unlocked lists once, tracked by the
 * static initialLoadGuideBook, and later opens reshow the tab stored in
 * GuideBookBottom.manager.typeElementsInMatrix (1 enemies, 2 floors, 3 powers). CloseGuideBook
 * uses openedFrom to pick which screen to restore and which handler takes over the back button.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideBook : MonoBehaviour 
{
	private PopupSlideInSlideOut slideInOutManager;
	private PopupSlideInSlideOut slideInOutManagerPreBattlePopup;
	/// <summary>
	/// When set, the first open restores the tab recorded before the lists are filled, instead of
	/// always showing enemies; it is cleared once used.
	/// </summary>
	public static bool clearListsInGB = false;
	[HideInInspector]
	public static bool initialLoadGuideBook = false;
	[HideInInspector]
	public GuideBookOpenedFrom openedFrom;
	public int sortOrder;
	
	[HideInInspector]
	public enum GuideBookOpenedFrom
	{
		NONE,       
        FROM_BS_BOTTOM,
        FROM_PRE_BATTLE_BOTTOM,
		FROM_PRE_BATTLE_ON_ENEMY
	}
	
	/// <summary>
	/// Opens the book on the enemy whose image matches the sprite name of the tapped button, and
	/// the first matching entry's key becomes the selected enemy. With no match the panel stays as
	/// it was, except that a first open has already activated it and filled the lists.
	/// </summary>
	public void ShowGuideBookBattleScreen(UIButton enemyButton)
	{
		AudioController.Play("button");
        EventManager.manager.onBackButtonClick += CloseGuideBook;
		HQ.center.uiManager.prePreBattlePopup.openGuideBookFromBattelScrean();
		bool openingShop = false;
		// A missing item shop counts as not opening.
		if(HQ.center.uiManager.itemShopGUI == null)
		{
			openingShop = false;
		}
		else
		{
			openingShop = HQ.center.uiManager.itemShopGUI.GetOpeningFlag();	
		}
		if (!openingShop)
		{
			if(initialLoadGuideBook == false)
			{
				this.gameObject.SetActive(true);
				initialLoadGuideBook = true;
				GuideBookBottom.manager.FillUnlockedLists();
			}
			
			//click only on enemies
			GuideBookBottom.manager.typeElementsInMatrix = 1;
			string enemyNameToFind = string.Empty;
			int indexCounter = 0;
			foreach(KeyValuePair<string, EnemyGuideBook> item in Sheets.enemiesGuideBook)
			{
				indexCounter++;
				if(item.Value.image == enemyButton.gameObject.GetComponent<UISprite>().spriteName)
				{
					enemyNameToFind = item.Key;
					break;
				}
			}
			
		 	if(enemyNameToFind != string.Empty)
			{
				GuideBookBottom.currentClassNameEnemies = enemyNameToFind;
				this.gameObject.SetActive(true);
				GuideBookBottom.manager.ChangeTabEnemies();
			}
		}
	}
	
	public void ShowGuideBook()
	{
		EventManager.manager.onBackButtonClick += CloseGuideBook;
		if(PrincessBubbleMap.IsShown())
			PrincessBubbleMap.Hide();
		
        bool openingShop = false;
		if (HQ.center.uiManager.itemShopGUI == null)
        {
            openingShop = false;
        }
        else
        {
            openingShop = HQ.center.uiManager.itemShopGUI.GetOpeningFlag();
        }

        if (openingShop == false)
        { 
			if(initialLoadGuideBook == false)
			{
				this.gameObject.SetActive(true);
				initialLoadGuideBook = true;
				// Read before FillUnlockedLists so the tab restored is the one recorded before
				// filling.
				int typeElementsInMatrix = GuideBookBottom.manager.typeElementsInMatrix;
				GuideBookBottom.manager.FillUnlockedLists();
				if(clearListsInGB)
				{
					clearListsInGB = false;
					if(typeElementsInMatrix == 1)
					{
						GuideBookBottom.manager.ChangeTabEnemies();
					}
					if(typeElementsInMatrix == 2)
					{
						GuideBookBottom.manager.ChangeTabFloors();
					}
					if(typeElementsInMatrix == 3)
					{
						GuideBookBottom.manager.ChangeTabPowers();
					}
				}
				else
				{
					GuideBookBottom.manager.ChangeTabEnemies();
				}
			}
			else
			{
				this.gameObject.SetActive(true);
				// A value other than 1, 2 or 3 activates the panel without switching tabs.
				if(GuideBookBottom.manager.typeElementsInMatrix == 1)
				{
					GuideBookBottom.manager.ChangeTabEnemies();
				}
				if(GuideBookBottom.manager.typeElementsInMatrix == 2)
				{
					GuideBookBottom.manager.ChangeTabFloors();
				}
				if(GuideBookBottom.manager.typeElementsInMatrix == 3)
				{
					GuideBookBottom.manager.ChangeTabPowers();
				}
			}
		}
	}
	
	/// <summary>
	/// Every branch removes CloseGuideBook from the back button. The pre-battle and battle-screen
	/// branches also close the item shop without its slide and pass the back button to that
	/// screen's handler.
	/// </summary>
	public void CloseGuideBook()
	{
		AudioController.Play("button");
		string openedFromText = openedFrom.ToString();
		// Both pre-battle origins reshow the pre-battle popup, refill its lists and mark them
		// filled.
		if(openedFrom == GuideBookOpenedFrom.FROM_PRE_BATTLE_BOTTOM || openedFrom == GuideBookOpenedFrom.FROM_PRE_BATTLE_ON_ENEMY)
		{
			HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().startClosinShopWithoutSlide();
			HQ.center.uiManager.navBarBack.SetActive(false);
			HQ.center.uiManager.prePreBattlePopup.gameObject.SetActive(true);
			HQ.center.uiManager.prePreBattlePopup.fillGUI();
			HQ.center.uiManager.prePreBattlePopup.fillEnemyDefList();
			HQ.center.uiManager.prePreBattlePopup.itemListsFilled = true;
			
            EventManager.manager.onBackButtonClick -= CloseGuideBook;
            EventManager.manager.onBackButtonClick += HQ.center.uiManager.prePreBattlePopup.onCloseEventHandler;	
		}
		else if(openedFrom == GuideBookOpenedFrom.FROM_BS_BOTTOM)
		{
			HQ.center.uiManager.prePreBattlePopup.gameObject.SetActive(false);
			
			HQ.center.uiManager.battleScreen.SetActive(true);
					
			HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().startClosinShopWithoutSlide();

			HQ.center.uiManager.navBarBack.SetActive(false);
			HQ.center.uiManager.navBar.SetActive(false);
			HQ.center.uiManager.menuBottomMainTabs.SetActive(false);
			EventManager.manager.onBackButtonClick -= CloseGuideBook;
			EventManager.manager.onBackButtonClick += HQ.center.uiManager.onBackClickHandler;
		}
		else
		{
			EventManager.manager.onBackButtonClick -= CloseGuideBook;
		}
		
	}
}
