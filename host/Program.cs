// The start: plays Unity's part. It holds the scene and prefab tables, loads the first scene, runs frames and reads typed commands.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Start("save");
		while (Run(Console.ReadLine() ?? "quit", Console.Out))
		{
		}
	}

	// A fresh engine on the tables, with the player's files under persistentDataPath, at the first scene.
	public static void Start(string persistentDataPath)
	{
		Engine.ResourcesFolder = Path.Combine(Path.GetDirectoryName(Here()), "..", "Resources");
		Tables.Register();
		Engine.Reset(persistentDataPath);
		Engine.LoadScene("init");
	}

	static string Here([CallerFilePath] string path = "") { return path; }

	// One typed command; false on quit.
	public static bool Run(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
		case "frames":
			Engine.Frames(int.Parse(rest));
			break;
		case "tap":
			GameObject go = Find(rest);
			if (go == null)
				output.WriteLine("no object at " + rest);
			else
				UICamera.Tap(go);
			Engine.Frame();
			break;
		case "touch":
			string[] xy = rest.Split(' ');
			Engine.Touch(float.Parse(xy[0]), float.Parse(xy[1]));
			Engine.Frame();
			break;
		case "drag":
			int space = rest.LastIndexOf(' ');
			GameObject dragged = Find(rest.Substring(0, space));
			if (dragged == null)
				output.WriteLine("no object at " + rest.Substring(0, space));
			else
				UICamera.Drag(dragged, new Vector2(0, float.Parse(rest.Substring(space + 1))));
			Engine.Frame();
			break;
		case "key":
			Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest));
			Engine.Frame();
			break;
		case "show":
			Show(output);
			break;
		case "quit":
			Engine.Quit();
			return false;
		case "":
			break;
		default:
			output.WriteLine("commands: frames N, tap PATH, drag PATH DY, touch X Y, key NAME, show, quit");
			break;
		}
		return true;
	}

	// The active object at path, or null.
	public static GameObject Find(string path)
	{
		return Engine.Objects().FirstOrDefault(go => go.activeInHierarchy && Engine.PathOf(go) == path);
	}

	// Each active label and text mesh: its path and text.
	public static void Show(TextWriter output)
	{
		foreach (GameObject go in Engine.Objects())
		{
			if (!go.activeInHierarchy)
				continue;
			TextMesh mesh = go.GetComponent<TextMesh>();
			UILabel label = go.GetComponent<UILabel>();
			if (mesh != null)
				output.WriteLine(Engine.PathOf(go) + ": " + mesh.text);
			if (label != null && label.enabled)
				output.WriteLine(Engine.PathOf(go) + ": " + label.text);
		}
	}
}
