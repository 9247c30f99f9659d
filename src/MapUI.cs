using UnityEngine;

// the map's UI camera; UIManager keeps it as mapUI
public class MapUI : MonoBehaviour
{
}
