using System;
using System.IO;
using Xunit;

/// <summary>
/// The start: the example's program reading typed commands.
/// </summary>
public class ExampleTests
{
	/// <summary>
	/// The program opens on the title screen, a typed click reaches the next page, quit
	/// ends the reading.
	/// </summary>
	[Fact]
	public void ProgramPlaysTypedCommands()
	{
		GameDriver.Start();
		TextReader pIn = Console.In;
		TextWriter pOut = Console.Out;
		StringWriter pWriter = new StringWriter();
		try
		{
			Console.SetIn(new StringReader("show\n\nclick btPlay\nshow\nquit\nshow\n"));
			Console.SetOut(pWriter);
			Program.Main(new string[0]);
		}
		finally
		{
			Console.SetIn(pIn);
			Console.SetOut(pOut);
		}
		string strOut = pWriter.ToString().Replace("\r\n", "\n");
		Assert.Contains("> show\npage: StartPage\n  btPlay: PLAY\n  btMoreGames: MORE GAMES\n> click btPlay\n", strOut);
		Assert.Contains("> show\npage: ChoosePage\n", strOut);
		Assert.EndsWith("> quit\n", strOut);
		// The program prints logged errors and exceptions as "!! ...".
		Assert.DoesNotContain("!! ", strOut);
	}
}
