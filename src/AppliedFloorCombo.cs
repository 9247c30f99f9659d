using System.Collections.Generic;

// a floor combo as applied to one agent: what to take back when it ends
public class AppliedFloorCombo
{
	public FloorComboDescription comboDescription;
	public List<TraitModifier> appliedModifiers;
	public List<Atom> appliedEffects;
}
