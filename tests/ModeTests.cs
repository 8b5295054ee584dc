using System.IO;
using UnityEngine;
using Xunit;

public class ModeTests
{
	[Fact]
	public void Probe()
	{
		Play.Start();
		string o = Play.Show() + "\n----\n" + Play.Run("wait 11", "show", "wait 3", "show", "press Return", "wait 1", "show");
		File.WriteAllText("/tmp/tm/probe.txt", o);
	}
}
