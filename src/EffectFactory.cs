/*
 * Plays or spawns the effect that an EffectSheet describes, choosing the action by the sheet's
 * kind. Sounds, camera shakes, animations and modifiers are passed to other systems or sent as
 * messages to the parent or target agent. Agents are spawned through WaveManager. Any other kind
 * is cloned from a prefab in the scene's EffectFactory list. The static factory reference is set
 * in Awake and cleared in OnDestroy, and the prefab branch of Create needs a live instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 이펙트 리스트
/// </summary>
[System.Serializable]
public class EffectResourceInfo
{
	/// <summary>
	/// Used twice: as the name under Resources/Effects for loading, and as the key that Create
	/// compares with sheet.objectName.
	/// </summary>
	public string			prefabName	= string.Empty;

	Atom	template = null;
	
	/// <summary>
	/// Loads the prefab on the first call and caches its Atom component, so later calls skip
	/// Resources.Load. The cached Atom is the template that Create clones. Its own GameObject is
	/// never placed in the scene.
	/// </summary>
	public Atom GetEffect()
	{
		if(template == null)
		{
			GameObject prefab = Resources.Load<GameObject>("Effects/" + prefabName);
			template = prefab.GetComponent<Atom>();
		}
		return template;
	}
}

public class EffectFactory : Atom
{
	public List<EffectResourceInfo>	effectInfos = new List<EffectResourceInfo>();

	public static EffectFactory factory = null;

	void Awake()
	{
		// Only one factory is expected per scene; a later Awake replaces the static reference.
		factory = this;
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnDestroy()
	{
		// 씬 전환시는 파괴 필수
		factory = null;
	}

	/// <summary>
	/// Returns the spawned agent or the cloned effect. Sound, animation, modifier and camera shake
	/// kinds return null.
	/// </summary>
	public static Atom Create( EffectSheet sheet 
	                         , Agent owner, Agent parent, Agent target = null )
	{
		if(sheet.kind == EffectSheet.Kind.SOUND)
		{
			AudioController.Play( sheet.objectName );
		}
		else
		if(sheet.kind == EffectSheet.Kind.AGENT)
		{
			Vector3 pos = Vector3.zero;
			// Any location other than PARENT_POS or TARGET_POS spawns the agent at the world
			// origin.
			if(sheet.location == EffectSheet.Location.PARENT_POS)
			{
				pos = parent.mytransform.position;
			}
			else
			if(sheet.location == EffectSheet.Location.TARGET_POS)
			{
				pos = target.mytransform.position;
			}

			Agent created = WaveManager.manager.CreateAgentNotInWave( sheet.objectName, pos );

			/* send birth message
			 */
			created.Receive( Message.EFFECT_BIRTH, owner, new object[] { parent, target, sheet } );

			return created;
		}
		else
		// 애니메이션 재생
		if(sheet.kind == EffectSheet.Kind.ANIMATION 
			|| sheet.kind == EffectSheet.Kind.ANIMATION_MINION 
			|| sheet.kind == EffectSheet.Kind.ANIMATION_FLOOR)
		{
			Atom receiver = null;
			// Only PARENT and TARGET choose a receiver.
			if(sheet.location == EffectSheet.Location.PARENT)
			{
				receiver = parent;
			}
			else
			if(sheet.location == EffectSheet.Location.TARGET)
			{
				receiver = target;
			}
			receiver.Receive( Message.PLAY_AMINATION, owner
			                  , new object[] { sheet.kind, sheet.objectName } );
		}
		else
		// 변경자
		if(sheet.kind == EffectSheet.Kind.MODIFIER )
		{
			Atom receiver = null;
			if(sheet.location == EffectSheet.Location.PARENT)
			{
				receiver = parent;
			}
			else
			if(sheet.location == EffectSheet.Location.TARGET)
			{
				receiver = target;
			}
			// Each receiver gets its own copy of the sheet's modifier, so the sheet's shared
			// instance is never changed.
			receiver.Receive( Message.ADD_MODIFIER, owner
			                  , new object[] { sheet.modifier.Clone() } );
		}
		else
		if(sheet.kind == EffectSheet.Kind.CAMERA_SHAKE )
		{
			EventManager.manager.CameraShake(sheet.level,sheet.lifeTime);
		}
		else
		{
			// The first entry whose prefabName matches is used; later duplicates are ignored.
			foreach( EffectResourceInfo info in factory.effectInfos )
			{
				if(info.prefabName == sheet.objectName)
				{
					GameObject clone = Instantiate(info.GetEffect().gameObject) as GameObject;
					Atom		effect = clone.GetComponent<Atom>();
					// The clone is activated before it receives the birth message that passes
					// parent, target and sheet.
					clone.SetActive(true);
					effect.Receive( Message.EFFECT_BIRTH, owner
					               , new object[] { parent, target, sheet } );
					return effect;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// A null effect is ignored. Otherwise its whole GameObject is destroyed, not just the
	/// component.
	/// </summary>
	public static void DestroyEffect( Atom effect )
	{
		if(effect != null)
		{
			GameObject.Destroy(effect.gameObject);
		}
	}
}
