public class Alert
{
	public enum Kind {NONE, STATS, FLOOR, POWER, GUIDE_BOOK, RM_STORE, HERO_UNLOCKED, MAP};

	public enum Phase {NEW = 0, STARTED, DONE};

	public Kind kind;
	public Phase phase;
	public string name;
	public string heroID;
	public int level;

	// Raises the alert in HQ.center.alerts, or updates the one already raised for the same item.
	public static Alert createAlert(Kind kind, Phase phase, int level, string name, string heroID, out bool brandNew)
	{
		Alert alert = HQ.center.alerts.Find(a => a.kind == kind && a.name == name && a.heroID == heroID);
		brandNew = alert == null;
		if (brandNew)
		{
			alert = new Alert();
			alert.kind = kind;
			alert.name = name;
			alert.heroID = heroID;
			HQ.center.alerts.Add(alert);
		}
		alert.phase = phase;
		alert.level = level;
		return alert;
	}
}
