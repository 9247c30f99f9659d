using UnityEngine;

// on each item widget of the battle-preparation lists: the item it shows
public class BattleScreenItemGUI : MonoBehaviour
{
	public BattleScreenItemDefinition itemDefinition;
}
