using UnityEngine;

// the princess bubble and the pointing arrows of the map's tutorials
public class MapTutorialPanel : MonoBehaviour
{
	public GameObject princessBubble;
	public GameObject shopUpgradeTutorialArrow;
	public GameObject mageUnlockSelectFinger;
	public GameObject floorSelectionTutorialArrow;
	public GameObject powerSelectionTutorialArrow;
	public GameObject playTutorialArrow;
}
