/*
 * Extends VisualEffect so that, when it dies, child elements marked ON_DEATH are activated,
 * unparented, moved to their own target location and told to die after their own lifetime, letting
 * them outlive the effect. DetachableEffectComponent holds these per-element settings; this class
 * acts only on the ON_DEATH timing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DetachableEffectComponent {
	public Transform detachTargetLocation;

	public GameObject elementToDetach;
	public float detachAfterTime;

	public enum DetachTime{
		ON_BIRTH,
		ON_DEATH,
		AFTER_TIME
	}

	public DetachTime whenToDetach = DetachTime.ON_DEATH;
	public float lifeTimeAfterDetach = 1;
}

public class VisualEffectWithDetachables : VisualEffect
{

	public List<DetachableEffectComponent> detachableElements = new List<DetachableEffectComponent>();
	
	
	protected override void Die(){
		foreach(DetachableEffectComponent detachable in detachableElements){
			if(detachable.whenToDetach == DetachableEffectComponent.DetachTime.ON_DEATH){
				detachable.elementToDetach.SetActive(true);
				Transform detachTransform = detachable.elementToDetach.transform;
				// Unparenting before base.Die leaves the element placed in the world, independent
				// of the effect's transform.
				detachTransform.parent = null;
				detachTransform.position = detachable.detachTargetLocation.position;

				Atom atom = detachable.elementToDetach.GetComponent<Atom>();
				
				if(atom != null){
					// Elements without an Atom component stay active with no expiry.
					atom.Receive(Message.DIE_AFTER, null, detachable.lifeTimeAfterDetach);
				}
			}
		}

		base.Die();
	}
}
