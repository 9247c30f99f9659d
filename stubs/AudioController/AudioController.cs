// Stand-in for the audio toolkit's AudioController: plays nothing, but keeps the volume of each category and which music and sounds are playing.
using System.Collections.Generic;

public class AudioController
{
	public static readonly AudioController Instance = new AudioController();

	public readonly HashSet<string> playing = new HashSet<string>();
	public string music;
	public readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	public static void Play(string audioID)
	{
		Instance.playing.Add(audioID);
	}

	public static void PlayMusic(string audioID)
	{
		StopMusic(0f);
		Instance.music = audioID;
		Instance.playing.Add(audioID);
	}

	public static void Stop(string audioID)
	{
		Instance.playing.Remove(audioID);
	}

	public static void StopMusic(float fadeOut)
	{
		if (Instance.music != null)
			Instance.playing.Remove(Instance.music);
		Instance.music = null;
	}

	public static bool IsPlaying(string audioID)
	{
		return Instance.playing.Contains(audioID);
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		Instance.categoryVolumes[category] = volume;
	}
}
