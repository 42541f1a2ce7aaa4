// Starts Volcano the way the example does (its scenes and assets on the engine stand-in) and drives it by the example's commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	// A fresh start of the game at that scene; the first tutorial is taken as seen unless asked for.
	public static GameOnLevel Start(string scene, int level = 0, bool firstStart = false)
	{
		Host.Reset();
		SoomlaObject.soomlaInitialised = SoomlaObject.profileInitialised = false;
		GameOnLevel.curLevel = level == 0 ? null : new LevelScores(level, false, 0, 0);
		Volcano.Build();
		if (!firstStart)
			PlayerPrefs.SetString("NotFirstStart", "true");
		Host.LoadScene(scene);
		return Object.FindObjectOfType<GameOnLevel>();
	}

	public static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Volcano.Run(command);
	}

	// Runs the game until such a thing is there (half a minute at most).
	public static T WaitFor<T>(Func<T, bool> which = null)
	{
		for (int i = 0; i < 60; i++)
		{
			T found = All<T>().FirstOrDefault(which ?? (t => true));
			if (found != null)
				return found;
			Run("wait 0.5");
		}
		return default;
	}

	public static IEnumerable<T> All<T>() => Host.objects.Select(g => g.GetComponent<T>()).Where(c => c != null);
	public static bool Shown(string name) => GameObject.Find(name) != null;
	public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
	public static GameObject Child(string parent, string name) => GameObject.Find(parent).transform.Find(name).gameObject;
}
