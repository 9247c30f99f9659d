/*
 * Keeps named, inactive projectile templates, hands out active copies by name, and tracks every
 * live copy until it is disposed. Awake publishes the instance through the static factory field,
 * so it must run before any GetProjectile or Dispose call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileFactory : MonoBehaviour {
	
	public static ProjectileFactory factory = null;
	
	public List<GameObject> templates = new List<GameObject>();
	
	public List<Projectile> existingProjectiles = new List<Projectile>();
	
	void Awake () {
		factory = this;
		foreach (GameObject template in templates) {
			template.SetActive(false);	
		}
	}
	
	/// <summary>
	/// Returns a copy of the first template whose name matches exactly, or null when none matches.
	/// </summary>
	public Projectile GetProjectile(string name) {
		foreach (GameObject template in templates) {
			if (template.name == name) {
				GameObject dupe = GameObject.Instantiate(template) as GameObject;
				dupe.SetActive(true);
				Projectile projectile = dupe.GetComponent<Projectile>();
				existingProjectiles.Add(projectile);
				return projectile;
			}
		}
		return null;
	}
	
	public void Dispose( Projectile projectile ) {
		existingProjectiles.Remove(projectile);
		Destroy(projectile.mytransform.gameObject);	
	}
	
	public void ReevaluateProjectilePositions() {
		foreach (Projectile projectile in existingProjectiles) {
			projectile.Receive(Message.SET_POSITION, null);	
		}
	}
}
