using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PrePrePopupEnemyList : MonoBehaviour
{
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

    private Matrix4x4 toWorld;

    private Transform referentSystem;

    private Bounds initialScrollViewBounds;

    private Bounds initialScrollViewBoundsLocal;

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
        if (prePreBattlePopup != null && prePreBattlePopup.itemListsFilled && !listRefilled)
        {
            fillList(itemList);
            listRefilled = true;
        }
        Bounds bounds = uiScroll.bounds;
        Bounds bounds2 = bounds;
        Vector2 vector = bounds2.min;
        Bounds bounds3 = bounds;
        Vector2 vector2 = bounds3.max;
        bool flag = false;
        bool flag2 = false;
        for (int i = 0; i < items.Count; i++)
        {
            PrePrePopupItemDefinition itemDefinition = itemList[i];
            UISprite uISprite = itemSprites[i];
            Bounds bounds4 = uISprite.CalculateBounds(referentSystem.transform);
            Bounds bounds5 = bounds4;
            Vector3 center = bounds5.center;
            if (center.x < initialScrollViewBounds.min.x)
            {
                flag = true;
            }
            Bounds bounds6 = bounds4;
            Vector3 center2 = bounds6.center;
            if (center2.x > initialScrollViewBounds.max.x)
            {
                flag2 = true;
            }
        }
    }

    private void Start()
    {
        scrollView = base.gameObject;
        uiScroll = scrollView.GetComponent<UIScrollView>();
        scrollPanel = uiScroll.GetComponent<UIPanel>();
        float width = scrollPanel.width;
        UIWidget component = templateItem.GetComponent<UIWidget>();
        spaceBetweenItems = relativeSpaceBetweenItems * component.width;
        initialTemplateItemLocalPosition = component.transform.localPosition;
        referentSystem = HQ.center.uiManager.uiRoot.transform;
        toWorld = referentSystem.localToWorldMatrix;
        Vector3[] sides = scrollView.GetComponent<UIPanel>().GetSides(referentSystem);
        for (int i = 0; i < 3; i++)
        {
            initialScrollViewBounds.Encapsulate(sides[i]);
        }
        sides = scrollView.GetComponent<UIPanel>().GetSides(scrollView.transform);
        int j = 0;
        for (int num = 3; j < num; j++)
        {
            initialScrollViewBoundsLocal.Encapsulate(sides[j]);
        }
        if (!measured)
        {
            templateItemBounds = NGUIMath.CalculateRelativeWidgetBounds(referentSystem, component.transform);
            measured = true;
        }
        if (!defaultInitialized)
        {
            defaultInitialized = true;
        }
        initialScrollViewPosition = scrollView.transform.localPosition;
    }

    public void clearList()
    {
        Transform transform = scrollView.transform;
        int childCount = transform.childCount;
        for (int num = 0; num < childCount; num++)
        {
            GameObject gameObject = transform.GetChild(num).gameObject;
            if (gameObject == templateItem)
            {
                GameObject gameObject2 = gameObject.transform.Find("ItemButton").gameObject;
                UIEventListener.Get(gameObject2).onClick -= onClickItemHandler;
            }
            else
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
        items.Clear();
        itemSprites.Clear();
    }

    public void fillList(List<PrePrePopupItemDefinition> itemDefinitions)
    {
        clearList();
        itemInitialPositions.Clear();
        uiScroll.ResetPosition();
        GameObject gameObject = scrollView.transform.Find("ItemWidget").gameObject;
        if (itemDefinitions.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        UISprite uISprite = gameObject.transform.Find("ItemButton").gameObject.GetComponent<UISprite>();
        UIButton component = uISprite.GetComponent<UIButton>();
        component.isEnabled = true;
        float num = uISprite.drawingDimensions.x * 2f;
        Vector3 localPosition = gameObject.transform.localPosition;
        float x = localPosition.x;
        int num2 = 1;
        int num3 = 1;
        foreach (PrePrePopupItemDefinition itemDefinition in itemDefinitions)
        {
            GameObject gameObject2;
            UISprite uISprite2;
            if (num2 == 1)
            {
                gameObject2 = templateItem;
                uISprite2 = uISprite;
                itemDefinition.itemWidget = gameObject2.gameObject;
                gameObject2.SetActive(true);
                uISprite2.leftAnchor.target = null;
                uISprite2.topAnchor.target = null;
                gameObject2.transform.localPosition = initialTemplateItemLocalPosition;
            }
            else
            {
                gameObject2 = (UnityEngine.Object.Instantiate(gameObject, gameObject.transform.position, gameObject.transform.rotation) as GameObject);
                gameObject2.transform.parent = gameObject.transform.parent;
                gameObject2.transform.localScale = gameObject.transform.localScale;
                Vector3 size = templateItemBounds.size;
                Vector3 vector = new Vector3(size.x * (1f + spacingXFactor), 0f, 0f);
                Vector3 b = toWorld.MultiplyVector(vector);
                Vector3 vector2 = gameObject.transform.position + b;
                gameObject2.transform.position = vector2;
                gameObject2.name = "ItemWidget" + num2;
                uISprite2 = gameObject2.transform.Find("ItemButton").gameObject.GetComponent<UISprite>();
                uISprite2.leftAnchor.target = null;
                uISprite2.topAnchor.target = null;
                itemDefinition.itemWidget = gameObject2.gameObject;
            }
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(referentSystem, gameObject2.transform);
            if (wrapItems)
            {
                Bounds bounds2 = bounds;
                Vector3 max = bounds2.max;
                float x2 = max.x;
                Vector3 max2 = initialScrollViewBounds.max;
                if (x2 > max2.x)
                {
                    Vector3 size2 = templateItemBounds.size;
                    Vector3 vector3 = new Vector3(0f, size2.y * (1f + spacingYFactor), 0f);
                    Vector3 vector4 = toWorld.MultiplyVector(vector3);
                    Vector3 position = templateItem.transform.position;
                    float x3 = position.x;
                    Vector3 position2 = gameObject2.transform.position;
                    Vector3 vector5 = new Vector3(x3, position2.y - vector4.y, 0f);
                    gameObject2.transform.position = vector5;
                    uISprite2.leftAnchor.target = null;
                    uISprite2.topAnchor.target = null;
                    num3++;
                }
            }
            FillItemData(gameObject2, itemDefinition);
            items.Add(gameObject2);
            itemSprites.Add(uISprite2);
            gameObject = gameObject2;
            uISprite = uISprite2;
            num2++;
            GameObject gameObject3 = gameObject.transform.Find("ItemButton").gameObject;
            UIEventListener.Get(gameObject3).onClick += onClickItemHandler;
        }
        uiScroll.ResetPosition();
        foreach (GameObject item in items)
        {
            NGUIMath.CalculateRelativeWidgetBounds(base.transform, item.transform);
            Vector3 localPosition2 = item.transform.localPosition;
            float x4 = localPosition2.x;
            Vector3 localPosition3 = item.transform.localPosition;
            float y = localPosition3.y;
            Vector3 localPosition4 = item.transform.localPosition;
            Vector3 vector6 = new Vector3(x4, y, localPosition4.z);
            float x5 = vector6.x;
            Vector3 center = initialScrollViewBoundsLocal.center;
            float x6 = center.x;
            Vector3 extents = initialScrollViewBounds.extents;
            vector6.x = x5 - (x6 - extents.x);
            itemInitialPositions.Add(vector6);
        }
        centerElements();
    }

    public void onClickItemHandler(GameObject buttonClicked)
    {
        AudioController.Play("button");
        GameObject gameObject = buttonClicked.transform.parent.gameObject;
        PrePrePopupItemGUI component = gameObject.GetComponent<PrePrePopupItemGUI>();
        GameObject gameObject2 = buttonClicked.transform.Find("HighlightFrame").gameObject;
        ItemShopGUI itemShopGUI = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>();
        itemShopGUI.openGuideBookFromPreBattleOnEnemy(buttonClicked.GetComponent<UIButton>());
    }

    public void RefreshItems()
    {
        foreach (GameObject item in items)
        {
            PrePrePopupItemGUI component = item.GetComponent<PrePrePopupItemGUI>();
            FillItemData(item, component.itemDefinition);
        }
    }

    public void SetEnabledForAllItems(bool enabled)
    {
        foreach (GameObject item in items)
        {
            UIButton component = item.transform.Find("ItemButton").GetComponent<UIButton>();
            component.isEnabled = enabled;
            BoxCollider component2 = component.transform.GetComponent<BoxCollider>();
            component2.enabled = true;
            Transform transform = item.transform.Find("BuyButton");
            if (transform != null)
            {
                transform.GetComponent<UIButton>().isEnabled = enabled;
            }
        }
    }

    public void FillItemData(GameObject item, PrePrePopupItemDefinition itemDefinition)
    {
        GameObject component = item.transform.Find("ItemButton").gameObject;
        UISprite component2 = component.transform.Find("Frame").GetComponent<UISprite>();
        UIButton component3 = component.GetComponent<UIButton>();
        component3.isEnabled = true;
        component3.enabled = true;
        component3.defaultColor = Color.white;
        component3.disabledColor = Color.white;
        component3.UpdateColor(true, true);
        component.GetComponent<UISprite>().spriteName = itemDefinition.iconName;
        PrePrePopupItemGUI component4 = item.GetComponent<PrePrePopupItemGUI>();
        component4.itemDefinition = itemDefinition;
        BoxCollider component5 = item.GetComponent<BoxCollider>();
        component5.enabled = true;
    }

    private void onClickLeftArrowHandler(GameObject leftArrow)
    {
    }

    private void onClickRightArrowHandler(GameObject leftArrow)
    {
    }

    private void centerElements()
    {
        float num = 0f;
        int i = 0;
        for (int count = items.Count; i < count; i++)
        {
            UIWidget widget = (items[i] as GameObject).GetComponent<UIWidget>();
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(base.transform, widget.transform);
            num += bounds.size.x;
        }
        if (num >= initialScrollViewBounds.size.x)
        {
            return;
        }
        float num2 = 18f;
        int j = 0;
        for (int count2 = items.Count; j < count2; j++)
        {
            GameObject gameObject = items[j] as GameObject;
            Vector3 position = itemInitialPositions[j];
            float x = position.x;
            Vector3 center = initialScrollViewBounds.center;
            float x2 = center.x;
            float num3 = num / 2f;
            position.x = x2 - num3 + x - num2;
            gameObject.transform.localPosition = position;
        }
    }
}
