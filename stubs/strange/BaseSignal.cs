// Stand-in for strange IoC: the listener lists behind every signal (kept, once-only, removed, called on dispatch).
using System;

namespace strange.extensions.signal.impl
{
	public class BaseSignal<D> where D : Delegate
	{
		D listener;
		D onceListener;

		public void AddListener(D callback)
		{
			if (listener == null || Array.IndexOf(listener.GetInvocationList(), callback) < 0)
				listener = (D)Delegate.Combine(listener, callback);
		}

		public void AddOnce(D callback)
		{
			if (onceListener == null || Array.IndexOf(onceListener.GetInvocationList(), callback) < 0)
				onceListener = (D)Delegate.Combine(onceListener, callback);
		}

		public void RemoveListener(D callback)
		{
			listener = (D)Delegate.Remove(listener, callback);
			onceListener = (D)Delegate.Remove(onceListener, callback);
		}

		protected void Fire(Action<D> call)
		{
			D all = listener;
			D once = onceListener;
			onceListener = null;
			if (all != null)
				call(all);
			if (once != null)
				call(once);
		}
	}
}
