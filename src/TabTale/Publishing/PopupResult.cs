/*
 * Pairs a popup's end result with an optional payload; casting a bare end result gives one whose
 * payload is null.
 */
namespace TabTale.Publishing
{
	public struct PopupResult 
	{
		public PopupEndResult Result;
		public object Payload;

		public PopupResult(PopupEndResult result, object payload = null)
		{
			Result = result;
			Payload = payload;
		}

		public static explicit operator PopupResult(PopupEndResult result)
		{
			return new PopupResult (result);
		}
	}

}
