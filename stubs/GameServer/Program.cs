// Stand-in for the game's servers (web API and chat/message server): not rebuilt, a small console
// program that answers the game's requests plainly on 127.0.0.1, from the game's own data files and
// from what earlier requests stored in memory. Settings: GAME_SERVER_PORT (5080), MESSAGE_SERVER_PORT
// (5081), GAME_DATA_DIR (apicache folder), RANDOM_SEED, FB_USER_ID, FB_FRIENDS,
// SERVER_LIFETIME_SECONDS.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

static class Program
{
	public static readonly object Gate = new object();

	public static void Log(string line)
	{
		lock (Gate) { Console.Out.WriteLine(line); Console.Out.Flush(); }
	}

	public static string Env(string name, string fallback)
	{
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? fallback : v;
	}

	static int Main()
	{
		int webPort = int.Parse(Env("GAME_SERVER_PORT", "5080"));
		int chatPort = int.Parse(Env("MESSAGE_SERVER_PORT", "5081"));
		string dataDir = Env("GAME_DATA_DIR", Path.Combine(AppContext.BaseDirectory, "apicache"));
		string seed = Env("RANDOM_SEED", null);
		Random random = seed == null ? new Random() : new Random(int.Parse(seed));

		var stop = new ManualResetEventSlim();
		Action<PosixSignalContext> onSignal = c => { c.Cancel = true; stop.Set(); };
		using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal);
		using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal);

		var chat = new ChatServer(chatPort);
		var web = new WebApi(webPort, dataDir, random, chat);
		try {
			chat.Start();
			web.Start();
		} catch (Exception e) {
			Log("game server stand-in: cannot listen: " + e.Message);
			return 1;
		}
		Log("game server stand-in: web API on http://127.0.0.1:" + webPort + "/ (data " + dataDir + "), chat on 127.0.0.1:" + chatPort);

		string lifetime = Env("SERVER_LIFETIME_SECONDS", null);
		if (lifetime != null)
			stop.Wait(TimeSpan.FromSeconds(double.Parse(lifetime, System.Globalization.CultureInfo.InvariantCulture)));
		else
			stop.Wait();
		web.Stop();
		chat.Stop();
		Log("game server stand-in: stopped");
		return 0;
	}
}
