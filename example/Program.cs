using System;

// Starts the game at its first scene, then runs each line of standard input as a command until end of input.
public static class Program
{
	public static void Main(string[] args)
	{
		Game.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Commands.Execute(line, Console.Out);
		}
	}
}
