using UnityEngine;

public class Roof : Floor
{
    //a child transform in the center of the room
    public Transform spawnPoint;

    //number of guests in the room
    public int numGuests;

    //outer door visual
    public GameObject visualDoorLevel1;
    //inner door visual
    public GameObject visualDoorLevel2;

    public bool playsAnims = true;
 
    // When player enters room close door if empty
    void OnTriggerEnter(Collider other)
    {
        // Only the player counts, and nothing counts while playsAnims is false.
        if (!playsAnims || other.gameObject.tag != "Player")
        {
            return;
        }
		numGuests ++;
        // if player is the only guest close the door
        if (numGuests == 1)
        {
			AudioController.Play("Door_close");
            animation.Play("close");
            // Queued after "close" so the door stays in its closed pose.
            animation.PlayQueued("closed");
        }
    }

    // When player exits the room, open the door if empty
    void OnTriggerExit(Collider other)
    {
        if ( !playsAnims || other.gameObject.tag != "Player")
        {
            return;
        }
		numGuests --;
        if (numGuests == 0)
        {
			AudioController.Play("Door_open");
            animation.Play("open");
            animation.PlayQueued("opened");
        }
    }
}
