using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: builds the boot scene and runs the stand-in's player loop until the boot asks for
/// the main menu, whose scene is an engine asset and is not part of the source.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Engine.Reset();
		Engine.Echo = Array.IndexOf(args, "--quiet") < 0;
		BootScene.Build();
		bool reachedMenu = Engine.RunUntil(() => Engine.LoadedScenes.Contains(Scene.MainMenu.ToString()), 120f);

		Console.WriteLine();
		Console.WriteLine("Launch number: " + PlayerPrefs.GetInt("LAUNCH_NUMBER"));
		foreach (string method in Device.Calls.Select(call => call.ClassName + "." + call.Method).Distinct())
		{
			Console.WriteLine("Device asked: " + method + " x" + Device.Calls.Count(call => call.ClassName + "." + call.Method == method));
		}
		Console.WriteLine("Scenes asked for: " + string.Join(", ", Engine.LoadedScenes));
		Console.WriteLine(reachedMenu ? "The boot reached the main menu." : "The boot did not reach the main menu.");
		return reachedMenu ? 0 : 1;
	}
}
