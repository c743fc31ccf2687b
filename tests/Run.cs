using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example as a user would, with the repository's art and a temporary settings file.
/// </summary>
public class Run : IDisposable
{
	public StringWriter output = new StringWriter();
	public Trainer trainer;
	public string prefsFile = Path.GetTempFileName();

	public Run(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		File.Delete(prefsFile);
		PlayerPrefs.UseFile(prefsFile);
		Application.platform = platform;
		string folder = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(folder, "Assets")))
		{
			folder = Path.GetDirectoryName(folder);
		}
		Application.dataPath = Path.Combine(folder, "Assets");
		Start();
	}

	public void Start()
	{
		trainer = new Trainer(output);
		trainer.Start();
	}

	// Runs the commands and gives what the screen printed for the last one.
	public string Type(params string[] commands)
	{
		foreach (string command in commands)
		{
			output.GetStringBuilder().Clear();
			trainer.Run(command);
		}
		return output.ToString();
	}

	// From off to the intro screen.
	public string PowerOn()
	{
		return Type("press 4", "wait 6.1");
	}

	// From off to the standby view, continuing the patient.
	public string Standby()
	{
		PowerOn();
		return Type("press 0");
	}

	public void Dispose()
	{
		File.Delete(prefsFile);
	}
}
