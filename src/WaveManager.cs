/*
 * Runs the enemy waves of the current wave set. After a warm-up countdown taken from the wave set,
 * it starts waves one at a time, updates the active ones each frame, and raises allWavesKilled
 * once the last wave has started, every wave is finished and no tracked enemy remains.
 * AgentResourceInfo maps a sheet name to a prefab under Resources/Prefabs, loaded once and then
 * cached, and WaveManager instantiates agents from it. The static manager field points to the most
 * recently awakened instance and is cleared on destroy, together with the event handlers added in
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AgentResourceInfo
{
	public string agentName = string.Empty;
	public string prefabName = string.Empty;
	private Agent template;
	
	public Agent GetAgent()
	{
		// If the prefab is missing, Resources.Load returns null and this line throws.
		if (template == null)
			template = Resources.Load<GameObject>("Prefabs/" + prefabName).GetComponent<Agent>();
		return template;
	}
}

public class WaveManager : Atom
{
	public enum State{
		IDLE,
		WARM_UP,
		NORMAL_WAVES_MODE,
		SINGLE_WAVE_MODE
	}

	public static WaveManager manager = null;
	private State state = State.IDLE;
	
	/// <summary>
	/// Preffered wave update mode will get activated after warmup period if cannon is in single wave mode. default is normal wave mode.
	/// </summary>
	private State preferredWaveUpdateMode = State.NORMAL_WAVES_MODE;
	
	/// <summary>
	/// Reads -1 until the first wave has started.
	/// </summary>
	public int waveIndexGlobal
	{
		get { return waveIndex; }
	}
	
	public List<AgentResourceInfo> agentInfos = new List<AgentResourceInfo>();
	
	public  Atom gyrocopterAlert;

	/// <summary>
	/// The distance between successive spawned units.
	/// </summary>
	/// 
	public float spawnDistance = 5.0f;
	
	Dictionary<string, AgentResourceInfo> nameToAgentMap = new Dictionary<string, AgentResourceInfo>();
	[HideInInspector]
	Transform mytransform;
	
	List<Agent> spawned = new List<Agent>();
	
	List<Wave> activeWaves = new List<Wave>();
	int waveIndex = -1;
	
	[HideInInspector]
	public int lastSpawnedWaveInWaveSetForGA = -1;
	
	Vector3 lastSpawnPos;
	Vector3 originalSpawnPos;
	public int totalEnemies = 0;
	public int totalSpawned = 0;
	
	void Awake()
	{
		manager = this;
		mytransform = transform;
		
		lastSpawnPos = mytransform.position;
		
		foreach(AgentResourceInfo r in agentInfos)
		{
			// If two entries share an agentName, the later one wins.
			nameToAgentMap[r.agentName] = r;				
		}
		
		EventManager.manager.enemyKilled += EnemyKilled;
		EventManager.manager.agentChangedFaction += AgentChangedFaction;
		
		state = State.IDLE;
	}
	
	void Start()
	{
		if (HQ.center.currentWaveSet == null)
			HQ.center.SetupWaveSet(string.Empty);
		
		if (HQ.center.currentWaveSet.waves.Count != 0)
		{
			totalEnemies = 0;
			foreach(Wave wave in HQ.center.currentWaveSet.waves)
			{
				// totalEnemies is the sum of what each wave's Setup returns.
				totalEnemies += wave.Setup();
			}
		}
		
		// The spawn origin is 5 units below the ground floor's first waypoint. GetSpawnPos steps
		// it left by spawnDistance on each call, and LateUpdate resets it every frame. Example:
		// three spawns in one frame from x 0 land at -5, -10 and -15.
		lastSpawnPos = Tower.sharedTower.groundFloor.waypoints[0].transform.position;
		lastSpawnPos.y -= 5.0f;
		
		originalSpawnPos = lastSpawnPos;
		
		state = State.WARM_UP;
		
		lastSpawnedWaveInWaveSetForGA = -1;
	}
	
	void Update()
	{
		if(state == State.WARM_UP){
			WarmUp();
		}else if (state == State.NORMAL_WAVES_MODE)
		{
			WaveUpdates();
		}else if(state == State.SINGLE_WAVE_MODE){
			SingleWaveModeUpdates();
		}
	}
	
	public void SetWaveUpdateModeNormal()
	{
		preferredWaveUpdateMode = State.NORMAL_WAVES_MODE;
	}
	
	public void SetWaveUpdateModeSingleWave()
	{
		preferredWaveUpdateMode = State.SINGLE_WAVE_MODE;
	}
	
	void WarmUp(){
		
		// The countdown consumes waitAtStart on the shared wave set itself. In single wave mode,
		// no wave is started here.
		HQ.center.currentWaveSet.waitAtStart -= Game.deltaTime;
		
		if(HQ.center.currentWaveSet.waitAtStart <= 0){
			waveIndex = -1;
			state = preferredWaveUpdateMode;
			if(preferredWaveUpdateMode == State.NORMAL_WAVES_MODE){
				StartNextWave();
			}
			
			
		}
	}
	
	void WaveUpdates()
	{
		bool didAnyWaveFinish = false;
		
		foreach (Wave wave in activeWaves)
		{
			wave.Update();
			
			if (wave.finished)
				didAnyWaveFinish = true;
		}
		
		// In normal mode, the next wave starts once the most recently started one finishes. With
		// no active wave, nothing starts here.
		if ((activeWaves.Count > 0) && (activeWaves[activeWaves.Count -1].finished)){
			StartNextWave();
		}
		
		if (didAnyWaveFinish)
		{
			// Removing in reverse keeps the remaining indices valid.
			for (int i = activeWaves.Count - 1; i >= 0; i--)
			{
				if (activeWaves[i].finished)
				{
					activeWaves.RemoveAt(i);
				}
			}
			// the last enemies may have died before the last wave finished
			EnemyKilled(null, mytransform.position);
		}
		
	}
	
	void SingleWaveModeUpdates()
	{
		foreach (Wave wave in activeWaves)
		{
			wave.Update();
		}
		
		// Single wave mode only updates and prunes; new waves must come from StartNextWave or
		// SpeedUpCurrentWaveWait.
		for (int i = activeWaves.Count - 1; i >= 0; i--)
		{
			if (activeWaves[i].finished)
			{
				activeWaves.RemoveAt(i);
			}
		}		
	}
	
	public bool StartNextWave()
	{
		// The index advances only while waves remain, and the method returns false once the last
		// one has started.
		if (waveIndex < HQ.center.currentWaveSet.waves.Count - 1)
		{	
			waveIndex++;
			Wave wave = HQ.center.currentWaveSet.waves[waveIndex];
			wave.Start();
			lastSpawnedWaveInWaveSetForGA = waveIndex;
			EventManager.manager.waveCountdownStart(wave.timeOffset, wave.name);
			
			activeWaves.Add(wave);
			return true;
		}
		
		return false;
	}
	
	public int SpeedUpWaveOffsetForActiveWaves()
	{
		float skippedWaitFraction = 0;
		foreach (Wave wave in activeWaves)
		{
			skippedWaitFraction += wave.SpeedUpStart();
		}
		
		// Example: active waves returning 0.5 and 0.3 give 5 + round(36) = 41 ore; with no active
		// waves the reward is still 5.
		int oreReward = 5 + Mathf.RoundToInt(skippedWaitFraction * 45);
		
		Game.manager.AddOre(oreReward, Game.ResourceOrigin.START_WAVE_REWARD);
		
		return oreReward;
	}
	
	/// <summary>
	/// Leaves warm-up without starting a wave. In normal mode, WaveUpdates then starts nothing
	/// until StartNextWave is called.
	/// </summary>
	public void SkipWarmupButDontStartWaves(){
		if(state == State.WARM_UP){
			state = preferredWaveUpdateMode;
			waveIndex = -1;
		}
	}
	
	public void SpeedUpCurrentWaveWait()
	{
		
		// During warm-up, the first wave starts immediately whatever the preferred mode is, and
		// then the first active wave is hurried.
		if(state == State.WARM_UP){
			state = preferredWaveUpdateMode;
			waveIndex = -1;
			StartNextWave();
		}
		
		if (activeWaves.Count > 0)
			activeWaves[0].SpeedUpStart();
	}
	
	void LateUpdate()
	{
		lastSpawnPos = originalSpawnPos;
	}
	
	
	public Vector3 GetSpawnPos()
	{
		lastSpawnPos.x -= spawnDistance;
		return lastSpawnPos;
	}
	
	public Agent CreateAgentNotInWave (string sheetName, Vector3 atPosition)
	{
		// An unknown sheet name throws KeyNotFoundException. Agents made here are not tracked in
		// spawned, so they never delay allWavesKilled.
		Agent template = nameToAgentMap[sheetName].GetAgent();
		GameObject go = Instantiate(template.gameObject, atPosition, Quaternion.identity) as GameObject;
		Agent agent = go.GetComponent<Agent>();
		go.SetActive(true);
		return agent;
	}
	
	public Agent CreateAgent (string sheetName, Vector3 atPosition)
	{
		Agent template = nameToAgentMap[sheetName].GetAgent();
		GameObject go = Instantiate(template.gameObject, atPosition, Quaternion.identity) as GameObject;
		Agent agent = go.GetComponent<Agent>();
		go.SetActive(true);
		spawned.Add(agent);
		// Appending the running count gives each tracked agent a distinct object name.
		go.name += spawned.Count.ToString();
		totalSpawned++;
		
		return agent;
	}
	
	public Agent CreateFootman () {
		string level = HQ.center.mapState.powerItemStates[30].currentLevel.ToString();
		Agent footman = CreateAgentNotInWave("Footman_level" + level, Tower.sharedTower.roof.spawnPoint.position);
		footman.Receive(Message.APPEAR, null);
		footman.Receive(Message.SET_POSITION, null);
		return footman;
	}
	
	public Agent CreateMageDefender()
	{
		Agent mage = CreateAgentNotInWave("MageDefender", Game.manager.theBase.mytransform.position);
		mage.Receive(Message.SET_POSITION, null);
		return mage;	
	}
	
	public bool HasMoreWaves ()
	{
		if (waveIndex < HQ.center.currentWaveSet.waves.Count - 1)
			return true;
		return false;
	}
	
	void OnDestroy ()
	{
		manager = null;
		
		EventManager.manager.enemyKilled -= EnemyKilled;
		EventManager.manager.agentChangedFaction -= AgentChangedFaction;
	}
	
	void EnemyKilled (Agent enemy, Vector3 position)
	{
		spawned.Remove(enemy);
		
		// allWavesKilled needs the last wave to have started, no tracked enemy left, and every
		// wave in the set finished.
		if (waveIndex >= HQ.center.currentWaveSet.waves.Count - 1 && spawned.Count == 0)
		{
			bool notFinished = false;
			foreach (Wave w in HQ.center.currentWaveSet.waves)
			{
				if (!w.finished)
				{
					notFinished = true;
					break;
				}
			}	
			
			if (!notFinished)
			{
				EventManager.manager.allWavesKilled();
			}
		}
	}
	
	void AgentChangedFaction (Agent agent)
	{
	  // Agents that stop being enemies no longer count toward the remaining enemies.
	  if (!agent.kind.isOfAgentKind(AgentSheet.Kind.ENEMY))
			spawned.Remove(agent);
	}
	
	
	#region Atom
	
	public override object Receive ( Message message, Atom sender, params object[] args )
	{
		// Every message is ignored.
		return null;
	}
	#endregion
}
