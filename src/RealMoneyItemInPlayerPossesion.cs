/// <summary>
/// One real-money item the player owns, stored as four strings; PlayerStateModel keeps a list of
/// them.
/// </summary>
public class RealMoneyItemInPlayerPossesion
{
	public string name;
	public string iconName;
	public string itemID;
	public string itemKind;
}
