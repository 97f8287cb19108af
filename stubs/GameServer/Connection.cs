// Stand-in for the game's server: one client connection in the client's frame format (Game.SocketConnection).
// The client opens with -27 in plain text ([cmd][2 length bytes], no payload); the server answers -27 in plain text with
// [keyLen:1][key], and from then on every byte both ways (code, length, payload) is XORed with the running key
// (key[i] ^= key[i-1]), with one index for reading and one for writing. A frame is [cmd:1][len:2 big-endian][payload];
// the frames the server writes for the script's 'long' codes carry a 4-byte length instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace GameServer
{
	public class Connection
	{
		private const sbyte KeyCode = -27;

		private readonly int id;
		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private readonly Script script;
		private readonly object writeLock = new object();
		private byte[] key;
		private int readIndex;
		private int writeIndex;

		public Connection(int id, TcpClient client, Script script)
		{
			this.id = id;
			this.client = client;
			this.stream = client.GetStream();
			this.script = script;
		}

		public void Run()
		{
			Program.Log("[" + id + "] connected from " + client.Client.RemoteEndPoint);
			try
			{
				while (true)
				{
					int first = stream.ReadByte();
					if (first < 0)
					{
						break;
					}
					sbyte code;
					byte[] payload;
					if (key == null && first == 'G')
					{
						ServeGet();
						break;
					}
					if (key == null)
					{
						// Before the key the client writes [cmd][length, big-endian][payload] in plain text (only -27, empty, comes then).
						code = (sbyte)first;
						byte[] length = ReadExactly(2);
						payload = ReadExactly(length[0] << 8 | length[1]);
					}
					else
					{
						code = (sbyte)Decrypt((byte)first);
						byte[] length = Decrypt(ReadExactly(2));
						payload = Decrypt(ReadExactly(length[0] << 8 | length[1]));
					}
					Handle(code, payload);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			Program.Closed(this);
			client.Close();
			Program.Log("[" + id + "] closed");
		}

		// the codes this connection has had ('on CODE again' answers only from the second message with that code on)
		private readonly HashSet<sbyte> seenCodes = new HashSet<sbyte>();

		// the payload of the last message of each code sent to this connection ('while' rules)
		private readonly System.Collections.Concurrent.ConcurrentDictionary<sbyte, byte[]> lastSent = new System.Collections.Concurrent.ConcurrentDictionary<sbyte, byte[]>();

		private void Handle(sbyte code, byte[] payload)
		{
			Program.Log("[" + id + "] recv " + code + " (" + payload.Length + " bytes): " + script.Describe(code, payload));
			if (code == KeyCode && key == null)
			{
				SendKey();
			}
			else
			{
				Rule reply = script.FindReply(code, payload, !seenCodes.Add(code), lastSent);
				if (reply != null)
				{
					Send(reply.Message, reply.Line);
					if (reply.Alone)
					{
						return;
					}
				}
			}
			foreach (Rule push in script.FindPushes(code, payload, lastSent))
			{
				if (push.Delay > 0)
				{
					Rule later = push;
					System.Threading.Tasks.Task.Delay(push.Delay).ContinueWith(task => { if (later.Broadcast) Program.Broadcast(later.Message, later.Line); else Send(later.Message, later.Line); });
				}
				else if (push.Broadcast)
				{
					Program.Broadcast(push.Message, push.Line);
				}
				else
				{
					Send(push.Message, push.Line);
				}
			}
		}

		private void SendKey()
		{
			lock (writeLock)
			{
				byte[] frame = new byte[4 + script.Key.Length];
				frame[0] = unchecked((byte)KeyCode);
				frame[1] = (byte)((1 + script.Key.Length) >> 8);
				frame[2] = (byte)(1 + script.Key.Length);
				frame[3] = (byte)script.Key.Length;
				Array.Copy(script.Key, 0, frame, 4, script.Key.Length);
				stream.Write(frame, 0, frame.Length);
				byte[] running = (byte[])script.Key.Clone();
				for (int index = 1; index < running.Length; index++)
				{
					running[index] ^= running[index - 1];
				}
				readIndex = 0;
				writeIndex = 0;
				key = running;
			}
			Program.Log("[" + id + "] send -27 key " + Script.Hex(script.Key, 0) + " (plain text; XOR from here on)");
		}

		// A plain HTTP GET on the game's port (the client's UnityWebRequest downloads, e.g. the server list): answered with
		// the script's 'get PATH' file, or 404.
		private void ServeGet()
		{
			string request = "G";
			while (!request.EndsWith("\r\n\r\n") && request.Length < 8192)
			{
				int next = stream.ReadByte();
				if (next < 0)
				{
					break;
				}
				request += (char)next;
			}
			string path = request.Split(' ').Length > 1 ? request.Split(' ')[1] : "";
			Rule rule = script.FindGet(path);
			byte[] body = rule == null ? new byte[0] : rule.Message.Payload();
			Program.Log("[" + id + "] GET " + path + (rule == null ? ": 404" : ": " + body.Length + " bytes, script line " + rule.Line));
			byte[] head = System.Text.Encoding.ASCII.GetBytes((rule == null ? "HTTP/1.0 404 Not Found" : "HTTP/1.0 200 OK") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(body, 0, body.Length);
		}

		public void Send(Message message, int line)
		{
			byte[] payload = message.Payload();
			bool longLength = script.LongCodes.Contains(message.Code);
			if (!longLength && payload.Length > 65535)
			{
				Program.Log("[" + id + "] NOT sent " + message.Code + " (script line " + line + "): " + payload.Length + " bytes do not fit a 2-byte length");
				return;
			}
			List<byte> frame = new List<byte>();
			frame.Add(unchecked((byte)message.Code));
			if (longLength)
			{
				frame.Add((byte)(payload.Length >> 24));
				frame.Add((byte)(payload.Length >> 16));
			}
			frame.Add((byte)(payload.Length >> 8));
			frame.Add((byte)payload.Length);
			frame.AddRange(payload);
			byte[] bytes = frame.ToArray();
			lock (writeLock)
			{
				if (key == null)
				{
					Program.Log("[" + id + "] NOT sent " + message.Code + " (script line " + line + "): the client has no key yet");
					return;
				}
				for (int index = 0; index < bytes.Length; index++)
				{
					bytes[index] ^= key[writeIndex];
					writeIndex = (writeIndex + 1) % key.Length;
				}
				try
				{
					stream.Write(bytes, 0, bytes.Length);
				}
				catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
				{
					Program.Log("[" + id + "] NOT sent " + message.Code + " (script line " + line + "): " + exception.Message);
					return;
				}
				lastSent[message.Code] = payload;
			}
			Program.Log("[" + id + "] send " + message.Code + " (" + payload.Length + " bytes, script line " + line + "): " + Script.Hex(payload, 0));
		}

		private byte Decrypt(byte value)
		{
			byte result = (byte)(value ^ key[readIndex]);
			readIndex = (readIndex + 1) % key.Length;
			return result;
		}

		private byte[] Decrypt(byte[] data)
		{
			for (int index = 0; index < data.Length; index++)
			{
				data[index] = Decrypt(data[index]);
			}
			return data;
		}

		private byte[] ReadExactly(int count)
		{
			byte[] data = new byte[count];
			stream.ReadExactly(data, 0, count);
			return data;
		}
	}
}
