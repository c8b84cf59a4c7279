using System;
using UnityEngine;

// The start: registers the scenes, loads the first one (argument, default Camp), then plays the taps read
// from standard input, one a line, until the input ends or the game quits.
public static class Program
{
	public static void Main(string[] args)
	{
		Host.Register();
		Host.Start(args.Length > 0 ? args[0] : "Camp");
		string line;
		while (!Engine.Quitting && (line = Console.ReadLine()) != null) {
			Host.Tap(line);
		}
	}
}
