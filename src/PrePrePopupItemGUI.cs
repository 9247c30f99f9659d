using UnityEngine;

// on each enemy widget of the pre-battle popup: the enemy it shows
public class PrePrePopupItemGUI : MonoBehaviour
{
	public PrePrePopupItemDefinition itemDefinition;
}
