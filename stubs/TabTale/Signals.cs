// Stand-in for TabTale's framework: the game-flow signals and models the views share, and the publishing events (no session-start popup is ever shown).
using strange.extensions.signal.impl;

namespace TabTale
{
	public class StartSignal : Signal
	{
	}

	public class StartSceneSignal : Signal<string>
	{
	}

	public class GameStateModel
	{
		public bool GameStarted { get; set; }
	}

	public class PublishingEventsHandler
	{
		public Signal<bool> sessionStartPopupSignal = new Signal<bool>();
	}
}
