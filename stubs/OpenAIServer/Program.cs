// Stand-in for the AI text service: runs it as a program on the loopback prefix it is given.
using System;

namespace OpenAIServer
{
	internal static class Program
	{
		/// <summary>
		/// OpenAIServer.exe PREFIX [API-KEY] — e.g. "http://127.0.0.1:5000/". It serves until its
		/// standard input closes or it is killed.
		/// </summary>
		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: OpenAIServer PREFIX [API-KEY]   e.g. OpenAIServer http://127.0.0.1:5000/");
				return 2;
			}
			StandInServer server = new StandInServer();
			server.Start(args[0], args.Length > 1 ? args[1] : null);
			Console.WriteLine("OpenAIServer listening on " + server.Prefix);
			Console.Out.Flush();
			while (Console.In.ReadLine() != null)
			{
			}
			server.Stop();
			return 0;
		}
	}
}
