using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example with its steps and hands back what it printed.
/// </summary>
public static class Play
{
	public static string Run(params string[] args)
	{
		return Capture(() => Program.Play(args));
	}

	/// <summary>
	/// What a later step prints, with the frame the example plays after it.
	/// </summary>
	public static string Log(System.Action step)
	{
		return Capture(() => { step(); Frames.Step(); });
	}

	private static string Capture(System.Action action)
	{
		System.IO.TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			System.Console.SetOut(console);
		}
		return log.ToString();
	}

	public static T Find<T>(string name) where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(c => c.gameObject.name == name);
	}

	public static string Text(string name)
	{
		return Find<SpriteText>(name).Text;
	}
}
