/*
 * Shows a one-off modal message with an item icon. showAnnouncement stores the text and icon name,
 * clears initialized and activates the panel. Update then copies them into the label and sprite on
 * the next frame, after Start has found the icon sprite. onClose hides the panel and clears the
 * flag.
 */
using UnityEngine;

public class UIModalAnnouncement : MonoBehaviour
{

    private string text;
    private string itemIconName;
    public UIButton closeButton;
    public UILabel textLabel;
    private UISprite buttonSprite;
    private UISprite itemIcon;
    private bool initialized;

    void Start()
    {

        buttonSprite = closeButton.GetComponent<UISprite>();
        textLabel.text = string.Empty;
        textLabel.gameObject.SetActive(true);

        itemIcon = transform.FindChild("ShopItemSprite").GetComponent<UISprite>();

    }

    void Update()
    {
        if (!initialized)
        {
            initialized = true;
            textLabel.text = text;
            itemIcon.spriteName = itemIconName;
            textLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Updates an already visible modal too: clearing initialized makes the next Update apply the
    /// new text and icon.
    /// </summary>
    public void showAnnouncement(string text, string itemIconName)
    {
        this.text = text;
        this.itemIconName = itemIconName;
        initialized = false;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public void onClose()
    {
        Map mapScript = HQ.center.uiManager.map.GetComponent<Map>();



        gameObject.SetActive(false);
        initialized = false;
    }
}
