// Stand-in for TabTale's framework: state models kept as JSON files (written through LitJson) under Application.persistentDataPath.
using System.IO;
using LitJson;
using UnityEngine;

namespace TabTale
{
	public interface IStateData
	{
		string GetStateName();
		IStateData Clone();
	}

	public class StateModel<T> where T : class, IStateData, new()
	{
		protected T _data;

		public StateModel()
		{
			Init();
		}

		// Reads <persistentDataPath>/<GetStateName()>.json, or starts from a new T when there is none.
		public virtual void Init()
		{
			string path = FilePath(new T());
			_data = File.Exists(path) ? JsonMapper.ToObject<T>(File.ReadAllText(path)) : new T();
		}

		public bool Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath(_data), JsonMapper.ToJson(_data));
			return true;
		}

		static string FilePath(T data)
		{
			return Path.Combine(Application.persistentDataPath, data.GetStateName() + ".json");
		}
	}
}
