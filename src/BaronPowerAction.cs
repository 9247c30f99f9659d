/// <summary>
/// Signature for callbacks that take one baron power and return nothing.
/// </summary>
public delegate void BaronPowerAction(BaronPower power);
