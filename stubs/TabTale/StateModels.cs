// Stand-in for TabTale's framework: the currency and rate-us state models, saved under Application.persistentDataPath.
using System;

namespace TabTale
{
	public class CurrencyStateData : IStateData
	{
		public int gold;
		public int gems;

		public string GetStateName() { return "currencyState"; }
		public IStateData Clone() { return (IStateData)MemberwiseClone(); }
	}

	public class CurrencyStateModel : StateModel<CurrencyStateData>
	{
		public int gold
		{
			get { return _data.gold; }
			set { _data.gold = value; }
		}

		public int gems
		{
			get { return _data.gems; }
			set { _data.gems = value; }
		}

		public void SaveData()
		{
			Save();
		}
	}

	public class RateUsStateData : IStateData
	{
		public int satisfactionPoints;
		public bool neverShow;
		public DateTime lastDisplayed = DateTime.MinValue;
		public string lastUpdateVersion = string.Empty;

		public string GetStateName() { return "rateUsState"; }
		public IStateData Clone() { return (IStateData)MemberwiseClone(); }
	}

	// Each setter saves.
	public class RateUsStateModel : StateModel<RateUsStateData>
	{
		public int SatisfactionPoints
		{
			get { return _data.satisfactionPoints; }
			set { _data.satisfactionPoints = value; Save(); }
		}

		public bool NeverShow
		{
			get { return _data.neverShow; }
			set { _data.neverShow = value; Save(); }
		}

		public DateTime LastDisplayed
		{
			get { return _data.lastDisplayed; }
			set { _data.lastDisplayed = value; Save(); }
		}

		public string LastUpdateVersion
		{
			get { return _data.lastUpdateVersion; }
			set { _data.lastUpdateVersion = value; Save(); }
		}
	}
}
