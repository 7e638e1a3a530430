using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// Runs the game as a user does: the host program with typed commands, a fresh PlayerPrefs file and a fixed seed.
	public class HostRun
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

		public HostRun()
		{
			Directory.CreateDirectory(Folder);
			Env["PLAYERPREFS_FILE"] = Path.Combine(Folder, "prefs.txt");
			Env["PERSISTENT_DATA_PATH"] = Path.Combine(Folder, "persistent");
			Env["RANDOM_SEED"] = "1";
		}

		public string Run(string commands, int timeoutSeconds = 240)
		{
			return Start("Host.dll", commands, timeoutSeconds);
		}

		public string Prefs()
		{
			string file = Env["PLAYERPREFS_FILE"];
			return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
		}

		/// The web API and chat server stand-in on free loopback ports; the game is pointed at it.
		public Process StartServer()
		{
			int web = FreePort(), chat = FreePort();
			var info = Info("GameServer.dll");
			info.Environment["GAME_SERVER_PORT"] = web.ToString();
			info.Environment["MESSAGE_SERVER_PORT"] = chat.ToString();
			info.Environment["SERVER_LIFETIME_SECONDS"] = "600";
			info.Environment["GAME_DATA_DIR"] = Path.Combine(AppContext.BaseDirectory, "Resources", "apicache");
			var server = Process.Start(info);
			Env["GAME_SERVER_URL"] = "http://127.0.0.1:" + web;
			Env["MESSAGE_SERVER"] = "127.0.0.1:" + chat;
			for (int i = 0; i < 100; i++)
			{
				try { using (new TcpClient("127.0.0.1", web)) break; }
				catch (SocketException) { Thread.Sleep(100); }
			}
			return server;
		}

		// What another player's game would send to the server (a score, a gift, a request, a chat thread).
		public void Post(string path, params string[] fields)
		{
			var form = new Dictionary<string, string>();
			for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			// the server may still be starting: a refused or reset first request is tried again
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					using (var http = new HttpClient())
						http.PostAsync(Env["GAME_SERVER_URL"] + path, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
					return;
				}
				catch (AggregateException) when (attempt < 20) { Thread.Sleep(250); }
			}
		}

		public static string StopServer(Process server)
		{
			server.Kill();
			server.WaitForExit();
			return server.StandardOutput.ReadToEnd();
		}

		ProcessStartInfo Info(string dll)
		{
			var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, dll) + "\"")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
				UseShellExecute = false, WorkingDirectory = Folder,
			};
			foreach (var pair in Env) info.Environment[pair.Key] = pair.Value;
			return info;
		}

		string Start(string dll, string commands, int timeoutSeconds)
		{
			using (var process = Process.Start(Info(dll)))
			{
				var output = process.StandardOutput.ReadToEndAsync();
				var errors = process.StandardError.ReadToEndAsync();
				process.StandardInput.Write(commands.Replace("\r", string.Empty).Trim() + "\nquit\n");
				process.StandardInput.Close();
				if (!process.WaitForExit(timeoutSeconds * 1000))
				{
					process.Kill();
					throw new TimeoutException("host did not finish: " + output.Result);
				}
				return output.Result + errors.Result;
			}
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
