using System;

/// <summary>
/// The start: shows the title and the device, then runs one typed command a line from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "android")
		{
			UnityEngine.Application.platform = UnityEngine.RuntimePlatform.Android;
		}
		Trainer trainer = new Trainer(Console.Out);
		trainer.Start();
		string line;
		while (!trainer.quit && (line = Console.ReadLine()) != null)
		{
			trainer.Run(line);
		}
	}
}
