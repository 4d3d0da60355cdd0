using System;
using System.IO;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does and drives it with the example's commands.
public static class Play
{
	// A fresh game at the given scene; profiles go to a new folder unless keepProfiles (a restart). From the controller
	// warning it goes on as a user does: waits out the fade-in, skips the hold with a key and waits out the fade-out.
	public static void Start(string scene = "Controller Warning", bool keepProfiles = false)
	{
		if(!keepProfiles || Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "times-table-tests", Guid.NewGuid().ToString("N")));
		Game.Start(scene);
		if(scene == "Controller Warning")
			Do("run 70", "key", "run 70");
	}

	// Runs the commands and returns what they print.
	public static string Do(params string[] commands)
	{
		var o = new StringWriter();
		foreach(string c in commands)
			Commands.Execute(c, o);
		return o.ToString();
	}
}
