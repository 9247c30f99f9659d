/*
 * Holds one reward of a real-money shop item, read from and written to a RealAward XML element.
 */
using System;
using System.Xml;


[System.Serializable]
public class RealMoneyAward
{
	public static string TagName = "RealAward";
	public enum Kind {Coins, Gems};
	
	/// <summary>
	/// Static and shared by every award: CreateFrom overwrites it, and Save converts kind using
	/// whichever shop type was set last.
	/// </summary>
	public static RealMoneyItemSheetUtil.RealMoneyType shopType;
	
	public int amount;
	
	public string name;
	public int kind;
	
	public static RealMoneyAward CreateFrom(XmlNode xml, RealMoneyItemSheetUtil.RealMoneyType shopkind)
	{
		RealMoneyAward award = new RealMoneyAward();
		shopType = shopkind;
		award.Load(xml);
		return award;
	}
	
	public void Load(XmlNode xml)
	{
		// A null node leaves all fields at their defaults.
		if (xml == null)
			return;
		
		XmlAttribute attribute = null;
		attribute = xml.Attributes["kind"];
		if (attribute != null)
		{
            kind = RealMoneyItemSheetUtil.stringToKind(attribute.Value, shopType);
		}
		attribute = xml.Attributes["name"];
		if (attribute != null)
		{
			name = attribute.Value;
		}
		attribute = xml.Attributes["amount"];
		if (attribute != null)
		{
			// An unparsable amount becomes 0; a missing attribute keeps the current value.
			Int32.TryParse(attribute.Value, out amount);
		}
	}
	
	public void Save(XmlWriter writer)
	{
		writer.WriteStartElement(TagName);
        writer.WriteAttributeString("kind", RealMoneyItemSheetUtil.kindToString(kind, shopType));
		writer.WriteAttributeString("name", name);
		writer.WriteAttributeString("amount", amount.ToString());
		writer.WriteEndElement();
	}
}
