using UnityEngine;

/// <summary>
/// Subclass of NPCAction, for an NPC to go stand at a location.  
/// </summary>
public class NPCStand : NPCAction {


	
	/// <summary>
	/// Stores the same NPC in both agent and npc fields.
	/// </summary>
	public NPCStand(NPC agent) {
		this.agent = agent;
		npc = agent;
		kind = Kind.Move;
	}
	


	
}
