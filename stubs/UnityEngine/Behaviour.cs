// Stand-in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool on = true, live;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				if (go is not null)
					Engine.Sync(this);
			}
		}
	}
}
