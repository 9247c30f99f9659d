// Stand-in for strange IoC: the bindings (type to value, type to class) and the shared instances made for types bound to nothing.
using System;
using System.Collections.Generic;

namespace strange.extensions.injector.api
{
	public class InjectionBinder
	{
		public Injector injector;

		internal Dictionary<Type, object> values = new Dictionary<Type, object>();
		internal Dictionary<Type, Type> classes = new Dictionary<Type, Type>();

		public InjectionBinder()
		{
			injector = new Injector(this);
		}

		public InjectionBinding Bind<T>()
		{
			return new InjectionBinding(this, typeof(T));
		}

		public T GetInstance<T>()
		{
			return (T)GetInstance(typeof(T));
		}

		public object GetInstance(Type type)
		{
			object value;
			if (values.TryGetValue(type, out value))
				return value;
			Type bound;
			if (classes.TryGetValue(type, out bound) && bound != type)
				return values[type] = GetInstance(bound);
			if (type.IsAbstract)
				throw new InvalidOperationException("strange: nothing bound to " + type);
			value = values[type] = Activator.CreateInstance(type);
			injector.Inject(value);
			return value;
		}
	}
}
