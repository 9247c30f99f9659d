/*
 * Plays a visual effect placed by an EFFECT_BIRTH message. The effect sheet passed in decides
 * whether the effect attaches to, or copies the position of, the parent, the target, the
 * grandparent or a locator on either, and how long it lives. Update then follows a locator when
 * required, counts down either the lifetime or a dying time set by DIE_AFTER, and calls Die, which
 * hands the object to EffectFactory. The component stays disabled from Awake until a birth or
 * die-after message enables it, so Update does not run before then.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisualEffect : Atom
{
	public enum LifeStatus {ALIVE, DYING, DEAD}
	LifeStatus lifeStatus;
		
	// EFFECT_BIRTH
	EffectSheet mysheet;
	Transform mytransform;
	Transform targetTransform;
	
	/// <summary>
	/// Holds the last dot product that caused a flip toward the camera; it starts at zero.
	/// </summary>
	float cameraOrient=0;
	/// <summary>
	/// Infinite by default, so an effect that is never given a lifetime never expires.
	/// </summary>
	float lifeTime = float.PositiveInfinity;
	float dyingTime = float.PositiveInfinity;
	
	// Use this for initialization
	void Awake () 
	{
		mytransform = transform;
		
		enabled = false;
		
		lifeStatus = LifeStatus.ALIVE;
	}
	
	public override object Receive( Message message, Atom sender, params object[] args )
	{			
		if(message == Message.EFFECT_BIRTH)
		{			
			lifeStatus = LifeStatus.ALIVE;

			Agent senderAgent = (Agent)sender;
			// Expected args are the parent, the target and the effect sheet, in that order; any
			// other types make these casts throw.
			Agent parent =(Agent) args[0];
			Agent target =(Agent) args[1];
			
			mysheet = (EffectSheet) args[2];
			
			lifeTime = mysheet.lifeTime;
			
			enabled = true;
			
			List<Locator> locators = null;

			// PARENT and TARGET reparent the effect and snap it to the holder, while the _POS
			// variants only copy the position, leaving the effect free in the world.
			if(mysheet.location == EffectSheet.Location.PARENT)
			{
				mytransform.parent = parent.gameObject.transform;
				mytransform.position = mytransform.parent.position;
			}
			else if (mysheet.location == EffectSheet.Location.PARENT_POS){
				mytransform.position = parent.gameObject.transform.position;
			}
			else if(mysheet.location == EffectSheet.Location.TARGET)
			{
				mytransform.parent = target.gameObject.transform;
				mytransform.position = mytransform.parent.position;				
			} 
			else if(mysheet.location == EffectSheet.Location.TARGET_POS)
			{
				mytransform.position = target.gameObject.transform.position;				
			}
			else if(mysheet.location == EffectSheet.Location.GRAND_PARENT){
				// The grandparent variants do nothing when there is no parent or the parent has no
				// parent transform.
				if(parent!=null){
					Transform grandParentTransform = parent.mytransform.parent;
					if(grandParentTransform!= null){
						mytransform.position = grandParentTransform.position;
						mytransform.parent = grandParentTransform;
					}	
				}	
			}
			else if(mysheet.location == EffectSheet.Location.GRAND_PARENT_POS){
				if(parent!=null){
					Transform grandParentTransform = parent.mytransform.parent;
					if(grandParentTransform!= null){
						mytransform.position = grandParentTransform.position;
					}	
				}	
			}
			else if(mysheet.location == EffectSheet.Location.PARENT_TAG || mysheet.location == EffectSheet.Location.FOLLOW_PARENT_TAG){
				locators = parent.locators;
			}
			else if(mysheet.location == EffectSheet.Location.TARGET_TAG || mysheet.location == EffectSheet.Location.FOLLOW_TARGET_TAG){
				locators = target.locators;
			}
			
			if(locators != null){
				bool found = false;
				// The first locator whose kind matches wins. Follow variants keep tracking it in
				// Update, and the others clear any locator followed from an earlier birth message.
				foreach(Locator locator in locators){
					if(locator.location == mysheet.locatorKind){
						if(mysheet.location == EffectSheet.Location.FOLLOW_PARENT_TAG || mysheet.location == EffectSheet.Location.FOLLOW_TARGET_TAG){
							targetTransform = locator.transform;
						}else{
							targetTransform = null;
						}
						
						mytransform.position = locator.transform.position;
						
						if(mysheet.attachedToTag){
							Vector3 orgScale = mytransform.localScale;
							mytransform.parent = locator.transform;
							// Reparenting to the locator keeps the original local scale and
							// centers the effect on the locator.
							mytransform.localPosition = Vector3.zero;
							mytransform.localScale = orgScale;
						}
						
						if(mysheet.useTagOrientation){
							mytransform.rotation = locator.transform.rotation;
						}
						
						found = true;
						break;					
					}
				}
				
				// With no matching locator, the effect is destroyed at once; warnings are logged
				// only for the non-follow tag locations.
				if(!found){
					EffectFactory.DestroyEffect(this);
					
					if(mysheet.location == EffectSheet.Location.TARGET_TAG){
						Debug.LogWarning("Effect is destroyed because locator: "+ mysheet.location + " does not exist on target " + target.gameObject.name);
					}else if(mysheet.location == EffectSheet.Location.PARENT_TAG){
						Debug.LogWarning("Effect is destroyed because locator: "+ mysheet.location + " does not exist on parent " + parent.gameObject.name);
					}
				}
			}
		}

		else if(message == Message.DIE_AFTER){
			// Switching to DYING stops the lifetime countdown. args[0] must be a boxed float,
			// because unboxing any other type throws.
			enabled = true;
			dyingTime = (float)args[0];
			lifeStatus = LifeStatus.DYING;
		}else if(message == Message.SET_POSITION){
			mytransform.position = (Vector3) args[0];
		}
		else if(message == Message.SET_LIFETIME){
			lifeTime = (float) args[0];
		}
		
		return null;			
	}

	// Update is called once per frame
	void Update () 
	{
		if(targetTransform != null){
			
			mytransform.position = targetTransform.position;
			if(mysheet.useTagOrientation){
				mytransform.rotation = targetTransform.rotation;
			}
		}
		
		
		
		// Example: a lifetime of 2 with a deltaTime of 0.5 calls Die on the fourth frame.
		if(lifeStatus == LifeStatus.ALIVE){
			lifeTime -= Game.deltaTime;
			
			if(lifeTime <= 0){
				Die ();
			}
		}else if(lifeStatus == LifeStatus.DYING){
			dyingTime -= Game.deltaTime;
			
			if(dyingTime <= 0){
				Die ();
			}
		}
		
		// camera orientation
		if(mysheet!=null && mysheet.selfOrientToCamera){
			float dot = Vector3.Dot(CameraCtrl.sharedControl.orienter.forward, mytransform.position);
			// Starting from zero, the first flip happens when the dot is negative, and each later
			// sign change flips again. The quaternion (0,1,0,0) is a 180-degree turn about Y.
			if( (dot > 0 && cameraOrient < 0 )||(dot < 0 && cameraOrient >=0)){
				cameraOrient = dot;
				Quaternion rotationQuat = new Quaternion(0,1,0,0);
				mytransform.rotation = rotationQuat * mytransform.rotation;
			}
		}
	}
	
	protected virtual void Die(){
		EffectFactory.DestroyEffect(this);
		// Marking the effect DEAD stops both countdowns, so Update does not call Die again.
		lifeStatus = LifeStatus.DEAD;
	}
}
