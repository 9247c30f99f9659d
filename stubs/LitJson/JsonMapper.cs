// Stand-in for LitJson: turns objects into JSON and back (public fields and properties, JsonIgnore left out, registered exporters used, subclasses made by a static factory of one field) through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
	public static class JsonMapper
	{
		static Dictionary<Type, Action<object, JsonWriter>> exporters = new Dictionary<Type, Action<object, JsonWriter>>();

		static JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new Resolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
			Converters = { new Exporter(), new Factory() }
		};

		public static void RegisterExporter<T>(ExporterFunc<T> exporter)
		{
			exporters[typeof(T)] = (obj, writer) => exporter((T)obj, writer);
		}

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}

		public static T ToObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		public static T ToObject<T>(string json, bool prettyPrinted)
		{
			return ToObject<T>(json);
		}

		class Resolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member.IsDefined(typeof(JsonIgnore), true))
					property.Ignored = true;
				return property;
			}
		}

		class Exporter : JsonConverter
		{
			public override bool CanRead { get { return false; } }

			public override bool CanConvert(Type type)
			{
				return exporters.ContainsKey(type);
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
			{
				exporters[value.GetType()](value, new JsonWriter(writer));
			}

			public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		class Factory : CustomCreationConverter<object>
		{
			public override bool CanConvert(Type type)
			{
				return Method(type) != null;
			}

			// e.g. static PowerSheet Create(Kind kind), kind a field of PowerSheet
			static MethodInfo Method(Type type)
			{
				for (; type != null; type = type.BaseType)
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
						if (method.ReturnType == type && method.GetParameters() is [ParameterInfo field] && Type.GetTypeCode(field.ParameterType) != TypeCode.Object && type.GetField(field.Name)?.FieldType == field.ParameterType)
							return method;
				return null;
			}

			/// <summary>
			/// LitJson itself creates the declared type through its parameterless constructor; here
			/// a type with a one-argument static factory named after one of its fields is made by
			/// that factory, e.g. TraitModifier.CreateFromKind with the JSON's kind value gives a
			/// DamageModifier for DAMAGE, and the rest of the entry is then filled in.
			/// </summary>
			public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
			{
				JObject entry = JObject.Load(reader);
				MethodInfo create = Method(type);
				ParameterInfo field = create.GetParameters()[0];
				object value = create.Invoke(null, new[] { entry[field.Name].ToObject(field.ParameterType) });
				serializer.Populate(entry.CreateReader(), value);
				return value;
			}

			public override object Create(Type type)
			{
				return Activator.CreateInstance(type, true);
			}
		}
	}
}
