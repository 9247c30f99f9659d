// Stand-in for the Unity engine: marks a public field the inspector (and so a scene) leaves alone.
using System;

namespace UnityEngine
{
	public class HideInInspector : Attribute
	{
	}
}
