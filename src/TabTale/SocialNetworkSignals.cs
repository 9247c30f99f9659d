/*
 * Declares signal types for social network events; the generic arguments fix what each dispatch
 * carries: nothing, a flag with a string, a string with a texture, or one string.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public class SocialNetworkInitSignal : Signal
	{
		public SocialNetworkInitSignal() 
		{
		}
	}

	public class SocialNetworkLoginCompletedSignal : Signal<bool, string>
	{
		public SocialNetworkLoginCompletedSignal () 
		{
		}
	}

	public class SocialNetworkPhotoSignal : Signal<string, Texture>
	{
		public SocialNetworkPhotoSignal () 
		{
		}
	}

	/// <summary>
	/// Same payload shape as the login signal, but a separate type with its own listeners.
	/// </summary>
	public class SocialNetworkAppRequestSignal : Signal<bool, string>
	{
		public SocialNetworkAppRequestSignal () 
		{
		}
	}


	public class SocialNetworkUserNameReadySignal : Signal<string>
	{
		public SocialNetworkUserNameReadySignal () 
		{
		}
	}

	public class SocialNetworkUserEmailReadySignal : Signal<string>
	{
		public SocialNetworkUserEmailReadySignal () 
		{
		}
	}

}
