// Stand-in for the game's chat (message) server: not rebuilt, plain answers from memory over the
// wire format the game's client reads (src/Network.cs, Packet.cs, *Packet.cs): a frame is a 2-byte
// big-endian length (code + data), a 2-character code, then data; numbers are big-endian, text is
// one byte per character. Starts empty: threads, messages and nicks come from the clients' requests and the
// web API's /chat/thread.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class ChatServer
{
	class Item { public uint Id, Poi, Uid, Time; public string Text; }

	readonly TcpListener listener;
	readonly object gate = new object();
	readonly Dictionary<uint, string> nicks = new Dictionary<uint, string>();
	readonly List<Item> threads = new List<Item>();
	readonly List<Item> messages = new List<Item>();
	readonly List<NetworkStream> clients = new List<NetworkStream>();
	uint nextThread = 1, nextMessage = 1;

	public ChatServer(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
	}

	static uint Now() { return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	uint AddThread(uint poi, uint uid, string text)
	{
		var t = new Item { Id = nextThread++, Poi = poi, Uid = uid, Time = Now(), Text = text };
		threads.Add(t);
		return t.Id;
	}

	uint AddMessage(uint thread, uint uid, string text)
	{
		var m = new Item { Id = nextMessage++, Poi = thread, Uid = uid, Time = Now(), Text = text };
		messages.Add(m);
		return m.Id;
	}

	public void Start()
	{
		listener.Start();
		new Thread(() => {
			try {
				while (true) {
					TcpClient c = listener.AcceptTcpClient();
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			} catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Stop(); }

	// Used by the web API's /chat/thread: a thread created by someone else (with their nick, when given),
	// announced to every client.
	public uint CreateThread(uint uid, string nick, string text)
	{
		uint id;
		lock (gate) {
			if (nick != "") nicks[uid] = nick;
			id = AddThread(0, uid, text);
		}
		Broadcast(null, Frame("TS", U32(0), U16(0), U32(id)));
		Program.Log("chat: THREAD_CREATE " + id + " by " + uid + " (from web)");
		return id;
	}

	static byte[] U16(int v) { return new byte[] { (byte)(v >> 8), (byte)v }; }
	static byte[] U32(uint v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
	static uint R32(byte[] d, int i) { return (uint)(d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]); }
	static int R16(byte[] d, int i) { return d[i] << 8 | d[i + 1]; }
	static byte[] Text(string s) { return Encoding.Latin1.GetBytes(s ?? ""); }

	static byte[] Frame(string code, params byte[][] parts)
	{
		int len = 2;
		foreach (byte[] p in parts) len += p.Length;
		var f = new List<byte>(len + 2);
		f.AddRange(U16(len));
		f.AddRange(Encoding.ASCII.GetBytes(code));
		foreach (byte[] p in parts) f.AddRange(p);
		return f.ToArray();
	}

	void Broadcast(NetworkStream except, byte[] frame)
	{
		lock (gate) {
			foreach (NetworkStream s in clients.ToArray()) {
				if (s == except) continue;
				try { s.Write(frame, 0, frame.Length); } catch (Exception) { clients.Remove(s); }
			}
		}
	}

	void Serve(TcpClient client)
	{
		NetworkStream stream = client.GetStream();
		lock (gate) clients.Add(stream);
		uint uid = 0;
		var pending = new List<byte>();
		var buffer = new byte[8192];
		Program.Log("chat: client connected");
		try {
			int n;
			while ((n = stream.Read(buffer, 0, buffer.Length)) > 0) {
				for (int i = 0; i < n; i++) pending.Add(buffer[i]);
				while (pending.Count >= 4) {
					int len = pending[0] << 8 | pending[1];
					if (len < 2) { pending.Clear(); break; }
					if (pending.Count < len + 2) break;
					string code = Encoding.ASCII.GetString(pending.GetRange(2, 2).ToArray());
					byte[] data = pending.GetRange(4, len - 2).ToArray();
					pending.RemoveRange(0, len + 2);
					foreach (byte[] reply in Handle(stream, code, data, ref uid)) {
						lock (gate) stream.Write(reply, 0, reply.Length);
					}
				}
			}
		} catch (Exception) { }
		lock (gate) clients.Remove(stream);
		client.Close();
		Program.Log("chat: client disconnected");
	}

	List<byte[]> Handle(NetworkStream stream, string code, byte[] data, ref uint uid)
	{
		var replies = new List<byte[]>();
		lock (gate) {
			switch (code) {
			case "PI": // INIT: platform (2), version (2), uid (4), pass (8); answered with the same layout
				if (data.Length >= 8) uid = R32(data, 4);
				Program.Log("chat: INIT uid " + uid);
				replies.Add(Frame("PI", data.Length >= 4 ? new byte[] { data[0], data[1], data[2], data[3] } : new byte[4], U32(uid), new byte[8]));
				break;
			case "NI": { // SETNICK: the nick (may be empty, then the stored one is kept); answered with the own nick
				string nick = Encoding.Latin1.GetString(data);
				if (nick.Length > 0) nicks[uid] = nick;
				else if (!nicks.ContainsKey(uid)) nicks[uid] = "Player" + uid;
				Program.Log("chat: NICK_SET \"" + nick + "\" -> " + nicks[uid]);
				replies.Add(Frame("NI", Text(nicks[uid])));
				break;
			}
			case "GN": { // GETNICK: uid (4); answered with uid + nick
				uint who = data.Length >= 4 ? R32(data, 0) : 0;
				string nick;
				nicks.TryGetValue(who, out nick);
				Program.Log("chat: NICK_GET " + who);
				replies.Add(Frame("GN", U32(who), Text(nick)));
				break;
			}
			case "TP": { // THREADRANGE: poi (4); answered with poi + thread ids
				uint poi = data.Length >= 4 ? R32(data, 0) : 0;
				var parts = new List<byte[]> { U32(poi) };
				foreach (Item t in threads) if (t.Poi == poi) parts.Add(U32(t.Id));
				Program.Log("chat: THREAD_RANGE " + poi + " (" + (parts.Count - 1) + " threads)");
				replies.Add(Frame("TP", parts.ToArray()));
				break;
			}
			case "TI": // THREADINFO: thread ids (4 each); one answer per thread: id, uid, time, text,
				// followed by that thread's message range (thread id + message ids)
				for (int i = 0; i + 4 <= data.Length; i += 4) {
					Item t = threads.Find(x => x.Id == R32(data, i));
					Program.Log("chat: THREAD_INFO " + R32(data, i) + (t == null ? " (unknown)" : ""));
					if (t == null) continue;
					replies.Add(Frame("TI", U32(t.Id), U32(t.Uid), U32(t.Time), Text(t.Text)));
					replies.Add(MessageRange(t.Id));
				}
				break;
			case "MT": { // MESSAGERANGE: thread id (4); answered with thread id + message ids
				uint thread = data.Length >= 4 ? R32(data, 0) : 0;
				Program.Log("chat: MESSAGE_RANGE " + thread);
				replies.Add(MessageRange(thread));
				break;
			}
			case "MI": // MESSAGEINFO: message ids (4 each); one answer per message: id, uid, time, text
				for (int i = 0; i + 4 <= data.Length; i += 4) {
					Item m = messages.Find(x => x.Id == R32(data, i));
					Program.Log("chat: MESSAGE_INFO " + R32(data, i) + (m == null ? " (unknown)" : ""));
					if (m == null) continue;
					replies.Add(Frame("MI", U32(m.Id), U32(m.Uid), U32(m.Time), Text(m.Text)));
				}
				break;
			case "TS": { // THREADCREATE: poi (4), request id (2), text; answered with poi, request id, new id
				if (data.Length < 6) break;
				uint poi = R32(data, 0);
				uint id = AddThread(poi, uid, Encoding.Latin1.GetString(data, 6, data.Length - 6));
				Program.Log("chat: THREAD_CREATE " + id + " by " + uid);
				byte[] frame = Frame("TS", U32(poi), U16(R16(data, 4)), U32(id));
				replies.Add(frame);
				Broadcast(stream, frame);
				break;
			}
			case "MS": { // MESSAGECREATE: thread (4), request id (2), text; answered with thread, request id, new id
				if (data.Length < 6) break;
				uint thread = R32(data, 0);
				uint id = AddMessage(thread, uid, Encoding.Latin1.GetString(data, 6, data.Length - 6));
				Program.Log("chat: MESSAGE_CREATE " + id + " in thread " + thread + " by " + uid + ": " + messages[messages.Count - 1].Text);
				replies.Add(Frame("MS", U32(thread), U16(R16(data, 4)), U32(id)));
				Broadcast(stream, Frame("MT", U32(thread), U32(id)));
				break;
			}
			default:
				Program.Log("chat: unknown code " + code + " (" + data.Length + " bytes)");
				break;
			}
		}
		return replies;
	}

	byte[] MessageRange(uint thread)
	{
		var parts = new List<byte[]> { U32(thread) };
		foreach (Item m in messages) if (m.Poi == thread) parts.Add(U32(m.Id));
		return Frame("MT", parts.ToArray());
	}
}
