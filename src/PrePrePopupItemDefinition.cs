using UnityEngine;

// an enemy portrait in the pre-battle popup
public class PrePrePopupItemDefinition
{
	public string itemName;
	public string iconName;
	public GameObject itemWidget;
}
