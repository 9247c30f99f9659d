// Stand-in for strange IoC: a MonoBehaviour that registers with Context.firstContext on Awake (or at the latest on Start) and is injected there.
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
	public class View : MonoBehaviour
	{
		public bool registeredWithContext { get; set; }

		protected virtual void Awake()
		{
			if (!registeredWithContext)
				bubbleToContext(this, true, false);
		}

		protected virtual void Start()
		{
			if (!registeredWithContext)
				bubbleToContext(this, true, true);
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void bubbleToContext(MonoBehaviour view, bool toAdd, bool finalTry)
		{
			if (toAdd && Context.firstContext != null)
			{
				Context.firstContext.AddView(view);
				registeredWithContext = true;
			}
		}
	}
}
