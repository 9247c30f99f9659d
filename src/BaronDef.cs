/*
 * Reads one baron's fixed definition from a Baron XML element and writes it back. Load copies each
 * attribute that is present into a field and takes desc from Description children, and CreateFrom
 * wraps construction plus Load. Save writes the same attribute names and a nested Description
 * element, so its output can be given to Load again.
 */
using System;
using System.Xml;

public class BaronDef {

	[LitJson.JsonIgnore]
	public const string TagName = "Baron";

	[LitJson.JsonIgnore]
	public const string DescTagName = "Description";


    /// <summary>
    /// Starts from a fresh instance, so any attribute missing from the XML keeps its declared
    /// default, such as "NOT DEFINED" for startIslandName.
    /// </summary>
    public static BaronDef CreateFrom(XmlNode xml)
    {
		BaronDef result = new BaronDef();
		result.Load(xml);
		return result;
    }


	public Strategist.ID baronID;

	public string name;

	public string mapIconName;
	public string portraitIconName;
	public string bannerIconName;

	public string startIslandName = "NOT DEFINED";
	public int startHealth;

	public string desc = "NOT DESCRIBED";

	public bool aggressive;
	
	public float startDifficulty;
	public float difficultyIncrease;

	private WaveSet armyPool;

	public void Load(XmlNode xml)
	{
		// A null node is logged and every field keeps its default.
		if(xml == null)
		{
			UnityEngine.Debug.Log("no element?!?!?");
			return;
		}

		XmlAttribute val = null;

		val = xml.Attributes["baronID"];
		// Enum.Parse throws when the text is not an ID name, so an unknown baronID stops the rest
		// of Load.
		if(val != null)		baronID = (Strategist.ID)Enum.Parse(typeof(Strategist.ID), val.Value);

		val = xml.Attributes["name"];
		if(val != null)		name = val.Value;

		val = xml.Attributes["mapIconName"];
		if(val != null)		mapIconName = val.Value;

		val = xml.Attributes["portraitIconName"];
		if(val != null)		portraitIconName = val.Value;

		val = xml.Attributes["bannerIconName"];
		if(val != null)		bannerIconName = val.Value;

		val = xml.Attributes["startHealth"];
		// If the attribute is present but TryParse fails, the field is set to 0 or false rather
		// than kept; for example startHealth="ten" gives 0.
		if(val != null)     int.TryParse(val.Value, out startHealth);
		
		val = xml.Attributes["aggressive"];
		if(val != null)		bool.TryParse(val.Value, out aggressive);
	
		val = xml.Attributes["startDifficulty"];
		if(val != null)		float.TryParse(val.Value, out startDifficulty);
		
		val = xml.Attributes["difficultyIncrease"];
		if(val != null)		float.TryParse(val.Value, out difficultyIncrease);

		val = xml.Attributes["startIslandName"];
		if(val != null)		startIslandName = val.Value;
		

		// Description children are read in document order, so when there are several, the last one
		// with a desc attribute wins.
		foreach(XmlNode node in xml.ChildNodes)
		{
			if(node.Name == BaronDef.DescTagName)
			{
				val = node.Attributes["desc"];
				if(val != null)		desc = val.Value;
			}
		}
	}



	// ##############################    SAVE BARON DEFINITION    ############################## //


	public void Save(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(BaronDef.TagName);

            writer.WriteAttributeString("baronID", this.baronID.ToString());

            writer.WriteAttributeString("name", this.name);

            writer.WriteAttributeString("mapIconName", this.mapIconName);

            writer.WriteAttributeString("portraitIconName", this.portraitIconName);

			writer.WriteAttributeString("bannerIconName", this.bannerIconName);

            writer.WriteAttributeString("startHealth", this.startHealth.ToString());

            writer.WriteAttributeString("aggressive", this.aggressive.ToString());

            // Floats are written in the current culture's number format, the same format
            // float.TryParse expects in Load.
            writer.WriteAttributeString("startDifficulty", this.startDifficulty.ToString());

            writer.WriteAttributeString("difficultyIncrease", this.difficultyIncrease.ToString());

            writer.WriteAttributeString("startIslandName", this.startIslandName);

            writer.WriteStartElement(BaronDef.DescTagName);

                writer.WriteAttributeString("desc", this.desc);

            writer.WriteEndElement();


        writer.WriteEndElement();

	}



}
