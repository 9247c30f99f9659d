/*
 * Placed at the ground floor by Tower.Init; it plays Baron_spawn when an NPC using one of the
 * listed sheet names enters, unless that sound is already playing.
 */
using UnityEngine;

public class TowerBottomReached : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		NPC npc = other.GetComponent<NPC>();
		if(npc == null) return;
		if(npc.defaultSheetName == "BaronBlood" || npc.defaultSheetName == "BaronBeyond" || npc.defaultSheetName == "BaronElectric" || npc.defaultSheetName == "BaronGilded" || npc.defaultSheetName == "BaronNecro" || npc.defaultSheetName == "BaronShaking")
		{
			if(!AudioController.IsPlaying("Baron_spawn"))	AudioController.Play("Baron_spawn");
		}
	}
}
