/// <summary>
/// Gold and gem gains, held as two plain integer fields.
/// </summary>
public class Rewards
{
	public int goldGain;
	public int gemsGain;
}
