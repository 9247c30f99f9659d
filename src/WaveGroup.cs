/// <summary>
/// One group of spawns in a wave. Setup starts AFTER_WAVE_START groups at once and holds the rest
/// on an endless timer until Start; Start sets the countdown to startTimeOffset, and Update,
/// counting down by Game.deltaTime, creates each spawn's instances through WaveManager.manager at
/// 0, then finishes. Load, Save and Clone carry only the settings and spawns.
/// </summary>
public class WaveGroup {
	
	public static string TagName = "WaveGroup";
	
	public int order = 0;
	public StartType startType = StartType.AFTER_PREVIOUS_GROUP_START;
	public float startTimeOffset = 0;
	
	public System.Collections.Generic.List<SpawnDef> spawns = new System.Collections.Generic.List<SpawnDef>();
	
	public float timeLeft = float.PositiveInfinity;
	
	/// <summary>
	/// Start acts only once per object; a second call does not restart the countdown.
	/// </summary>
	bool started = false;
	public bool finished = false;
	public WaveGroup next = null;
	
	/// <summary>
	/// Returns how many agents the group will create, e.g. spawns of 3 and 2 give 5.
	/// </summary>
	public int Setup()
	{
		this.finished = false;
		if( this.startType == StartType.AFTER_WAVE_START)
				this.Start();
		else if( this.startType == StartType.AFTER_PREVIOUS_GROUP_START)
				this.timeLeft = float.PositiveInfinity;
		
		int total = 0;
		foreach(SpawnDef d in this.spawns)		
			total += d.numInstances;
		
		return total;
	}

	public void Start()
	{
		if(this.started)
			   return;
		
		this.started = true;
		this.finished = false;		
		// E.g. an offset of 2.5 spawns after 2.5 seconds of game time; 0 spawns on the next
		// Update.
		this.timeLeft = this.startTimeOffset;			
	}
	
	public void Update()
	{
		if(this.finished)
			return;
		
		timeLeft -= Game.deltaTime;	
		if(timeLeft <= 0)
		{
			
			foreach(SpawnDef spawnDef in this.spawns)
			{
				for( int i = 0 ; i < spawnDef.numInstances ; i++)
				{
					// Each instance asks for its own spawn position.
					WaveManager.manager.CreateAgent(spawnDef.name, WaveManager.manager.GetSpawnPos());
				}
			}
			this.finished = true;
		}
		
	}
	
	public static WaveGroup CreateFromXml(System.Xml.XmlNode xml)
	{
		WaveGroup resultGroup = new WaveGroup();
		resultGroup.Load(xml);
		// Null when no SpawnDef child survived, that is when there were none or all had zero
		// instances.
		if(resultGroup.spawns.Count == 0)
			return null;
		
		return resultGroup;
	}
	
	/// <summary>
	/// The copy starts fresh: its timer is endless, it is neither started nor finished, and next is
	/// null.
	/// </summary>
	public WaveGroup Clone()
	{
		WaveGroup result = new WaveGroup();
		result.order = this.order;
		result.startType = this.startType;
		result.startTimeOffset = this.startTimeOffset;
		
		foreach (SpawnDef spawn in this.spawns)
		{
			result.spawns.Add(spawn.Clone());
		}
		
		return result;
	}
	
	public void Load(System.Xml.XmlNode xml)
	{
		System.Xml.XmlAttribute xattr = null;
		// order and startTimeOffset fall back to 0 when missing, but a missing startType keeps the
		// current one and an unknown name throws.
		this.order = 0;
		xattr = xml.Attributes["order"];
        if (xattr != null)
			int.TryParse(xattr.Value, out this.order);
		
		xattr = xml.Attributes["startType"];
        if (xattr != null)
		{
			this.startType = (WaveGroup.StartType)System.Enum.Parse(typeof(WaveGroup.StartType), xattr.Value);
		}
		
		this.startTimeOffset = 0;
		xattr = xml.Attributes["startTimeOffset"];
        if (xattr != null)
			float.TryParse(xattr.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.startTimeOffset);

	    // Other children are skipped, and spawns are added to any already in the list.
	    foreach (System.Xml.XmlNode child in xml.ChildNodes)
		{

			if(child.Name == SpawnDef.TagName)
			{
				SpawnDef s = SpawnDef.CreateFromXml(child);
				if(s!=null)
					this.spawns.Add(s);
			}
		}
	}
	
	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(WaveGroup.TagName);
		writer.WriteAttributeString("order", this.order.ToString());
		writer.WriteAttributeString("startType", this.startType.ToString());
		writer.WriteAttributeString("startTimeOffset", this.startTimeOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		foreach(SpawnDef s in this.spawns)
			s.Save(writer);
		
		writer.WriteEndElement();
	}
	
	public string DebugLog(string indent)
	{
		string s = indent + "Group\n";
		
		s = s + indent + "order: " + this.order + "\n";
		s = s + indent + "startType: " + this.startType + "\n";
		s = s + indent + "startTimeOffset: " + this.startTimeOffset + "\n";
		
		foreach(SpawnDef sd in this.spawns)
			s = s + sd.DebugLog(indent + "\t") + "\n";
		
		return s;
	}
	
	public enum StartType {
		AFTER_WAVE_START = 0,
		AFTER_PREVIOUS_GROUP_START = 1
	}
}
