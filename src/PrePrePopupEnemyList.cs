/*
 * Shows a popup's enemy entries as a horizontal strip of icon buttons inside an NGUI scroll view,
 * and opens the guide book when one is tapped. Start measures the panel and the template item
 * once, relative to the UI root. Update waits until the owning battle popup reports its lists are
 * filled, then calls fillList a single time. fillList reuses the template for the first entry and
 * clones the previous item for each later one. The item GameObjects, their sprites and their
 * starting positions are kept in three lists in the same order. centerElements then centres the
 * row when the row is narrower than the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PrePrePopupEnemyList : MonoBehaviour
{
    /// <summary>
    /// Item GameObjects in display order; index i matches itemSprites[i] and
    /// itemInitialPositions[i]. Filled by fillList and emptied by clearList.
    /// </summary>
    private ArrayList items = new ArrayList();

    [HideInInspector]
    public GameObject scrollView;

    public GameObject templateItem;

    public PrePreBattlePopup prePreBattlePopup;

    private List<UISprite> itemSprites = new List<UISprite>();

    [HideInInspector]
    public List<Vector3> itemInitialPositions = new List<Vector3>();

    private float spacingXFactor;

    private float spacingYFactor;

    public bool wrapItems;

    [HideInInspector]
    public GameObject lastItemClicked;

    [HideInInspector]
    private UIScrollView uiScroll;

    /// <summary>
    /// Set in Start from the template width, for example 0.3 * 200 = 60. It is static, so every
    /// instance shares the value last computed.
    /// </summary>
    private static float spaceBetweenItems;

    [HideInInspector]
    private static float relativeSpaceBetweenItems = 0.3f;

    [HideInInspector]
    public bool isCentered = true;

    private Vector3 initialScrollViewPosition;

    private Vector3 initialItemPosition;

    private bool defaultInitialized;

    public List<PrePrePopupItemDefinition> itemList;

    private Color disabledColor = new Color(0.3f, 0.3f, 0.3f);

    /// <summary>
    /// Converts offsets measured in UI-root space into world-space displacements, so clones can be
    /// placed with world positions.
    /// </summary>
    private Matrix4x4 toWorld;

    private Transform referentSystem;

    /// <summary>
    /// Panel extent in UI-root space, taken once in Start; layout and wrapping compare item bounds
    /// against this, not against the live panel.
    /// </summary>
    private Bounds initialScrollViewBounds;

    private Bounds initialScrollViewBoundsLocal;

    /// <summary>
    /// Size of one item in UI-root space; this is the horizontal step between items and the
    /// vertical step between wrapped rows.
    /// </summary>
    private Bounds templateItemBounds;

    private Vector3 initialTemplateItemLocalPosition;

    private bool measured;

    [HideInInspector]
    public bool listRefilled;

    private UIPanel scrollPanel;

    private void Awake()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        listRefilled = false;
    }

    public void rebuildList()
    {
        listRefilled = false;
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        // Fills only after the popup has its data and only once per refill request.
        if (prePreBattlePopup != null && prePreBattlePopup.itemListsFilled && !listRefilled)
        {
            fillList(itemList);
            listRefilled = true;
        }
        // Tests each item's centre against the stored view edges, both in UI-root space, to see
        // whether any item lies off either side.
        Bounds scrollBounds = uiScroll.bounds;
        Vector2 scrollMin = scrollBounds.min;
        Vector2 scrollMax = scrollBounds.max;
        bool itemLeftOfView = false;
        bool itemRightOfView = false;
        for (int i = 0; i < items.Count; i++)
        {
            PrePrePopupItemDefinition itemDefinition = itemList[i];
            UISprite itemSprite = itemSprites[i];
            Bounds itemBounds = itemSprite.CalculateBounds(referentSystem.transform);
            if (itemBounds.center.x < initialScrollViewBounds.min.x)
            {
                itemLeftOfView = true;
            }
            if (itemBounds.center.x > initialScrollViewBounds.max.x)
            {
                itemRightOfView = true;
            }
        }
    }

    /// <summary>
    /// Must run before the first fillList, which needs uiScroll, toWorld, templateItemBounds and
    /// the stored view bounds; Unity runs Start before the first Update.
    /// </summary>
    private void Start()
    {
        scrollView = gameObject;
        uiScroll = scrollView.GetComponent<UIScrollView>();
        scrollPanel = uiScroll.GetComponent<UIPanel>();
        float width = scrollPanel.width;
        UIWidget templateWidget = templateItem.GetComponent<UIWidget>();
        spaceBetweenItems = relativeSpaceBetweenItems * templateWidget.width;
        initialTemplateItemLocalPosition = templateWidget.transform.localPosition;
        // All bounds are measured relative to the UI root, so item and panel extents can be
        // compared directly.
        referentSystem = HQ.center.uiManager.uiRoot.transform;
        toWorld = referentSystem.localToWorldMatrix;
        Vector3[] sides = scrollView.GetComponent<UIPanel>().GetSides(referentSystem);
        // Grows the bounds over the panel side points returned for the root's space.
        for (int i = 0; i < 3; i++)
        {
            initialScrollViewBounds.Encapsulate(sides[i]);
        }
        sides = scrollView.GetComponent<UIPanel>().GetSides(scrollView.transform);
        for (int j = 0; j < 3; j++)
        {
            initialScrollViewBoundsLocal.Encapsulate(sides[j]);
        }
        if (!measured)
        {
            // Measured before any clones exist, while the template still has its original layout.
            templateItemBounds = NGUIMath.CalculateRelativeWidgetBounds(referentSystem, templateWidget.transform);
            measured = true;
        }
        if (!defaultInitialized)
        {
            defaultInitialized = true;
        }
        initialScrollViewPosition = scrollView.transform.localPosition;
    }

    /// <summary>
    /// Destroys every child except the template, which is kept for reuse. Only the template's click
    /// handler needs removing, because its listener survives and would otherwise be added twice on
    /// refill.
    /// </summary>
    public void clearList()
    {
        Transform scrollTransform = scrollView.transform;
        int childCount = scrollTransform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject child = scrollTransform.GetChild(i).gameObject;
            if (child == templateItem)
            {
                GameObject itemButton = child.transform.Find("ItemButton").gameObject;
                UIEventListener.Get(itemButton).onClick -= onClickItemHandler;
            }
            else
            {
                // Unity defers Destroy to the end of the frame, so childCount stays valid during
                // this loop.
                UnityEngine.Object.Destroy(child);
            }
        }
        items.Clear();
        itemSprites.Clear();
    }

    /// <summary>
    /// Rebuilds the strip. Each new item is placed one template width to the right of the previous
    /// one, wraps to a new row if wrapItems is set, is filled from its definition and has its click
    /// handler hooked up.
    /// </summary>
    public void fillList(List<PrePrePopupItemDefinition> itemDefinitions)
    {
        clearList();
        itemInitialPositions.Clear();
        uiScroll.ResetPosition();
        // Seeds the chain: each clone is copied from the item placed just before it.
        GameObject lastItem = scrollView.transform.Find("ItemWidget").gameObject;
        // With no definitions, the template is hidden and the item lists stay empty, so Update's
        // loop does nothing.
        if (itemDefinitions.Count == 0)
        {
            lastItem.SetActive(false);
            return;
        }
        UISprite lastSprite = lastItem.transform.Find("ItemButton").gameObject.GetComponent<UISprite>();
        lastSprite.GetComponent<UIButton>().isEnabled = true;
        float num = lastSprite.drawingDimensions.x * 2f;
        float x = lastItem.transform.localPosition.x;
        int itemNumber = 1;
        int rowCount = 1;
        foreach (PrePrePopupItemDefinition itemDefinition in itemDefinitions)
        {
            GameObject item;
            UISprite itemSprite;
            // The first entry reuses the template. It is reset to its recorded local position and
            // its anchors are detached so NGUI does not override the manual placement.
            if (itemNumber == 1)
            {
                item = templateItem;
                itemSprite = lastSprite;
                itemDefinition.itemWidget = item;
                item.SetActive(true);
                itemSprite.leftAnchor.target = null;
                itemSprite.topAnchor.target = null;
                item.transform.localPosition = initialTemplateItemLocalPosition;
            }
            else
            {
                item = (UnityEngine.Object.Instantiate(lastItem, lastItem.transform.position, lastItem.transform.rotation) as GameObject);
                item.transform.parent = lastItem.transform.parent;
                item.transform.localScale = lastItem.transform.localScale;
                // Example: a template 120 wide in root space with spacingXFactor 0 gives a step of
                // 120, which toWorld turns into a world offset.
                Vector3 offset = new Vector3(templateItemBounds.size.x * (1f + spacingXFactor), 0f, 0f);
                item.transform.position = lastItem.transform.position + toWorld.MultiplyVector(offset);
                item.name = "ItemWidget" + itemNumber;
                itemSprite = item.transform.Find("ItemButton").gameObject.GetComponent<UISprite>();
                itemSprite.leftAnchor.target = null;
                itemSprite.topAnchor.target = null;
                itemDefinition.itemWidget = item;
            }
            Bounds itemBounds = NGUIMath.CalculateRelativeWidgetBounds(referentSystem, item.transform);
            if (wrapItems)
            {
                // An item whose right edge passes the view's right edge moves back to the
                // template's x and drops one row. For example, with a template 100 tall and
                // spacingYFactor 0, it moves down 100 in root space.
                if (itemBounds.max.x > initialScrollViewBounds.max.x)
                {
                    Vector3 rowOffset = toWorld.MultiplyVector(new Vector3(0f, templateItemBounds.size.y * (1f + spacingYFactor), 0f));
                    item.transform.position = new Vector3(templateItem.transform.position.x, item.transform.position.y - rowOffset.y, 0f);
                    itemSprite.leftAnchor.target = null;
                    itemSprite.topAnchor.target = null;
                    rowCount++;
                }
            }
            FillItemData(item, itemDefinition);
            items.Add(item);
            itemSprites.Add(itemSprite);
            lastItem = item;
            lastSprite = itemSprite;
            itemNumber++;
            GameObject itemButton = lastItem.transform.Find("ItemButton").gameObject;
            // Adds one click subscription per item; clones pick up their own listener here.
            UIEventListener.Get(itemButton).onClick += onClickItemHandler;
        }
        // Called again after layout so the scroll view recalculates for the new content.
        uiScroll.ResetPosition();
        foreach (GameObject item in items)
        {
            NGUIMath.CalculateRelativeWidgetBounds(transform, item.transform);
            Vector3 initialPosition = item.transform.localPosition;
            // Shifts each stored x by the panel's local centre minus its root-space half width.
            // centerElements later adds these stored positions to the view centre.
            initialPosition.x -= initialScrollViewBoundsLocal.center.x - initialScrollViewBounds.extents.x;
            itemInitialPositions.Add(initialPosition);
        }
        centerElements();
    }

    /// <summary>
    /// buttonClicked is an item's ItemButton, and its parent is the item widget. The click plays a
    /// sound and hands the button to the item shop GUI, which opens the guide book.
    /// </summary>
    public void onClickItemHandler(GameObject buttonClicked)
    {
        AudioController.Play("button");
        GameObject item = buttonClicked.transform.parent.gameObject;
        PrePrePopupItemGUI itemGUI = item.GetComponent<PrePrePopupItemGUI>();
        GameObject highlightFrame = buttonClicked.transform.Find("HighlightFrame").gameObject;
        ItemShopGUI itemShopGUI = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>();
        itemShopGUI.openGuideBookFromPreBattleOnEnemy(buttonClicked.GetComponent<UIButton>());
    }

    /// <summary>
    /// Reapplies the definition stored on each item's PrePrePopupItemGUI, which FillItemData saved
    /// there.
    /// </summary>
    public void RefreshItems()
    {
        foreach (GameObject item in items)
        {
            PrePrePopupItemGUI itemGUI = item.GetComponent<PrePrePopupItemGUI>();
            FillItemData(item, itemGUI.itemDefinition);
        }
    }

    public void SetEnabledForAllItems(bool enabled)
    {
        foreach (GameObject item in items)
        {
            // The button collider is switched on whatever enabled is, so only the UIButton state
            // changes with the flag. BuyButton is optional per item.
            UIButton button = item.transform.Find("ItemButton").GetComponent<UIButton>();
            button.isEnabled = enabled;
            BoxCollider buttonCollider = button.transform.GetComponent<BoxCollider>();
            buttonCollider.enabled = true;
            Transform buyButton = item.transform.Find("BuyButton");
            if (buyButton != null)
            {
                buyButton.GetComponent<UIButton>().isEnabled = enabled;
            }
        }
    }

    /// <summary>
    /// Resets the button to enabled, sets both normal and disabled tints to white, applies the
    /// icon, and stores the definition on the item so RefreshItems can reapply it.
    /// </summary>
    public void FillItemData(GameObject item, PrePrePopupItemDefinition itemDefinition)
    {
        GameObject itemButton = item.transform.Find("ItemButton").gameObject;
        UISprite frame = itemButton.transform.Find("Frame").GetComponent<UISprite>();
        UIButton button = itemButton.GetComponent<UIButton>();
        button.isEnabled = true;
        button.enabled = true;
        button.defaultColor = Color.white;
        button.disabledColor = Color.white;
        button.UpdateColor(true, true);
        itemButton.GetComponent<UISprite>().spriteName = itemDefinition.iconName;
        item.GetComponent<PrePrePopupItemGUI>().itemDefinition = itemDefinition;
        item.GetComponent<BoxCollider>().enabled = true;
    }

    private void onClickLeftArrowHandler(GameObject leftArrow)
    {
    }

    private void onClickRightArrowHandler(GameObject leftArrow)
    {
    }

    /// <summary>
    /// Adds up item widths. Only when the total is less than the view width is the row moved to the
    /// view centre; otherwise the wrapped or scrollable layout is left alone.
    /// </summary>
    private void centerElements()
    {
        float totalWidth = 0f;
        for (int i = 0; i < items.Count; i++)
        {
            UIWidget widget = (items[i] as GameObject).GetComponent<UIWidget>();
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, widget.transform);
            totalWidth += bounds.size.x;
        }
        if (totalWidth >= initialScrollViewBounds.size.x)
        {
            return;
        }
        float margin = 18f;
        for (int j = 0; j < items.Count; j++)
        {
            GameObject item = items[j] as GameObject;
            Vector3 position = itemInitialPositions[j];
            // Example: a view centred at 0, two items 100 wide (total 200) and a stored x of 50
            // give 0 - 100 + 50 - 18 = -68.
            position.x = initialScrollViewBounds.center.x - totalWidth / 2f + position.x - margin;
            item.transform.localPosition = position;
        }
    }
}
