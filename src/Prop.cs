/*
 * Scenery agent that can replay a default animation, face the camera, play animations on request
 * and fire its on-spawn effects when told to appear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Prop : Agent {
	
	public List<EffectSheet> effects;
	public string defaultAnimation = string.Empty;
	public bool revertToDefaultAnim = true;
	
	void Awake () {
		mytransform = transform;
		if (anim == null) {
			anim = animation;
		}
	}
	
	public bool lookAtCamera = false;
	
	protected virtual void Start () {
		// With neither camera facing nor a default animation there is no per-frame work, so the
		// component disables itself.
		if (!lookAtCamera && defaultAnimation.Length == 0) {
			this.enabled = false;
		}
	}
	
	void Update() {
		if (anim != null && anim != null && !anim.isPlaying && defaultAnimation.Length > 0) {
			anim.Play(defaultAnimation);
		}
	}
	
	void LateUpdate () {
		if (lookAtCamera)
			mytransform.LookAtCamera(null);
	}
	
	public override object Receive( Message message, Atom sender, params object[] args) {
		
		if (message == Message.PLAY_AMINATION) {
			if (anim != null) {
				// The clip name is taken from the second message argument.
				anim.Play((String) args[1]);
			}
		}
		else if (message == Message.APPEAR) {
			if (effects != null) {
				foreach (EffectSheet sheet in effects) {
					if (sheet.occurance == EffectSheet.Occurance.ON_SPAWN) {
						EffectFactory.Create(sheet, this, this, null);
					}
				}
			}
		}
		
		return null;
	}
}
