// holds one of an agent's actions for a time
public class Constraint
{
	public enum Kind
	{
		ACTION,
	}

	public Kind kind;
	public AgentAction.Kind actionKind;
	public float lifeTime;
	public Agent agent;
	public bool finished;

	public void Update()
	{
		AgentAction action = agent.actions[actionKind];
		lifeTime -= Game.deltaTime;
		finished = lifeTime <= 0;
		action.constrained = !finished;
		if (finished)
			action.Resume();
		else
			action.Pause();
	}
}
