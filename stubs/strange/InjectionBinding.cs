// Stand-in for strange IoC: one binding being made (Bind<T>().ToValue(x) or Bind<T>().To<C>()).
using System;

namespace strange.extensions.injector.api
{
	public class InjectionBinding
	{
		InjectionBinder binder;
		Type type;

		public InjectionBinding(InjectionBinder binder, Type type)
		{
			this.binder = binder;
			this.type = type;
		}

		public InjectionBinding ToValue(object value)
		{
			binder.classes.Remove(type);
			binder.values[type] = value;
			return this;
		}

		/// <summary>
		/// Unlike strange IoC, there is no new instance per injection: the binder caches one.
		/// </summary>
		public InjectionBinding To<C>()
		{
			binder.values.Remove(type);
			binder.classes[type] = typeof(C);
			return this;
		}
	}
}
