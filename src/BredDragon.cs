/*
 * Writes a bred dragon as a JSON object holding its name and availability; availability starts as
 * true.
 */
using LitJson;

public class BredDragon
{
	public string name;
	public bool available = true;

	public BredDragon()
	{
	}

	public BredDragon(string name)
	{
		this.name = name;
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write(name);
		writer.WritePropertyName("available");
		writer.Write(available);
		writer.WriteObjectEnd();
	}
}
