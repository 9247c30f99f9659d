// Stand-in for strange IoC: signals with no, one or two arguments that call their listeners on Dispatch.
using System;

namespace strange.extensions.signal.impl
{
	public class Signal : BaseSignal<Action>
	{
		public void Dispatch()
		{
			Fire(l => l());
		}
	}

	public class Signal<T> : BaseSignal<Action<T>>
	{
		public void Dispatch(T t)
		{
			Fire(l => l(t));
		}
	}

	public class Signal<T, U> : BaseSignal<Action<T, U>>
	{
		public void Dispatch(T t, U u)
		{
			Fire(l => l(t, u));
		}
	}
}
