// Stand-in for TabTale's framework: the rate-us service's interface (the game's RateUs implements it).
namespace TabTale
{
	public enum RateUsDialogResult
	{
		Close,
		Rate,
		Later
	}

	public interface IRateUsService
	{
		bool SmallSatisfactionPointReached();
		bool LargeSatisfactionPointReached();
		bool ShouldShowRateUs();
		void SetActive(bool active);
		void DialogResultEvent(RateUsDialogResult result, bool neverShow);
	}
}
