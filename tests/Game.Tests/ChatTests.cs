using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	/// J17 (the chat client and the chat server stand-in) and J18 (downloaded art and its disk cache).
	public class ChatTests
	{
		static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

		[Fact]
		public void ChatClientSignsInAndFetchesEachThreadAndAuthorOnceAndTheGameRunsOnWithoutTheServer()
		{
			var run = new HostRun();
			var server = run.StartServer();
			run.Post("/chat/thread", "uid", "1001", "nick", "Mira", "text", "Welcome to the chat!");
			run.Post("/chat/thread", "uid", "1002", "nick", "Otto", "text", "Anyone past the first gate?");
			string output = run.Run("wait 8\ntap TitleCube\nwait 4");
			string log = HostRun.StopServer(server);
			Assert.Contains("Init --- platform: 0 - version: 1 - uid: 1124571689", output);
			Assert.Contains("Own name received: Player1124571689", output);
			Assert.Contains("chat: INIT uid 1124571689", log);
			int range = log.IndexOf("chat: THREAD_RANGE 0 (2 threads)");
			Assert.True(range > log.IndexOf("chat: NICK_SET"));
			foreach (string line in new[] { "THREAD_RANGE 0", "THREAD_INFO 1\n", "THREAD_INFO 2\n", "NICK_GET 1001", "NICK_GET 1002" })
				Assert.Equal(1, Count(log.Replace("\r", ""), "chat: " + line));
			Assert.True(log.IndexOf("chat: THREAD_INFO 1") > range && log.IndexOf("chat: NICK_GET 1001") > log.IndexOf("chat: THREAD_INFO 1"));

			// The server is gone: the connection fails, is logged, and the game goes on to the map.
			string offline = run.Run("wait 8\ntap TitleCube\nwait 4\nscreen");
			Assert.Contains("SocketException: Connection refused", offline);
			Assert.Contains("active: Screen - Map", offline);
		}

		[Fact]
		public void LevelBackgroundAndPortraitsAreDownloadedOnceThenTakenFromTheCache()
		{
			var run = new HostRun();
			string prefs = "";
			for (int i = 1; i <= 5; i++) prefs += "int\tlevelscore:" + i + ":points\t5000\n";
			for (int k = 1; k <= 3; k++) prefs += "string\tgatekey_1_" + k + "\tpaid\n";
			run.Seed(prefs);
			// Level 6 lies in the downloaded "techtown" world and plays with a forced team.
			string play = "wait 8\ntap TitleCube\nwait 4\nclick Popup/OK Button\nclick World 0/6\nwait 2\nclick Play\nwait 3\n"
				+ "click StartButton\nwait 4\nclick StartButton\nwait 10";
			string first = run.RunWithServer(play);
			string firstLog = run.ServerLog;
			string second = run.RunWithServer(play);
			string secondLog = run.ServerLog;
			Assert.Contains("[scene] Game", first);
			Assert.Contains("[scene] Game", second);
			string cache = run.Env["PERSISTENT_DATA_PATH"];
			foreach (string file in new[] { "backgrounds/InfoHighwayBG.jpg", "backgrounds/Bonus_InfoHighway.jpg", "characters/alp_orange_idle.png", "characters/primer_blue_idle.png" })
			{
				Assert.Contains("cdn_media/" + file + " -> 200", firstLog);
				Assert.DoesNotContain("cdn_media/" + file, secondLog);
				Assert.True(File.Exists(Path.Combine(cache, Path.GetFileName(file))), file);
			}
			Assert.True(File.Exists(Path.Combine(cache, "alp_orange_launch.png")));
		}

		// A fake chat server on loopback: what the client sends back shows which frames it read.
		[Fact]
		public void FramesAreReadWholeSplitSeveralInOneReadAndPastAnUnknownCode()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Network.serverHost = "127.0.0.1";
			Network.serverPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			new GameObject("Network").AddComponent<Network>();
			EngineHost.Frame();
			TcpClient peer = listener.AcceptTcpClient();
			listener.Stop();
			kept.Add(peer);
			NetworkStream s = peer.GetStream();

			Assert.Equal("PI 0000000143079a29" + "0000000000000000", Next(peer));
			s.Write(Frame("PI", "0000000143079a29" + "0000000000000000"));   // whole frame
			Assert.Equal("NI ", Next(peer));
			s.Write(Frame("NI", Hex("Bob")));
			Assert.Equal("TP 00000000", Next(peer));

			byte[] range = Frame("TP", "00000000" + "00000005" + "00000006");   // split across two reads
			s.Write(range, 0, 5);
			Pump(0.3f);
			s.Write(range, 5, range.Length - 5);
			Assert.Equal("TI 0000000500000006", Next(peer));

			// two thread infos in one write: the nick of each author is asked
			s.Write(Frame("TI", "00000005" + "0000004d" + "00000001" + Hex("a")).Concat(Frame("TI", "00000006" + "0000004e" + "00000001" + Hex("b"))).ToArray());
			Assert.Equal("GN 0000004d", Next(peer));
			Assert.Equal("GN 0000004e", Next(peer));

			// an unknown code is passed over and the frame after it is still read
			s.Write(Frame("ZZ", "0102").Concat(Frame("TI", "00000007" + "0000004f" + "00000001")).ToArray());
			Assert.Equal("GN 0000004f", Next(peer));

			// a thread created (by anyone) gets the client's message posted to it
			s.Write(Frame("TS", "00000000" + "0000" + "00000009"));
			Assert.Equal("MS 00000009d431" + Hex("Varpisti homppeli!!!1").ToLowerInvariant(), Next(peer));
		}

		[Fact]
		public void TheReaderThreadEndsWhenTheServerClosesTheConnection()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Network.serverHost = "127.0.0.1";
			Network.serverPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			Network network = new GameObject("Network").AddComponent<Network>();
			EngineHost.Frame();
			TcpClient peer = listener.AcceptTcpClient();
			listener.Stop();
			Assert.StartsWith("PI ", Next(peer));
			peer.Client.Shutdown(SocketShutdown.Send);
			Thread reader = (Thread)typeof(Network).GetField("readerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(network);
			Assert.True(reader.Join(5000));
			peer.Close();
			UnityEngine.Object.Destroy(network.gameObject);
			EngineHost.Frame();
		}

		[Fact]
		public void ACachedFileThatDoesNotDecodeIsFetchedAgainOrLeftOut()
		{
			var run = new HostRun();
			var server = run.StartServer();
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL"), data = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", run.Env["GAME_SERVER_URL"]);
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", run.Env["PERSISTENT_DATA_PATH"]);
			CDNManager previous = CDNManager.instance;
			GameObject go = new GameObject("CDN");
			CDNManager.instance = go.AddComponent<CDNManager>();
			Material mat = new Material((Shader)null);
			var portrait = new TalbeniaRendererState { spritesFrames = new Texture2D[1] };
			UITexture launch = go.AddComponent<UITexture>();
			try
			{
				// an empty file, as an interrupted write leaves it
				foreach (string file in new[] { "bg.jpg", "hero_idle.png", "hero_launch.png" })
					File.WriteAllBytes(Path.Combine(Application.persistentDataPath, file), new byte[0]);
				CDNManager.installTextureOnMaterial(mat, "bg.jpg", "_Background1", "backgrounds");
				CDNManager.installTextureOnCharacter(portrait, "hero_idle.png");
				CDNManager.installTexture(launch, "hero_launch.png", "launch");
				Pump(7f);   // the portrait's download waits up to 6 seconds first
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
				HostRun.StopServer(server);
				CDNManager.instance = previous;
			}
			// the downloaded blank image is 1x1; the cache holds it now
			Assert.Equal(1, mat.GetTexture("_Background1").width);
			Assert.Equal(1, portrait.spritesFrames[0].width);
			Assert.True(new FileInfo(Path.Combine(run.Env["PERSISTENT_DATA_PATH"], "bg.jpg")).Length > 0);
			Assert.Null(launch.mainTexture);
			UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
		}

		// J19: the video controls subscribe to the face camera's stop while a recording runs.
		[Fact]
		public void AVideoControlShownTwiceAndDestroyedStopsNoLaterRecording()
		{
			GameObject go = new GameObject("Video");
			go.SetActive(false);
			EveryplayUIContainer video = go.AddComponent<EveryplayUIContainer>();
			video.playIcons = new Texture[2];
			video.playIconUI = go.AddComponent<UITexture>();
			video.previousThumbnail = video.playIconUI;
			video.labelController = go.AddComponent<LocalizedUILabel>();
			for (int shown = 0; shown < 2; shown++)
			{
				Everyplay.StartRecording();
				Everyplay.FaceCamStartSession();
				EngineHost.Frame();
				go.SetActive(true);   // shown while recording: the recording stops once the face camera has
				EngineHost.Frame();
				Assert.False(Everyplay.IsRecording());
				go.SetActive(false);
			}
			UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
			// a later recording, and the face camera stopped elsewhere
			Everyplay.StartRecording();
			Everyplay.FaceCamStartSession();
			EngineHost.Frame();
			Everyplay.FaceCamStopSession();
			EngineHost.Frame();
			Assert.True(Everyplay.IsRecording());
			Everyplay.StopRecording();
			EngineHost.Frame();
		}

		// The client's reader thread blocks on its socket for the rest of the test run: the far end stays open.
		static readonly List<TcpClient> kept = new List<TcpClient>();

		static byte[] Frame(string code, string hexData)
		{
			byte[] data = Convert.FromHexString(hexData);
			int len = 2 + data.Length;
			return new[] { (byte)(len >> 8), (byte)len }.Concat(Encoding.ASCII.GetBytes(code)).Concat(data).ToArray();
		}

		static string Hex(string text) { return Convert.ToHexString(Encoding.Latin1.GetBytes(text)); }

		static void Pump(float seconds)
		{
			for (float t = 0; t < seconds; t += EngineHost.FrameTime) { EngineHost.Frame(); Thread.Sleep(5); }
		}

		// The next frame the client sent, as "CODE hexdata", pumping frames while waiting for it.
		static string Next(TcpClient peer)
		{
			for (int i = 0; i < 1000 && peer.Available < 4; i++) { EngineHost.Frame(); Thread.Sleep(5); }
			NetworkStream s = peer.GetStream();
			s.ReadTimeout = 10000;
			byte[] head = ReadExactly(s, 4);
			byte[] data = ReadExactly(s, (head[0] << 8 | head[1]) - 2);
			return Encoding.ASCII.GetString(head, 2, 2) + " " + Convert.ToHexString(data).ToLowerInvariant();
		}

		static byte[] ReadExactly(NetworkStream s, int n)
		{
			byte[] b = new byte[n];
			s.ReadExactly(b, 0, n);
			return b;
		}
	}
}
