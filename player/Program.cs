// The start: the Unity player's part. Registers the scene table (build index = order), loads scene 0
// and runs frames at 30 per second until Application.Quit or --seconds N.
using System;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		double seconds = double.PositiveInfinity;
		int i = Array.IndexOf(args, "--seconds");
		if (i >= 0 && i + 1 < args.Length) seconds = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
		Scenes.Register();
		PlayerHost.LoadFirstScene();
		PlayerHost.Run(seconds);
	}
}
