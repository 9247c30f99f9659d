using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// Reads a JSON entry as the subclass that its class's static factory makes from one field of the entry,
// e.g. [JsonConverter(typeof(KindReader), "kind", "Create")].
public class KindReader : JsonConverter
{
	string field;
	string factory;

	public KindReader(string field, string factory)
	{
		this.field = field;
		this.factory = factory;
	}

	public override bool CanWrite { get { return false; } }

	public override bool CanConvert(Type type)
	{
		return true;
	}

	public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
	{
		JObject entry = JObject.Load(reader);
		MethodInfo create = null;
		for (; create == null; type = type.BaseType)
			create = type.GetMethod(factory, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
		object value = create.Invoke(null, new object[] { entry[field].ToObject(create.GetParameters()[0].ParameterType) });
		serializer.Populate(entry.CreateReader(), value);
		return value;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}
}
