// Stand-in for the Unity engine: the UI namespaces the game names in `using`s only.
namespace UnityEngine.UI
{
	class Unused
	{
	}
}

namespace UnityEngine.EventSystems
{
	class Unused
	{
	}
}
