/*
 * Stores the tutorial progress flags in a Data object saved under the state name tutorialState,
 * with one property forwarding to each flag. The setters only change the in-memory Data, and
 * SaveData calls the base Save to write it.
 */
namespace TabTale
{
	public class TutorialStateModel : StateModel<TutorialStateModel.Data>
	{
		public class Data : IStateData
		{
			/// <summary>
			/// Every flag starts false, so a fresh Data means no tutorial step has started or
			/// finished.
			/// </summary>
			public bool shopOpenTutorialStarted;
			public bool shopUpgradeTutorialStarted;
			public bool shopUpgradeTutorialDone;
			public bool mageUnlockOpenShopStarted;
			public bool mageUnlockOpenShopDone;
			public bool mageUnlockSelectStarted;
			public bool mageUnlockSelectDone;
			public bool floorSelectionTutorialDone;
			public bool powerSelectionTutorialDone;

			public string GetStateName() { return "tutorialState"; }
			/// <summary>
			/// A memberwise copy is complete here, because every field is a bool and the clone
			/// shares nothing with its original.
			/// </summary>
			public IStateData Clone() { return (IStateData)MemberwiseClone(); }
		}

		public bool shopOpenTutorialStarted { get { return _data.shopOpenTutorialStarted; } set { _data.shopOpenTutorialStarted = value; } }
		public bool shopUpgradeTutorialStarted { get { return _data.shopUpgradeTutorialStarted; } set { _data.shopUpgradeTutorialStarted = value; } }
		public bool shopUpgradeTutorialDone { get { return _data.shopUpgradeTutorialDone; } set { _data.shopUpgradeTutorialDone = value; } }
		public bool mageUnlockOpenShopStarted { get { return _data.mageUnlockOpenShopStarted; } set { _data.mageUnlockOpenShopStarted = value; } }
		public bool mageUnlockOpenShopDone { get { return _data.mageUnlockOpenShopDone; } set { _data.mageUnlockOpenShopDone = value; } }
		public bool mageUnlockSelectStarted { get { return _data.mageUnlockSelectStarted; } set { _data.mageUnlockSelectStarted = value; } }
		public bool mageUnlockSelectDone { get { return _data.mageUnlockSelectDone; } set { _data.mageUnlockSelectDone = value; } }
		public bool floorSelectionTutorialDone { get { return _data.floorSelectionTutorialDone; } set { _data.floorSelectionTutorialDone = value; } }
		public bool powerSelectionTutorialDone { get { return _data.powerSelectionTutorialDone; } set { _data.powerSelectionTutorialDone = value; } }

		public void SaveData()
		{
			Save();
		}
	}
}
