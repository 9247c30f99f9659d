using UnityEngine;

/// <summary>
/// Subclass of NPCAction, for an NPC to go to a location.  
/// </summary>
public class NPCMove : NPCAction {


	
	/// <summary>
	/// Stores the same NPC in both agent and npc, kind Move.
	/// </summary>
	public NPCMove(NPC agent) {
		this.agent = agent;
		npc = agent;
		kind = Kind.Move;
	}
	
	
}
