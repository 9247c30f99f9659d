using System;

// a combo one floor of the tower can give, and whether the floors around it make it work
[Serializable]
public class FloorComboDescription
{
	public FloorCombo combo;
	public bool isActive;
	public Floor myFloor;

	public FloorCombo.Relation isEqual(FloorComboDescription other)
	{
		if (combo == other.combo)
			return FloorCombo.Relation.Equal;
		if (combo.name != other.combo.name || combo.level == other.combo.level)
			return FloorCombo.Relation.Different;
		return combo.level > other.combo.level ? FloorCombo.Relation.Stronger : FloorCombo.Relation.Weaker;
	}
}
