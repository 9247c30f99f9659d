// Stand-in for strange IoC: fills an object's [Inject] properties from the binder, then calls its [PostConstruct] methods.
using System.Reflection;

namespace strange.extensions.injector.api
{
	public class Injector
	{
		InjectionBinder binder;

		public Injector(InjectionBinder binder)
		{
			this.binder = binder;
		}

		public object Inject(object target)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (PropertyInfo p in target.GetType().GetProperties(flags))
				if (p.IsDefined(typeof(global::Inject), true))
					p.SetValue(target, binder.GetInstance(p.PropertyType));
			foreach (MethodInfo m in target.GetType().GetMethods(flags))
				if (m.IsDefined(typeof(PostConstruct), true))
					m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			return target;
		}
	}
}
