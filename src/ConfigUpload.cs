/*
 * An empty component with no fields and no behavior.
 */
using UnityEngine;

public class ConfigUpload : MonoBehaviour
{
}
