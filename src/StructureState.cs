/*
 * Tracks a structure's current amount and the highest amount ever set. The amount setter raises
 * maxAmountOwned, and ToJson writes all three values as one JSON object.
 */
using LitJson;

public class StructureState
{
	public string name;
	public int maxAmountOwned;
	int _amount;

	public int amount
	{
		get { return _amount; }
		set
		{
			_amount = value;
			// Lowering amount never lowers the maximum: setting 5 and then 2 leaves maxAmountOwned
			// at 5.
			if (_amount > maxAmountOwned)
			{
				maxAmountOwned = _amount;
			}
		}
	}

	public StructureState()
	{
	}

	public StructureState(string name)
	{
		this.name = name;
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write(name);
		writer.WritePropertyName("amount");
		writer.Write(amount);
		writer.WritePropertyName("maxAmountOwned");
		writer.Write(maxAmountOwned);
		writer.WriteObjectEnd();
	}
}
