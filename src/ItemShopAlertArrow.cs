using UnityEngine;

/// <summary>
/// Item shop alert arrow.
/// This is to show the little animation on top/bottom of item shop scroll view.
/// when there are new item unlocked or the alert item is scolling out of sight.
/// It will ensure each alert-item is not going to miss by user.
/// </summary>
public class ItemShopAlertArrow : MonoBehaviour
{
     
    private ItemShopGUI itemShopGUI;

	private UISprite sprite;
    
    private int invisibleItemCount;   
	
	void Start ()
	{
        itemShopGUI = transform.parent.parent.GetComponent<ItemShopGUI>();
		sprite = transform.GetComponent<UISprite>();        
	}
	
	//adding count upon each item shop button just in case move out of sight
	public void addInvisibleItem()
    {
        invisibleItemCount++;
    }
	
	void Update ()
	{
		
	}

    //checking and reset the count at LateUpdate due to item scrolling is not done in Update()
    //We have to wait for Update is finished on all the ItemShopButtonGUI components - to make sure this process is complete.
    void LateUpdate()
    {                   
        // Buttons add to the count during their own Update, so the arrow shows only when at least
        // one unseen alert was out of view this frame. Resetting here keeps a stale count from
        // carrying into the next frame.
        sprite.enabled = invisibleItemCount > 0;
        invisibleItemCount = 0;
    }
}
