using System;
using System.IO;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game through the host as a player would: a fresh process's statics, a save folder, typed commands.
public static class Play
{
	// Starts the game on the save folder (a new one when null) and returns the folder.
	public static string Start(string save = null)
	{
		// Each run gets its own folder, so no test finds another test's save.
		save = save ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		// Each Start must behave like a new process, so statics left by an earlier test are reset
		// first.
		Context.firstContext = null;
		EventManager.manager = new EventManager();
		// A new billing service per run, so a purchase reported in one test is never seen by the
		// next.
		typeof(TabTale.GameApplication).GetField("BillingService").SetValue(TabTale.GameApplication.Instance, new TabTale.BillingService());
		Program.Start(save);
		Engine.Log = null;
		return save;
	}

	// Runs the commands and returns what `show` printed at the end.
	public static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands)
			Program.Run(command, output);
		// The listing comes after every command, so it shows the screen as the last command left
		// it.
		Program.Show(output);
		return output.ToString();
	}

	// From a new game: the title screen, ready for the touch that starts the game.
	public static string ToTitle(string save = null)
	{
		save = Start(save);
		// 300 frames is long enough for the load to end and the title to take touches.
		Run("frames 300");
		return save;
	}
}
