// an action of a non-player character
public class NPCAction : AgentAction
{
	public NPC npc;

	public NPCAction()
	{
	}

	public NPCAction(NPC npc, Kind kind)
	{
		this.agent = npc;
		this.npc = npc;
		this.kind = kind;
	}
}
