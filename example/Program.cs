using System;

// The start: builds the scenes in code and runs the game from typed commands.
public static class Program
{
	public static void Main(string[] args)
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
		}
	}
}
