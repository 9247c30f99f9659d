using UnityEngine;

// a pebble lying on an island
public class Pebble : MonoBehaviour
{
}
