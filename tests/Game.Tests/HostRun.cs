using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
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

		// A returning player's saved state (prefs file lines: type, key, value): past the first run, five lives.
		public const string ReturningPlayer = "int\tLives\t5\nint\tGo To Map\t1\n";

		/// The prefs file of a returning player, with `extra` lines.
		public void Seed(string extra)
		{
			File.WriteAllText(Env["PLAYERPREFS_FILE"], ReturningPlayer + extra);
		}

		public string Run(string commands, int timeoutSeconds = 240)
		{
			return Start("Host.dll", commands, timeoutSeconds);
		}

		/// Runs the commands with the server stand-in started for them and stopped after them (its log in ServerLog).
		public string RunWithServer(string commands)
		{
			var server = StartServer();
			try { return Run(commands); }
			finally { ServerLog = StopServer(server); }
		}

		public string ServerLog;

		// The output of each `screen` command, in order.
		public static string[] Screens(string output)
		{
			return output.Split("\n> ").Where(p => p.StartsWith("screen")).ToArray();
		}

		public static int Number(string screen, string pattern)
		{
			Match m = Regex.Match(screen, pattern);
			Assert.True(m.Success, "no '" + pattern + "' in:\n" + screen);
			return int.Parse(m.Groups[1].Value);
		}

		// In-process tests: the game's statics are set directly, prefs go to a fresh file of the test's own.
		public static void FreshPrefs()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N") + ".txt"));
			PlayerPrefs.DeleteAll();
		}

		// In-process: frames for that much game time.
		public static void Wait(float seconds)
		{
			for (float s = 0; s < seconds; s += EngineHost.FrameTime) EngineHost.Frame();
		}

		// New objects along a path of names under parent; the last one.
		public static GameObject Child(GameObject parent, string path)
		{
			foreach (string n in path.Split('/'))
			{
				GameObject c = new GameObject(n);
				c.transform.parent = parent.transform;
				parent = c;
			}
			return parent;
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
			// its first line says it listens; a connection made while its web listener starts stops it
			server.StandardOutput.ReadLine();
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
