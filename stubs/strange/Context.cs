// Stand-in for strange IoC: the context (the first one made is firstContext) whose binder injects the views that register with it.
using strange.extensions.injector.api;

namespace strange.extensions.context.impl
{
	public class Context
	{
		public static Context firstContext;

		public InjectionBinder injectionBinder = new InjectionBinder();

		public Context()
		{
			if (firstContext == null)
				firstContext = this;
		}

		public virtual void AddView(object view)
		{
			injectionBinder.injector.Inject(view);
		}
	}
}
