// Stand-in for TabTale's framework: config models whose entries are read from Resources/Config/<entry type>.json through LitJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace TabTale
{
	public interface IConfigData
	{
		string GetTableName();
		string GetId();
		IConfigData Clone();
	}

	// An entry {id, ...}: the table is named after its type.
	public class IdConfigData : IConfigData
	{
		public string id;

		public string GetTableName() { return GetType().Name; }
		public string GetId() { return id; }
		public IConfigData Clone() { return (IConfigData)MemberwiseClone(); }
	}

	public class ConfigModel<T> where T : IConfigData
	{
		protected List<T> _configs;

		public ConfigModel()
		{
			_configs = Read();
		}

		// A JSON array of entries in Resources/Config/<typeof(T).Name>.json; ListConfigData<E> entries are E's read from E's file and grouped by GetId().
		internal static List<T> Read()
		{
			Type type = typeof(T);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ListConfigData<>))
				return (List<T>)type.GetMethod("ReadGrouped", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			TextAsset asset = Resources.Load("Config/" + type.Name) as TextAsset;
			if (asset == null)
			{
				Debug.LogWarning("No config Resources/Config/" + type.Name + ".json");
				return new List<T>();
			}
			return JsonMapper.ToObject<List<T>>(asset.text);
		}
	}

	public class DictionaryConfigModel<T> : ConfigModel<T>, IEnumerable<KeyValuePair<string, T>> where T : IConfigData
	{
		Dictionary<string, T> _entries = new Dictionary<string, T>();

		public DictionaryConfigModel()
		{
			foreach (T config in _configs)
				_entries[config.GetId()] = config;
		}

		public static DictionaryConfigModel<T> LoadFromDB()
		{
			return new DictionaryConfigModel<T>();
		}

		public T this[string id]
		{
			get { return _entries[id]; }
		}

		public bool TryGetValue(string id, out T config)
		{
			return _entries.TryGetValue(id, out config);
		}

		public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
		{
			return _entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	// The entries that share one id (e.g. the levels of one power), in file order.
	public class ListConfigData<T> : List<T>, IConfigData where T : IConfigData
	{
		public string GetTableName()
		{
			return Count > 0 ? this[0].GetTableName() : null;
		}

		public string GetId()
		{
			return Count > 0 ? this[0].GetId() : null;
		}

		public IConfigData Clone()
		{
			ListConfigData<T> clone = new ListConfigData<T>();
			clone.AddRange(this);
			return clone;
		}

		static List<ListConfigData<T>> ReadGrouped()
		{
			List<ListConfigData<T>> lists = new List<ListConfigData<T>>();
			Dictionary<string, ListConfigData<T>> byId = new Dictionary<string, ListConfigData<T>>();
			foreach (T entry in ConfigModel<T>.Read())
			{
				ListConfigData<T> list;
				if (!byId.TryGetValue(entry.GetId(), out list))
				{
					list = new ListConfigData<T>();
					byId[entry.GetId()] = list;
					lists.Add(list);
				}
				list.Add(entry);
			}
			return lists;
		}
	}
}
