// One hero of the heroes' list: which hero, and whether the player has him yet.
public class HeroItemDefinition
{
	public string heroID;
	public bool locked;
}
