using UnityEngine;

/// <summary>
/// Only empty Unity callbacks and drag handlers; this has no behaviour.
/// </summary>
public class BattleScreenItemDrag : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
    void OnDestroy()
    {
    }

    void onDragHandler(GameObject go, Vector2 delta) 
    { 
    }

    void onDragStart()
    {
    }
}
