/*
 * Lays out one category of special items as a grid of panels inside a scroll view, wrapping to a
 * new row when a panel would pass the view's right edge, and routes clicks on each panel to
 * selection, the info panel or the trade confirmation. Update fills the list once the parent
 * SpecialItemsPanelGUI reports its lists are filled, and fills again after a disable or
 * rebuildList. Each panel's SpecialItemGUI holds its definition, which FillItemData writes and the
 * handlers, RefreshItems and DisableAllItems read back. Positions are measured relative to the UI
 * root and converted to world space.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecialItemsListGUI : MonoBehaviour{
	
	public GameObject templateItem;

	[HideInInspector]
	public GameObject confirmPanel;
	[HideInInspector]
	public GameObject infoPanel;
	[HideInInspector]
	public GameObject lastItemClicked;

	[HideInInspector]
	private UIScrollView uiScroll;

	public int maxSelected = -1;
	public int minSelected = -1;

	public List<SpecialItemGUIDef> itemList = new List<SpecialItemGUIDef>();
	/// <summary>
	/// Selected definitions in the order they were picked; the first is dropped when a new pick
	/// would go past maxSelected.
	/// </summary>
	public List<SpecialItemGUIDef> selectionOrderList = new List<SpecialItemGUIDef>();
	/// <summary>
	/// Shared by all instances because it is static; Start sets it to relativeSpaceBetweenItems
	/// times the template width.
	/// </summary>
	private static float spaceBetweenItems;

	[HideInInspector]
	public UISprite background;
	private bool measured;

	private Bounds initialScrollViewBounds;
	private Bounds templateItemBounds;
	private Vector3 initialScrollViewPosition;
	private Vector3 initialItemPosition;

	/// <summary>
	/// Height of the list's box collider for one row; fillList multiplies it by the row count.
	/// </summary>
	private float initialColliderHeight;

	private bool defaultInitialized;

	[HideInInspector]
	private static float relativeSpaceBetweenItems = 0.3f;

	public int numSelected;

	private SpecialItemsPanelGUI specialItemsPanelGUI;

	private UIScrollView selectedScrollView;

	/// <summary>
	/// Item panels currently laid out, including the template; cleared by clearList and walked by
	/// RefreshItems and DisableAllItems.
	/// </summary>
	ArrayList items = new ArrayList();
	[HideInInspector]
	public UIWidget listWidget;
	[HideInInspector]
	public UIWidget templateItemWidget;
	[HideInInspector]
	public UISprite templateItemButton;
	[HideInInspector]
	public UILabel templateCategoryLabel;
	
	/// <summary>
	/// The UI root transform; all bounds are measured in its local space.
	/// </summary>
	[HideInInspector]
	private Transform referentSystem;
	/// <summary>
	/// Maps directions from the UI root's local space to world space, so offsets measured in root
	/// space can move items positioned in world space.
	/// </summary>
	[HideInInspector]
	private Matrix4x4 toWorld;
	
	private Vector3 initialTemplateItemLocalPos;

	/// <summary>
	/// False until Update has filled the list for the current enable; reset by OnDisable and
	/// rebuildList.
	/// </summary>
	private bool listRefilled = false;

	void Awake () {
		referentSystem = HQ.center.uiManager.uiRoot.transform;
		listWidget = GetComponent<UIWidget>();
		Vector3[] initialScrollViewCorners = listWidget.GetSides(referentSystem);
		// The bounds start at the first side point and grow to enclose side points 0 through 2,
		// giving the scroll view's extent in root space; fillList compares item edges against its
		// max.x.
		initialScrollViewBounds = new Bounds(initialScrollViewCorners[0], Vector3.zero);
		for (int i = 0; i < 3; i++)
			initialScrollViewBounds.Encapsulate(initialScrollViewCorners[i]);
	}

	void OnEnable(){
	}

	void OnDisable() {
		listRefilled = false;
	}

	public void rebuildList(){
		listRefilled = false;
	}

	void Update () {
		// The list waits for the parent panel to report its item lists filled, then fills once;
		// without the flag it would rebuild every frame.
		if(specialItemsPanelGUI.itemListsFilled && !listRefilled){
			fillList(itemList);
			listRefilled = true;
		}
	}
	void Start () {
		// The parent panel sits two levels up; Start runs before the first Update, so Update can
		// rely on this reference.
		specialItemsPanelGUI = transform.parent.parent.GetComponent<SpecialItemsPanelGUI>();
		uiScroll = specialItemsPanelGUI.transform.Find("SpecialItemsScrollView").GetComponent<UIScrollView>();
		UIPanel uiPanel = uiScroll.GetComponent<UIPanel>();
		float panelWidth = uiPanel.width;
		confirmPanel = specialItemsPanelGUI.transform.Find("ConfirmPanel").gameObject;
		infoPanel = specialItemsPanelGUI.transform.Find("InfoPanel").gameObject;
		selectedScrollView = specialItemsPanelGUI.transform.Find("SelectedScrollView").GetComponent<UIScrollView>();
		selectedScrollView.gameObject.SetActive(true);
		templateCategoryLabel = transform.Find("CategoryLabel").GetComponent<UILabel>();
		templateItemWidget = transform.Find("ItemWidget").GetComponent<UIWidget>();
		templateItemButton = templateItemWidget.transform.Find("ItemButton").GetComponent<UISprite>();
		initialTemplateItemLocalPos = templateItemWidget.transform.localPosition;
		// Example: a template 100 wide gives a spacing of 30.
		spaceBetweenItems = relativeSpaceBetweenItems*templateItemWidget.width;
		initialColliderHeight = GetComponent<BoxCollider>().size.y;
		if(!defaultInitialized){
			defaultInitialized = true;
		}

		toWorld = referentSystem.localToWorldMatrix;
		background = specialItemsPanelGUI.transform.Find("Bg").GetComponent<UISprite>();
		background.gameObject.SetActive(true);
		if(!measured){
			templateItemBounds = NGUIMath.CalculateRelativeWidgetBounds(referentSystem, templateItemWidget.transform);
			measured = true;
		}
		initialScrollViewPosition = this.transform.localPosition;
		// Clearing these anchor targets stops NGUI from re-anchoring the list's left, right and
		// top edges, so positions set here and in fillList stay put.
		listWidget.leftAnchor.target = null;
		listWidget.rightAnchor.target = null;
		listWidget.topAnchor.target = null;
	}
	
	public void clearList(){
		// The child count is read once; Destroy takes effect only after the current frame's
		// update, so GetChild(j) still sees every original child.
		for(int i = transform.childCount, j = 0; j < i; ++j){
			GameObject child = transform.GetChild(j).gameObject;
			if(child==templateCategoryLabel.gameObject){
				UILabel label = child.GetComponent<UILabel>();
				label.topAnchor.target = null;
				continue;
			}
			// The template is kept but its handlers are removed, because fillList adds them again
			// through createEventHandlers and would otherwise stack duplicates.
			if(child==templateItem){
				GameObject itemButton = child.transform.Find("ItemButton").gameObject;
				UIEventListener.Get(itemButton).onClick -= this.onClickItemHandler;
				GameObject infoButton = itemButton.transform.Find("InfoButton").gameObject;
				UIEventListener.Get(infoButton).onClick -= this.onClickInfoHandler;
				Transform trade = child.transform.Find("TradeButton");
				if(trade!=null){
					GameObject tradeButton = trade.gameObject;
					UIEventListener.Get(tradeButton).onClick -= this.onClickTradeHandler;
				}
				continue;
			}
			Destroy (child);
		}
		items.Clear();
	}

	public void fillList(List<SpecialItemGUIDef> itemDefinitions){
		clearList();
		//populate items
		GameObject previousItem = templateItemWidget.gameObject;
		//set up starting anchor stuff
		if(itemDefinitions.Count==0){
			// With no definitions the template is hidden and nothing else is laid out.
			previousItem.SetActive(false);
			return;
		}
		UISprite previousItemSprite = previousItem.transform.Find("ItemButton").gameObject.GetComponent<UISprite>();
		UIButton previousItemButton = previousItemSprite.GetComponent<UIButton>();
		previousItemButton.isEnabled = true;
		float itemListX = previousItem.transform.localPosition.x;
		int i = 1;
		int rowCount = 1;
		foreach(SpecialItemGUIDef itemDefinition in itemDefinitions){
			GameObject currentItem;
			UISprite currentItemSprite;
			// The first definition reuses the template, reset to its starting position; later ones
			// clone the previous panel.
			if(i==1){
				currentItem = templateItem;
				currentItemSprite = previousItemSprite;
				itemDefinition.itemPanel = currentItem.gameObject;
				currentItem.SetActive(true);
				currentItem.transform.localPosition = initialTemplateItemLocalPos;
			}
			else{
				currentItem = (GameObject)Instantiate(previousItem, previousItem.transform.position, previousItem.transform.rotation);
				currentItem.transform.parent = previousItem.transform.parent;
				currentItem.transform.localScale = previousItem.transform.localScale;
				
				Bounds scrollViewBounds = initialScrollViewBounds;
				// Each clone starts one template width to the right of the previous panel; the
				// width is measured in root space and turned into a world offset by toWorld.
				Vector3 offsetVector = new Vector3(templateItemBounds.size.x, 0, 0);
				Vector3 offsetVectorInWorld = toWorld.MultiplyVector(offsetVector);
				Vector3 currentItemPos = previousItem.transform.position+offsetVectorInWorld;
				currentItem.transform.position = currentItemPos;
				currentItem.name = "ItemPanel" + i;
				currentItemSprite = currentItem.transform.Find("ItemButton").gameObject.GetComponent<UISprite>();
				currentItemSprite.leftAnchor.target = null;
				currentItemSprite.topAnchor.target = null;
				itemDefinition.itemPanel = currentItem.gameObject;
			}
			currentItemSprite.leftAnchor.target = null;
			currentItemSprite.topAnchor.target = null;
			Bounds currentItemBounds = NGUIMath.CalculateRelativeWidgetBounds(referentSystem, currentItem.transform);
			
			// A panel whose right edge passes the scroll view's right edge moves to the template's
			// x and one template height lower, starting a new row. Example: if the third panel
			// would overflow, it goes under the first, rowCount becomes 2, and the fourth is
			// placed to its right.
			if(currentItemBounds.max.x>initialScrollViewBounds.max.x){
				//need to wrap around
				Vector3 wrapOffsetVector = new Vector3(0, templateItemBounds.size.y, 0);
				Vector3 wrapOffsetVectorInWorld = toWorld.MultiplyVector(wrapOffsetVector);
				Vector3 wrappedPos = new Vector3(templateItemWidget.transform.position.x, currentItem.transform.position.y-wrapOffsetVectorInWorld.y, 0);
				currentItem.transform.position = wrappedPos;
				//need to put this back cos it just got lost
				currentItemSprite.leftAnchor.target = null;
				currentItemSprite.topAnchor.target = null;
				rowCount++;
			}
			else {
			}
			BoxCollider listCollider = GetComponent<BoxCollider>();
			Vector3 size = listCollider.size;
			Vector3 center = listCollider.center;
			// The collider grows downward while its top edge stays fixed. Example: height 100 and
			// center y 0 put the top at 50; with two rows the size becomes 200 and the center 50 -
			// 100 = -50, so the top is still 50.
			center.y = center.y+size.y/2;
			size.y=initialColliderHeight*rowCount;
			center.y-=size.y/2;
			listCollider.size=size;
			listCollider.center=center;
			FillItemData(currentItem, itemDefinition);
			items.Add (currentItem);
			previousItem = currentItem;
			previousItemSprite = currentItemSprite;
			i++;
			// Handlers are attached after FillItemData has stored the definition they read back.
			createEventHandlers(currentItem);
		}
	}

	public void createEventHandlers(GameObject item){
		// create button event handlers
		GameObject itemButton = item.transform.Find("ItemButton").gameObject;
		UIEventListener.Get(itemButton).onClick += this.onClickItemHandler;
		GameObject infoButton = itemButton.transform.Find("InfoButton").gameObject;
		UIEventListener.Get(infoButton).onClick += this.onClickInfoHandler;
		Transform trade = item.transform.Find("TradeButton");
		if(trade!=null){
			GameObject tradeButton = trade.gameObject;
			if(tradeButton!=null){
				UIEventListener.Get(tradeButton).onClick += this.onClickTradeHandler;
			}
		}
	}
	
	public void onClickInfoHandler (GameObject buttonClicked){
		// The info button sits under ItemButton, which sits under the item panel, so the panel is
		// two levels up.
		GameObject item = buttonClicked.transform.parent.parent.gameObject;
		SpecialItemGUI itemGUI = item.GetComponent<SpecialItemGUI>();
		SpecialItemInfoGUI infoGUI = infoPanel.GetComponent<SpecialItemInfoGUI>();
		infoGUI.openPanel(itemGUI.itemDefinition);
	}
	
	public void onClickItemHandler (GameObject buttonClicked){
		GameObject highlight = buttonClicked.transform.Find("HighlightIcon").gameObject;
		SpecialItemGUI itemGUI = buttonClicked.transform.parent.GetComponent<SpecialItemGUI>();
		// An inactive highlight means the item is not selected; items with none owned or locked by
		// level cannot be selected.
		if(!highlight.activeSelf){
			if(itemGUI.itemDefinition.amount==0 || itemGUI.itemDefinition.lockedByLevelRequirements) return;
			//a new one was just selected
			if(numSelected==maxSelected){
				//first we need to take off the first one in the selection list if maximum reached
				SpecialItemGUIDef removeItemDef = selectionOrderList[0];
				selectionOrderList.RemoveAt(0);
				removeItemDef.selected = false;
				GameObject removeButton = removeItemDef.itemPanel.transform.Find("ItemButton").Find("HighlightIcon").gameObject;
				removeButton.SetActive(false);
				numSelected--;
			}
			itemGUI.itemDefinition.selected = true;
			selectionOrderList.Add(itemGUI.itemDefinition);
			numSelected++;
			// The parent panel is told to record the equipment and redraw its selected list after
			// every change.
			specialItemsPanelGUI.memorizeEquipped();
			specialItemsPanelGUI.refreshSelectedItems();
			highlight.SetActive(true);

		}
		else if(numSelected>minSelected){
			// Unselecting is allowed only while more than minSelected items are selected; with
			// minSelected 1 and one item selected, the click does nothing.
			itemGUI.itemDefinition.selected = false;
			selectionOrderList.Remove(itemGUI.itemDefinition);
			numSelected--;
			specialItemsPanelGUI.memorizeEquipped();
			specialItemsPanelGUI.refreshSelectedItems();
			highlight.SetActive(false);
		}
	}
	
	public void onClickTradeHandler (GameObject buttonClicked){
		// The trade button is a direct child of the item panel.
		GameObject item = buttonClicked.transform.parent.gameObject;
		lastItemClicked = item;
		SpecialItemGUI itemGUI = item.GetComponent<SpecialItemGUI>();
		SpecialItemConfirmPanel confirmPanelGUI = confirmPanel.GetComponent<SpecialItemConfirmPanel>();
		confirmPanelGUI.openPanel(itemGUI.itemDefinition);
	}
	
	public void RefreshItems(){
		// Redraws every panel from the definition that FillItemData stored on its SpecialItemGUI,
		// undoing DisableAllItems.
		foreach(GameObject itemPanel in items){
			SpecialItemGUI itemGUI = itemPanel.GetComponent<SpecialItemGUI>();
			FillItemData(itemPanel, itemGUI.itemDefinition);
		}
	}
	
	public void DisableAllItems(){
		// Greys out and disables every panel's buttons and labels; the unique label and trade
		// button are handled only when present.
		foreach(GameObject itemPanel in items){
			UIButton itemButton = itemPanel.transform.Find(
				"ItemButton").GetComponent<UIButton>();
			itemButton.isEnabled = false;
			
			UILabel nameLabel = itemPanel.transform.Find("NameLabel").GetComponent<UILabel>();
			nameLabel.color = Color.gray;
			
			//info
			UIButton infoButton = itemButton.transform.Find(
				"InfoButton").GetComponent<UIButton>();
			infoButton.isEnabled = false;
			
			//amount
			UILabel amountLabel= itemButton.transform.Find(
				"AmountLabel").GetComponent<UILabel>();
			amountLabel.color = Color.gray;
			
			UISprite amountBg = itemButton.transform.Find(
				"AmountBg").GetComponent<UISprite>();
			amountBg.color = Color.gray;
			
			//unique
			Transform uniqueLabelTransform = itemPanel.transform.Find("UniqueLabel");
			if(uniqueLabelTransform!=null){
				UILabel uniqueLabel = uniqueLabelTransform.GetComponent<UILabel>();
				uniqueLabel.color = Color.gray;
			}
			
			//trade
			Transform tradeTransform = itemPanel.transform.Find("TradeButton");
			if(tradeTransform!=null){
				tradeTransform.GetComponent<UIButton>().isEnabled = false;
				UISprite gemIcon = tradeTransform.Find(
					"GemIcon").GetComponent<UISprite>();
				gemIcon.color = Color.gray;
				UISprite goldIcon = tradeTransform.Find(
					"GoldIcon").GetComponent<UISprite>();
				goldIcon.color = Color.gray;
				
				UILabel tradeLabel = tradeTransform.Find(
					"TradeLabel").GetComponent<UILabel>();
				tradeLabel.color = Color.gray;

				UILabel tradePriceLabel = tradeTransform.Find(
					"PriceLabel").GetComponent<UILabel>();
				tradePriceLabel.color = Color.gray;
			}
		}
	}
	
	public void FillItemData(GameObject item, SpecialItemGUIDef itemDefinition){

		GameObject labelText = item.transform.Find("NameLabel").gameObject;
		GameObject itemButton = item.transform.Find("ItemButton").gameObject;
		GameObject selectedButton = itemButton.transform.Find("HighlightIcon").gameObject;
		// The highlight mirrors the definition's selected flag, which onClickItemHandler uses to
		// decide between selecting and unselecting.
		selectedButton.SetActive(itemDefinition.selected);

		UIButton buttonToDisable = itemButton.GetComponent<UIButton>();
		UIButton infoButton = itemButton.transform.Find(
			"InfoButton").GetComponent<UIButton>();
		infoButton.isEnabled = true;
			// Only owned items can be clicked for selection; the info button stays usable either
			// way.
			buttonToDisable.isEnabled = itemDefinition.amount>0;
		Transform locked = buttonToDisable.transform.Find(
			"LockedSprite");
		locked.gameObject.SetActive(itemDefinition.lockedByLevelRequirements);
		GameObject itemAmount = null;
		GameObject itemAmountBg = null;
		Transform amountTransform = itemButton.transform.Find("AmountLabel");
		// The amount label is optional; when present, its colors are reset from the grey
		// DisableAllItems gives them.
		if(amountTransform!=null){
			itemAmount = amountTransform.gameObject;
			itemAmountBg = itemButton.transform.Find("AmountBg").gameObject;
			UILabel itemAmountLabel= itemAmount.GetComponent<UILabel>();
			itemAmountLabel.color = Color.white;
			
			UISprite itemAmountBgSprite = buttonToDisable.transform.Find(
				"AmountBg").GetComponent<UISprite>();
			itemAmountBgSprite.color = Color.white;
		}
		Transform uniqueLabelTransform = item.transform.Find("UniqueLabel");
		if(uniqueLabelTransform!=null){
			uniqueLabelTransform.gameObject.SetActive(false);
		}
		
		GameObject tradeButton = null;
		Transform tradeTransform = item.transform.Find("TradeButton");
		bool sell = false;
		UILabel tradeLabel = null;
		if(tradeTransform!=null){
			tradeButton = tradeTransform.gameObject;
			UIButton tradeButtonButton = tradeButton.GetComponent<UIButton>();
			tradeButtonButton.isEnabled = true;
			tradeLabel= tradeTransform.Find(
				"TradeLabel").GetComponent<UILabel>();
			// Nothing owned means the button offers BUY; any amount offers SELL, matching the rule
			// in SpecialItemConfirmPanel.
			if(itemDefinition.amount==0){
				tradeLabel.text = "BUY";
			}
			else {
				tradeLabel.text = "SELL";
				sell = true;
			}
		}
		if(tradeButton!=null)	tradeButton.SetActive(true);
		UILabel nameLabel = labelText.GetComponent<UILabel>();
		nameLabel.text = itemDefinition.itemName;
		nameLabel.color = Color.white;
		
		if(itemAmount!=null){ 
			itemAmount.GetComponent<UILabel>().text = itemDefinition.amount+"";
			itemAmount.SetActive(itemDefinition.spendable);
			itemAmountBg.SetActive(itemDefinition.spendable);
		}
		if(tradeButton!=null){
			SpecialItemState sis = HQ.center.mapState.specialItemStates[itemDefinition.itemName];
			UISprite goldIcon = tradeButton.transform.Find(
				"GoldIcon").GetComponent<UISprite>();
			goldIcon.gameObject.SetActive(itemDefinition.costGold>0);
			UISprite gemIcon = tradeButton.transform.Find(
				"GemIcon").GetComponent<UISprite>();
			gemIcon.gameObject.SetActive(itemDefinition.costGems>0);
			GameObject priceLabel = tradeButton.transform.Find(
				"PriceLabel").gameObject;
			priceLabel.SetActive(true);
			UILabel tradePriceLabel = priceLabel.GetComponent<UILabel>();
			UILabel tradeTitleLabel = tradeLabel.GetComponent<UILabel>();
			UIButton tradeUIButton = tradeButton.GetComponent<UIButton>();
			bool disable = false;
			// Gold wins over gems when both are set. A purchase the player cannot afford is shown
			// in red and disabled, for example a cost of 50 gold while holding 30; selling is
			// always enabled.
			if(itemDefinition.costGold>0){
				disable = !sell&&(HQ.center.currency.gold < itemDefinition.costGold);
				priceLabel.GetComponent<UILabel>().text = itemDefinition.costGold+"";
				tradePriceLabel.color = disable?Color.red:Color.white;
				tradeTitleLabel.color = disable?Color.red:Color.white;
			}
			else if(itemDefinition.costGems>0){
				disable = !sell&&(HQ.center.currency.gems < itemDefinition.costGems);
				priceLabel.GetComponent<UILabel>().text = itemDefinition.costGems+"";
				tradePriceLabel.color = disable?Color.red:Color.white;
				tradeTitleLabel.color = disable?Color.red:Color.white;
			}
			tradeUIButton.isEnabled = sell || (!disable);
			goldIcon.color=Color.white;
			gemIcon.color=Color.white;
		}
		UISprite itemImageSprite = itemButton.GetComponent<UISprite>();
		itemImageSprite.spriteName = itemDefinition.iconName;
		itemImageSprite.color = Color.white;
		// Storing the definition here lets the click handlers and RefreshItems find it from the
		// panel.
		SpecialItemGUI data = item.GetComponent<SpecialItemGUI>();
		data.itemDefinition = itemDefinition;
	}
}
