/*
 * A service that does nothing: its initializer wraps an iterator that ends at once, so setup
 * completes immediately.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace TabTale
{
	public class NullService : IService
	{
		public NullService ()
		{
		}

		public ITask GetInitializer (IServiceResolver resolver)
		{
			return resolver.TaskFactory.FromEnumerableAction (Init);
		}

		IEnumerator Init ()
		{
			yield break;
		}
	}
}
