using LitJson;

public class HeroState
{
	public string prefabName;
	public bool purchased;

	public HeroState()
	{
	}

	// A hero that is free and waits for no island is the player's from the start.
	public HeroState(string prefabName)
	{
		this.prefabName = prefabName;
		HeroDef def = Sheets.mapSheet.heroDefs[prefabName];
		purchased = def.realMoneyPrice == -1 && def.unlocksAfterIsland == string.Empty;
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("prefabName");
		writer.Write(prefabName);
		writer.WritePropertyName("purchased");
		writer.Write(purchased);
		writer.WriteObjectEnd();
	}
}
