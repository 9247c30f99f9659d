// Stand-in for LitJson: the writer an exporter writes with, passing each call on to a Newtonsoft.Json writer.
namespace LitJson
{
	public class JsonWriter
	{
		Newtonsoft.Json.JsonWriter writer;

		internal JsonWriter(Newtonsoft.Json.JsonWriter writer)
		{
			this.writer = writer;
		}

		public void WriteObjectStart() { writer.WriteStartObject(); }
		public void WriteObjectEnd() { writer.WriteEndObject(); }
		public void WriteArrayStart() { writer.WriteStartArray(); }
		public void WriteArrayEnd() { writer.WriteEndArray(); }
		public void WritePropertyName(string name) { writer.WritePropertyName(name); }
		public void Write(bool value) { writer.WriteValue(value); }
		public void Write(int value) { writer.WriteValue(value); }
		public void Write(long value) { writer.WriteValue(value); }
		public void Write(double value) { writer.WriteValue(value); }
		public void Write(string value) { writer.WriteValue(value); }
	}
}
