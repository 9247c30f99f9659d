/// <summary>
/// Runs one wave of enemy groups as a state machine: updateTask holds Idle, StartOffset,
/// StandardUpdate or Finishing, and Update calls the current one each tick. Setup resets run state,
/// links each group to the next in list order and returns the total enemy count; Start then counts
/// down timeOffset, after which the first group and any AFTER_WAVE_START groups start. When every
/// group reports finished, a closing delay based on the last group's spawn counts runs before
/// finished becomes true.
/// </summary>
public class Wave {
	
	public static string TagName = "Wave";
	
	public string name = string.Empty;
	public float timeOffset = 0;
	public bool finishedSpawning = false;
	public enum StartType {
		AFTER_PREVIOUS_WAVE_SPAWNED = 0,
		AFTER_PREVIOUS_WAVE_KILLED = 1
	}
	public StartType startType = StartType.AFTER_PREVIOUS_WAVE_SPAWNED;
	public int order = 1; // first wave is 1
	
	/// <summary>
	/// Seconds left in the active countdown; infinite after Setup and -1 once a countdown has run
	/// out.
	/// </summary>
	public float timeLeft = float.PositiveInfinity;
	
	bool started = false; 
	public bool finished = false;
	
	public System.Collections.Generic.List<WaveGroup> groups = new System.Collections.Generic.List<WaveGroup>();
	
	delegate void UpdateDelegate();
	UpdateDelegate updateTask;
	
	public int totalEnemies;
	
	public int Setup()
	{
		this.timeLeft = float.PositiveInfinity;
		started = false;
		finished = false;
		finishedSpawning = false;
		WaveGroup lastGroup = null;
		totalEnemies = 0;
		foreach( WaveGroup d in this.groups)
		{
		 	totalEnemies += d.Setup();
			if(lastGroup != null)
				lastGroup.next = d;
			lastGroup = d;
		}
		
		// Gives Update something to call before Start, which later replaces the delegate by plain
		// assignment.
		updateTask += Idle;
		return totalEnemies;
	}
	
	public void Start()
	{
		// A wave with no groups is marked finished at once and its state is left unchanged.
		if(this.groups.Count == 0)
		{
			this.finished = true;
			return;
		}
		this.started = true;
		this.finished = false;		
		this.timeLeft = this.timeOffset;	
		this.updateTask = StartOffset;		
		
	}
	
	public float SpeedUpStart()
	{
		float result = 0.0f;
		
		// Only acts during the start countdown; e.g. timeOffset 10 with 4 seconds left returns 0.4
		// and skips the rest, otherwise it returns 0.
		if ( updateTask == StartOffset ) {
			result = this.timeLeft / this.timeOffset;
			this.timeLeft = 0;
		}
		 
		return result;
	}
	
	void Idle()
	{
	}
	
	void StartOffset()
	{
		timeLeft -= Game.deltaTime;	
		if(timeLeft <= 0)
		{
			// -1 marks the countdown as spent.
			timeLeft = -1;
			
			foreach(WaveGroup w in this.groups)
				if(w.startType == WaveGroup.StartType.AFTER_WAVE_START || w == this.groups[0])
					w.Start();
			
			this.updateTask = StandardUpdate;
		}
	}
	
	void StandardUpdate()
	{
		int doneGroups = 0;
		foreach(WaveGroup w in this.groups)
		{
			w.Update();
			if(w.finished)
			{
				doneGroups++;
				// This runs on every tick while the group stays finished, not just once.
				if(w.next != null )
				   w.next.Start();				
			}
		}
		if( doneGroups == this.groups.Count )
		{
			WaveGroup last = this.groups[this.groups.Count-1];
			this.timeLeft = 0;			
			foreach(SpawnDef sd in last.spawns)
			{
				// Last group spawns of 3 and 2 instances with an extension of 0.5 give a closing
				// delay of 2.5 seconds.
				this.timeLeft += sd.numInstances * Sheets.gameSheet.waveEndTimeExtensionPerEnemy;
			}
			
			this.updateTask = Finishing;
			
		}
	}
	
	void Finishing()
	{
		timeLeft -= Game.deltaTime;	
		if(timeLeft <= 0)
		{
			timeLeft = -1;

			this.finished = true;
			this.updateTask = Idle;
		}
	}
	
	public void Update()
	{
		this.updateTask();
	}
	
	public static Wave CreateFromXml(System.Xml.XmlNode xml)
	{
		Wave resultWave = new Wave();
		resultWave.Load(xml);
		return resultWave;
	}
	
	public Wave Clone()
	{
		// Only configuration and deep-cloned groups are copied; run state stays at defaults, so
		// Setup is needed before use.
		Wave result = new Wave();
		result.name = this.name;
		result.startType = this.startType;
		result.order = this.order;
		result.timeOffset = this.timeOffset;
		
		foreach (WaveGroup group in this.groups)
		{
			result.groups.Add(group.Clone());
		}
		
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		
		System.Xml.XmlAttribute xattr = null;
		xattr = xml.Attributes["name"];
        if (xattr != null)
			this.name = xattr.Value;
		
		xattr = xml.Attributes["startType"];
        if (xattr != null)
		{
			this.startType = (Wave.StartType)System.Enum.Parse(typeof(Wave.StartType), xattr.Value);
		}
		
		xattr = xml.Attributes["order"];
        if (xattr != null)
			int.TryParse(xattr.Value, out this.order);
		
		xattr = xml.Attributes["timeOffset"];
        if (xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.timeOffset);
		
	    // Only WaveGroup children are read, in document order, and groups already in the list are
	    // kept.
	    foreach (System.Xml.XmlNode child in xml.ChildNodes)
		{
			if(child.Name != WaveGroup.TagName)
				continue;
			WaveGroup wg = WaveGroup.CreateFromXml(child);
			if(wg != null)
				this.groups.Add(wg);
		}
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(Wave.TagName);
		writer.WriteAttributeString("name", this.name);
		writer.WriteAttributeString("order", this.order.ToString());
		writer.WriteAttributeString("startType", this.startType.ToString());
		writer.WriteAttributeString("timeOffset", this.timeOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		foreach(WaveGroup wg in this.groups)
			wg.Save(writer);
		
		writer.WriteEndElement();
	}
	
	public string DebugLog(string indent)
	{
		string s = indent + "Wave\n";
		
		s = s + indent + "name: " + this.name + "\n";
		s = s + indent + "timeOffset: " + this.timeOffset + "\n";
		
		foreach(WaveGroup wg in this.groups)
			s = s + wg.DebugLog(indent + "\t") + "\n";
		
		return s;
	}
}
