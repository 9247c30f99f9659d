/*
 * Declares a signal that hands one GameElementData to its listeners.
 */
using strange.extensions.signal.impl;
namespace TabTale
{
	public class RewardClaimedSignal : Signal<GameElementData>{}	
}
