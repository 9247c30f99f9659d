/*
 * A min and max float pair, read from and written to the min and max attributes of an XML element
 * in the invariant culture.
 */
using System.Xml;
using System.Globalization;

[System.Serializable]
public class Range
{
	public float min;
	public float max;

	public Range(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public void Load(XmlNode xml)
	{
		XmlAttribute attr = xml.Attributes["min"];
		// A missing attribute keeps the current value, while one that fails to parse sets it to 0.
		if (attr != null)
			float.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out min);
		attr = xml.Attributes["max"];
		if (attr != null)
			float.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out max);
	}

	public void Save(XmlWriter writer, string name)
	{
		writer.WriteStartElement(name);
		writer.WriteAttributeString("min", min.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("max", max.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
	}
}
