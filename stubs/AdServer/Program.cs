// Stands in for the outside ad server: runs AdServerStandIn on 127.0.0.1 and prints each request
// and tracker hit until the process is killed.
using System;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		string strPort = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("AD_SERVER_PORT");
		AdServerStandIn pServer = new AdServerStandIn();
		pServer.Log = Console.WriteLine;
		pServer.Start(string.IsNullOrEmpty(strPort) ? 8089 : int.Parse(strPort));
		Console.WriteLine("[ad server] stand-in listening on " + pServer.Url + "/ (example: AD_SERVER=" + pServer.Url + ")");
		Thread.Sleep(Timeout.Infinite);
	}
}
