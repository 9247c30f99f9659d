/*
 * Stores a SpecialItemGUIDef on a game object and hides it from the Unity Inspector.
 */
using UnityEngine;

public class SpecialItemGUI : MonoBehaviour
{
	[HideInInspector]
	public SpecialItemGUIDef itemDefinition;
}
