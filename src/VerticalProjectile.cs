/*
 * Moves a projectile straight up or down at its trait speed, randomly made faster or slower by a
 * fixed percentage at init. It disposes of the projectile once it passes a margin above the tower
 * roof or below the ground floor; an upward one leaving also raises the
 * missile-exploded-in-the-air event.
 */
using UnityEngine;

public class VerticalProjectile : Projectile {
	public EDirection direction = EDirection.DOWN;
	
	int directionValue;
	public int speedVariabilityPercent;
	
	protected override void Init () {
		base.Init ();
		
		
		// Any other direction leaves directionValue unchanged.
		if (direction == EDirection.DOWN){
			directionValue = -1;			
		}
		else if (direction == EDirection.UP){
			directionValue = 1;
		}
		
		float speedPercentage = speedVariabilityPercent/100f;
		
		// The sign picks faster or slower with equal odds; Mathf.Sign returns 1 for zero. Example:
		// 20 percent on speed 10 gives 12 or 8.
		speedPercentage *= Mathf.Sign(Random.Range(-100f, 100f));
		
		traits.speed += traits.speed * speedPercentage;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = mytransform.position;
		
		pos.y +=  traits.speed* Game.deltaTime * directionValue;
		mytransform.position = pos;
		
		if(direction == EDirection.UP){
			if(pos.y > Tower.sharedTower.roofPos.y + 10.799999f){
				ProjectileFactory.factory.Dispose(this);
				
				EventManager.manager.missileExplodedInTheAir();
				
			}
		}else if(direction == EDirection.DOWN){			
			if(pos.y < Tower.sharedTower.groundFloor.mytransform.position.y - 10.799999f){
				ProjectileFactory.factory.Dispose(this);
			}
		}
	}
}
