// Stand-in for the game's server (there is none here): a console program on 127.0.0.1 that accepts the client's
// connections (it opens two, game and data, to the same port), answers -27 with a key, logs every message it gets and
// answers from a script file (see Script.cs for the syntax). It knows nothing of the game beyond the frame format.
//
//   dotnet run --project stubs/GameServer -- [SCRIPT] [PORT]
//
// SCRIPT defaults to start-to-world.txt beside the program, PORT to 19129.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public const int DefaultPort = 19129;

		private static readonly object logLock = new object();
		private static readonly List<Connection> connections = new List<Connection>();

		public static int Main(string[] args)
		{
			string scriptPath = null;
			int port = DefaultPort;
			foreach (string arg in args)
			{
				int number;
				if (int.TryParse(arg, out number))
				{
					port = number;
				}
				else if (scriptPath == null)
				{
					scriptPath = arg;
				}
				else
				{
					Console.Error.WriteLine("usage: GameServer [SCRIPT] [PORT]");
					return 2;
				}
			}
			if (scriptPath == null)
			{
				scriptPath = Path.Combine(AppContext.BaseDirectory, "start-to-world.txt");
			}
			Script script;
			try
			{
				script = Script.Load(scriptPath);
			}
			catch (Exception exception) when (exception is FormatException || exception is IOException)
			{
				Console.Error.WriteLine(scriptPath + ": " + exception.Message);
				return 2;
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			try
			{
				listener.Start();
			}
			catch (SocketException exception)
			{
				Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + exception.Message);
				return 1;
			}
			Log("listening on " + listener.LocalEndpoint + ", script " + scriptPath + " (" + script.Rules.Count + " rules), key " + Script.Hex(script.Key, 0));
			int nextId = 1;
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Connection connection = new Connection(nextId++, client, script);
				lock (connections)
				{
					connections.Add(connection);
				}
				Thread thread = new Thread(connection.Run);
				thread.IsBackground = true;
				thread.Start();
			}
		}

		public static void Broadcast(Message message, int line)
		{
			List<Connection> open;
			lock (connections)
			{
				open = new List<Connection>(connections);
			}
			foreach (Connection connection in open)
			{
				connection.Send(message, line);
			}
		}

		public static void Closed(Connection connection)
		{
			lock (connections)
			{
				connections.Remove(connection);
			}
		}

		public static void Log(string text)
		{
			lock (logLock)
			{
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
			}
		}
	}
}
