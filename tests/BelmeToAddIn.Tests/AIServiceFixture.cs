using System;
using System.Net;
using System.Net.Sockets;

namespace BelmeToAddIn.Tests
{
	/// <summary>
	/// The AI stand-in on a free 127.0.0.1 port, accepting the key <see cref="Key"/>;
	/// OPENAI_BASE_URL points every client the add-in makes from now on at it.
	/// </summary>
	public sealed class AIServiceFixture : IDisposable
	{
		public const string Key = "sk-test";

		private readonly OpenAIServer.StandInServer _server = new OpenAIServer.StandInServer();

		public AIServiceFixture()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			this._server.Start("http://127.0.0.1:" + port + "/", Key);
			Environment.SetEnvironmentVariable("OPENAI_BASE_URL", this._server.Prefix);
		}

		public void Dispose()
		{
			this._server.Stop();
		}
	}
}
