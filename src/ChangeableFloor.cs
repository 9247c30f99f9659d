using UnityEngine;

// a button of the build panel: the floor it builds and its price in ore
public class ChangeableFloor : MonoBehaviour
{
	public Floor.Kind kind;
	public int price;
}
