/*
 * Runs a TCP client link for the game. Connect starts a coroutine that opens the socket, sets up
 * the reader and writer, starts a send thread and a receive thread, and sends a -27 packet. The
 * reply to that packet carries an XOR key, and from then on every byte in both directions is
 * masked with it. Outgoing packets wait in SendQueue until the key is in place. Incoming packets
 * pass through Dispatch and outbox to the listener, and Disconnect resets the shared state so a
 * later Connect starts unencrypted.
 */
namespace Game {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using UnityEngine;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	/// <summary>
	/// Connection state is shared by the game thread, the send thread and the receive thread
	/// through these plain fields.
	/// </summary>
	public class SocketConnection : global::Network.IControllerHost {
		private NetworkStream stream;
		private BinaryReader reader;
		private BinaryWriter writer;
		public string host;
		public global::Network.IPlayerController listener;
		private TcpClient tcpClient;
		public bool connected;
		public bool connecting;
		public bool connectPending;
		private SendQueue sendQueue;
		public Thread connectThread;
		public Thread receiveThread;
		public Thread workerThread;
		public int bytesSent;
		public int bytesReceived;
		/// <summary>
		/// Set only by ApplyKey once the key packet arrives, and reset to false by Connect.
		/// </summary>
		private bool encrypted;
		/// <summary>
		/// Filled by ApplyKey. Each byte is XORed with one key byte, and the key index moves on by
		/// one and wraps at the key's end.
		/// </summary>
		public SByte[] key;
		/// <summary>
		/// readKeyIndex and writeKeyIndex advance apart, so each direction keeps its own place in
		/// the key.
		/// </summary>
		private SByte readKeyIndex;
		private SByte writeKeyIndex;
		private int connectTime;
		public bool reconnecting;
		private string pendingHost;
		private int pendingPort;
		public long connectStamp;
		public string statusLine;
		public string speedText;
		public string sizeText;
		/// <summary>
		/// Records how far WritePacket got with the last packet. WritePacket swallows its
		/// exceptions, so this field is the only trace of where a write stopped.
		/// </summary>
		private string sendStep;
		private bool active;
		/// <summary>
		/// Packets that arrive off the main thread are held here until ProcessOutbox hands them to
		/// the listener. Every access is locked on the list.
		/// </summary>
		public global::Core.ObjectList outbox;
		public SocketConnection(string host) {
			this.statusLine = global::App.Localization.StringResources.GetString5();
			this.speedText = global::App.Localization.StringResources.GetString5();
			this.sizeText = global::App.Localization.StringResources.GetString5();
			this.sendStep = global::App.Localization.StringResources.GetString5();
			this.active = true;
			this.outbox = new global::Core.ObjectList();
			this.host = host;
			this.sendQueue = new SendQueue(this);
			UnityEngine.Debug.Log(global::App.Localization.StringResources.GetCreatedLogText());
		}
		public void ClearPending() {
			lock (this.sendQueue.messages) this.sendQueue.messages.Clear();
		}
		public bool IsConnected() {
			return connected;
		}
		public void SetListener(global::Network.IPlayerController listener) {
			this.listener = listener;
		}
		/// <summary>
		/// Returns at once if a connection is already up or in progress. The host and port are
		/// stored for BeginConnect, and encrypted is cleared so the first packet goes out in plain
		/// form.
		/// </summary>
		public void Connect(string address, int port) {
			UnityEngine.Debug.Log(global::App.Localization.StringResources.GetConnectedLabel() + connected + global::App.Localization.StringResources.GetConnectingLabel() + connecting);
			if (connected || connecting) {
				return;
			}
			this.pendingHost = address;
			this.pendingPort = port;
			this.encrypted = false;
			this.tcpClient = null;
			UnityEngine.Debug.Log(global::App.Localization.StringResources.GetConnectLogText());
			UnityEngine.Debug.Log(global::App.Localization.StringResources.GetHostLabel() + address);
			UnityEngine.Debug.Log(global::App.Localization.StringResources.GetPortLabel() + port);
			// The setup work, including starting ConnectCoroutine, happens in the ConnectWorker
			// constructor on the calling thread. The new thread then runs Run.
			ConnectWorker worker = new ConnectWorker(address, port, this);
			connectThread = new Thread(worker.Run);
			connectThread.Start();
		}
		/// <summary>
		/// Does the same work as the ConnectWorker constructor, but uses the stored pendingHost and
		/// pendingPort.
		/// </summary>
		private void BeginConnect() {
			reconnecting = false;
			connecting = true;
			Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
			connected = true;
			try {
				Main.MainBehaviour.StartCoroutine(this.ConnectCoroutine(this.pendingHost, this.pendingPort));
				this.listener.ClearQueue();
			} catch (Exception) {
				if (this.listener != null) {
					global::Network.IPlayerController current = this.listener;
					this.Disconnect();
					current.FlushPending();
				}
			}
		}
		/// <summary>
		/// The flags are set in order: connectPending is true while the socket opens, and
		/// connecting becomes false only after both threads are running.
		/// </summary>
		public IEnumerator ConnectCoroutine(string address, int port) {
			connectPending = true;
			connectStamp = global::Core.GameScreen.GetTicks();
			tcpClient = new TcpClient();
			tcpClient.ReceiveBufferSize = 128000;
			tcpClient.SendBufferSize = 256000;
			bytesReceived = 0;
			// OpenSocketCoroutine swallows any connect error, so a failed connect shows up here
			// when GetStream throws. The catch below then clears both flags and flushes the
			// listener.
			yield return Main.MainBehaviour.StartCoroutine(this.OpenSocketCoroutine(address, port, this));
			try {
				stream = tcpClient.GetStream();
				connectPending = false;
				reader = new BinaryReader(stream, new UTF8Encoding());
				writer = new BinaryWriter(stream, new UTF8Encoding());
				new Thread(sendQueue.SendLoop).Start();
				ReceiveWorker worker = new ReceiveWorker(this);
				// A new receive thread is made only when none is recorded. CloseSocket clears the
				// field, so each new connection gets one.
				if (receiveThread == null) {
					receiveThread = new Thread(worker.ReceiveLoop);
					receiveThread.Start();
				}
				connectTime = GetTimestamp();
				connecting = false;
				// This packet goes out before any key exists, so it is written in plain form. Its
				// reply with the same code is handled by ApplyKey.
				WritePacket(new global::Network.Packet(-27));
			} catch (Exception) {
				connected = false;
				connecting = false;
				if (listener != null) {
					listener.FlushPending();
				}
			}
		}
		public IEnumerator OpenSocketCoroutine(string address, int port, SocketConnection connection) {
			try {
				connection.tcpClient.Connect(address, port);
			} catch (Exception) {
			}
			yield break;
		}
		public void Send(global::Network.Packet packet) {
			this.sendQueue.Enqueue(packet);
		}
		public void Enqueue(global::Network.Packet packet) { Send(packet); }
		public void HandleMessage(global::Network.Packet packet) { Send(packet); }
		public bool IsReady() { return IsConnected(); }
		/// <summary>
		/// These properties just read and write the fields named in their bodies.
		/// </summary>
		public bool fbc { get { return connectPending; } set { connectPending = value; } }
		public long fbs { get { return connectStamp; } set { connectStamp = value; } }
		public TcpClient fay { get { return tcpClient; } }
		public string fat { get { return speedText; } set { speedText = value; } }
		public string fbo { get { return sizeText; } set { sizeText = value; } }
		/// <summary>
		/// Frame layout: one code byte, a two-byte big-endian length, then the payload. For
		/// example, a 300-byte payload gives the length bytes 1 and 44.
		/// </summary>
		private void WritePacket(global::Network.Packet packet) {
			sendStep = global::App.Localization.StringResources.GetString5();
			try {
				sbyte[] payload = packet.GetBytes();
				sendStep = 1.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
				if (encrypted) {
					sbyte code = EncryptByte(packet.Code);
					writer.Write(code);
				} else {
					writer.Write(packet.Code);
				}
				if (payload != null) {
					sendStep = 2.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
					int length = payload.Length;
					if (encrypted) {
						int high = EncryptByte((sbyte)(length >> 8));
						writer.Write((sbyte)high);
						int low = EncryptByte((sbyte)(length & 255));
						writer.Write((sbyte)low);
					} else {
						writer.Write((sbyte)(length >> 8));
						writer.Write((sbyte)(length & 255));
					}
					sendStep = 3.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
					if (encrypted) {
						for (int index = 0; index < payload.Length; index++) {
							sbyte value = EncryptByte(payload[index]);
							writer.Write(value);
						}
					} else {
						for (int index = 0; index < payload.Length; index++) {
							writer.Write(payload[index]);
						}
					}
					sendStep = 4.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
					// Adds 5 plus the payload length to the sent total, whatever size the header
					// was.
					bytesSent += 5 + payload.Length;
				} else {
					sendStep = 5.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
					if (encrypted) {
						int emptyLength = 0;
						int high = EncryptByte((sbyte)(emptyLength >> 8));
						writer.Write((sbyte)high);
						int low = EncryptByte((sbyte)(emptyLength & 255));
						writer.Write((sbyte)low);
					} else {
						// Writes two zero bytes, the same as the length for an empty payload.
						writer.Write((ushort)0);
					}
					bytesSent += 5;
					sendStep = 6.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
				}
				writer.Flush();
				sendStep = 7.ToString() + global::App.Localization.StringResources.GetString78() + packet.Code;
			} catch (Exception) {
			}
		}
		/// <summary>
		/// Example with a key of length 3 and readKeyIndex at 2: key[2] is used, the index becomes
		/// 3, and 3 % 3 resets it to 0. The &amp; 255 masks make the XOR work on the unsigned bit
		/// patterns.
		/// </summary>
		public SByte DecryptByte(SByte value) {
			sbyte[] keyBytes = key;
			SocketConnection self = this;
			sbyte index = readKeyIndex;
			self.readKeyIndex = (sbyte)(index + 1);
			sbyte result = (sbyte)(keyBytes[(int)index] & 255 ^ value & 255);
			if (readKeyIndex >= key.Length) {
				readKeyIndex = (sbyte)(readKeyIndex % (sbyte)key.Length);
			}
			return result;
		}
		public SByte EncryptByte(SByte value) {
			sbyte[] keyBytes = key;
			SocketConnection self = this;
			sbyte index = writeKeyIndex;
			self.writeKeyIndex = (sbyte)(index + 1);
			sbyte result = (sbyte)(keyBytes[(int)index] & 255 ^ value & 255);
			if (writeKeyIndex >= key.Length) {
				writeKeyIndex = (sbyte)(writeKeyIndex % (sbyte)key.Length);
			}
			return result;
		}
		/// <summary>
		/// A packet that arrives on the thread named Main.mainThreadName goes straight to the
		/// listener. A packet from any other thread waits in outbox.
		/// </summary>
		public void Dispatch(global::Network.Packet packet) {
			if (System.Threading.Thread.CurrentThread.Name == Main.mainThreadName) {
				this.listener.HandleMessage(packet);
				return;
			}
			lock (this.outbox) this.outbox.Add(packet);
		}
		/// <summary>
		/// Each packet is read from the head, handled, and only then removed, so it stays queued
		/// while the handler runs. A null entry is removed and ends the pass. If a handler throws,
		/// the head is dropped so the next pass does not meet it again.
		/// </summary>
		public void ProcessOutbox() {
			try {
				while (this.outbox.GetCount() != 0) {
					global::Network.Packet packet;
					lock (this.outbox) packet = (global::Network.Packet)this.outbox.GetAt(0);
					if (packet == null) {
						lock (this.outbox) this.outbox.RemoveAt(0);
						break;
					}
					this.listener.HandleMessage(packet);
					lock (this.outbox) if (this.outbox.GetCount() != 0) {
						this.outbox.RemoveAt(0);
					}
				}
			} catch (Exception) {
				lock (this.outbox) if (this.outbox.GetCount() != 0) {
					this.outbox.RemoveAt(0);
				}
			}
		}
		/// <summary>
		/// The listener is cleared last, so code that still runs in a thread after this point finds
		/// it null.
		/// </summary>
		public void Disconnect() {
			global::Network.Audio.Session.Stop();
			lock (this.outbox) this.outbox.Clear();
			this.CloseSocket();
			connectPending = false;
			this.listener = null;
		}
		/// <summary>
		/// Clearing the key and both indices means a new key starts again at index 0. Close errors
		/// are swallowed, so all later fields are still reset.
		/// </summary>
		private void CloseSocket() {
			this.key = null;
			this.readKeyIndex = 0;
			this.writeKeyIndex = 0;
			try {
				connected = false;
				connecting = false;
				if (tcpClient != null) {
					tcpClient.Close();
					tcpClient = null;
				}
				if (stream != null) {
					stream.Close();
					stream = null;
				}
				if (writer != null) {
					writer.Close();
					writer = null;
				}
				if (reader != null) {
					reader.Close();
					reader = null;
				}
				workerThread = null;
				receiveThread = null;
			} catch (Exception) {
			}
		}
		public int GetTimestamp() {
			return (int)global::Core.GameScreen.GetTicks();
		}
		/// <summary>
		/// Values above zero are cast directly, and anything else gets 256 added. For example, -1
		/// becomes 255, and 0 becomes 256, which the default unchecked cast turns into 0.
		/// </summary>
		public byte ToUnsignedByte(sbyte value) {
			if (value > 0) {
				return (byte)value;
			}
			return (byte)(value + 256);
		}
		public byte[] ToUnsignedBytes(sbyte[] values) {
			byte[] result = new byte[values.Length];
			for (int index = 0; index < values.Length; index++) {
				if (values[index] > 0) {
					result[index] = (byte)values[index];
				} else {
					result[index] = (byte)(values[index] + 256);
				}
			}
			return result;
		}
		private class ConnectWorker {
			private SocketConnection owner;
			/// <summary>
			/// Sets the flags, raises the calling thread's priority and starts the connect
			/// coroutine, all during construction. If that fails while a listener is set, it
			/// disconnects and flushes that listener.
			/// </summary>
			public ConnectWorker(string address, int port, SocketConnection connection) {
				owner = connection;
				connection.reconnecting = false;
				connection.connecting = true;
				System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
				connection.connected = true;
				try {
					Main.MainBehaviour.StartCoroutine(connection.ConnectCoroutine(address, port));
					connection.listener.ClearQueue();
				} catch (Exception) {
					if (connection.listener != null) {
						global::Network.IPlayerController current = connection.listener;
						connection.Disconnect();
						connection.Disconnect();
						current.FlushPending();
					}
				}
			}
			public void Run() {
			}
		}

		/// <summary>
		/// A FIFO of outgoing packets shared between the game thread and SendLoop.
		/// </summary>
		public class SendQueue {
			public List<global::Network.Packet> messages;
			public SocketConnection client;
			public SendQueue(SocketConnection connection) {
				client = connection;
				messages = new List<global::Network.Packet>();
			}
			// the game's thread adds while SendLoop takes: one lock over the list
			public void Enqueue(global::Network.Packet packet) {
				lock (this.messages) this.messages.Add(packet);
			}
			/// <summary>
			/// Runs while connected, checking the queue every 25 ms. The queue is drained only once
			/// encrypted is true, so packets sent before the key arrives wait here.
			/// </summary>
			public void SendLoop() {
				while (this.client.connected) {
					try {
						if (this.client.encrypted) {
							while (this.messages.Count > 0) {
								global::Network.Packet packet;
								lock (this.messages) packet = this.messages.Count > 0 ? this.messages[0] : null;
								if (packet != null) {
									this.client.WritePacket(packet);
								}
								// A packet is removed only if it is still at the head. If
								// ClearPending ran during the write and a new packet arrived, the
								// new packet is kept.
								lock (this.messages) if (this.messages.Count > 0 && this.messages[0] == packet) this.messages.RemoveAt(0);
							}
						}
						try {
							Thread.Sleep(25);
						} catch (Exception) {
						}
					} catch (Exception) {
						if (this.client.connected) {
							if (this.client.listener != null) {
								this.client.listener.FlushAll();
							}
							if (this.client.tcpClient != null) {
								this.client.Disconnect();
							}
						}
					}
				}
			}
		}

		private class ReceiveWorker {
			public SocketConnection owner;
			public ReceiveWorker(SocketConnection connection) {
				this.owner = connection;
			}
			/// <summary>
			/// A null from ReadPacket means a read failed and stops the loop. After the loop, if
			/// the connection is still marked up, the listener is flushed and Disconnect is called.
			/// </summary>
			public void ReceiveLoop() {
				try {
					while (this.owner.connected) {
						global::Network.Packet packet = this.ReadPacket();
						if (packet == null) {
							break;
						}
						try {
							// Code -27 carries the key and goes to ApplyKey instead of the
							// listener.
							if (packet.Code == -27) {
								this.ApplyKey(packet);
							} else {
								this.owner.Dispatch(packet);
							}
						} catch (Exception) {
						}
						try {
							Thread.Sleep(25);
						} catch (Exception) {
						}
					}
				} catch (Exception) {
				}
				if (this.owner.connected) {
					if (this.owner.listener != null) {
						this.owner.listener.FlushAll();
					}
					if (this.owner.tcpClient != null) {
						this.owner.Disconnect();
					}
				}
			}
			/// <summary>
			/// Payload layout: a count byte, then that many key bytes. Each byte is then XORed with
			/// the one before it, which has already been updated. For example, [1,2,4] becomes
			/// [1,3,7]. Because the count is an sbyte, at most 127 key bytes are read.
			/// </summary>
			private void ApplyKey(global::Network.Packet packet) {
				try {
					sbyte length = packet.GetPayload().ReadSByte();
					this.owner.key = new global::System.SByte[(int)length];
					for (int index = 0; index < length; index++) {
						this.owner.key[index] = packet.GetPayload().ReadSByte();
					}
					for (int index = 0; index < this.owner.key.Length - 1; index++) {
						sbyte[] keyBytes = this.owner.key;
						int next = index + 1;
						keyBytes[next] ^= this.owner.key[index];
					}
					this.owner.encrypted = true;
				} catch (Exception) {
				}
			}
			/// <summary>
			/// The code byte is unmasked first, because it decides which length format follows.
			/// </summary>
			private global::Network.Packet ReadPacket() {
				try {
					sbyte code = this.owner.reader.ReadSByte();
					if (this.owner.encrypted) {
						code = this.owner.DecryptByte(code);
					}
					if (code == global::Network.ProtocolCodes.ReadCodeAlt) {
						global::Core.GameScreen.HintText = global::Core.GameScreen.HintText + global::App.Localization.StringResources.GetCodeSeparator() + (int)code;
					}
					// These four codes use a four-byte length, which is read by ReadLargePacket.
					if (code == global::Network.ProtocolCodes.CodeMinus69 || code == global::Network.ProtocolCodes.CodeMinus44 || code == global::Network.ProtocolCodes.CodeMinus51 || code == global::Network.ProtocolCodes.Code79) {
						return this.ReadLargePacket(code);
					}
					int length;
					if (this.owner.encrypted) {
						sbyte high = this.owner.reader.ReadSByte();
						sbyte low = this.owner.reader.ReadSByte();
						length = ((int)this.owner.DecryptByte(high) & 255) << 8 | ((int)this.owner.DecryptByte(low) & 255);
					} else {
						sbyte high = this.owner.reader.ReadSByte();
						sbyte low = this.owner.reader.ReadSByte();
						length = ((int)high & 255) << 8 | ((int)low & 255);
					}
					sbyte[] data = new global::System.SByte[length];
					// If the stream ends early, ReadBytes returns fewer bytes than requested and
					// BlockCopy throws. The catch then returns null, which ends ReceiveLoop.
					System.Buffer.BlockCopy(this.owner.reader.ReadBytes(length), 0, data, 0, length);
					this.owner.bytesReceived += 5 + length;
					int total = this.owner.bytesReceived + this.owner.bytesSent;
					// Shows whole kilobytes and a tenths figure for bytes sent plus received. For
					// example, a total of 2600 gives 2 and 552 / 102 = 5.
					this.owner.sizeText = string.Concat(new object[]
					{
						total / 1024,
						global::App.Localization.StringResources.GetString2(),
						total % 1024 / 102,
						global::App.Localization.StringResources.GetSizeUnit()
					});
					if (this.owner.encrypted) {
						for (int index = 0; index < data.Length; index++) {
							data[index] = this.owner.DecryptByte(data[index]);
						}
					}
					if (global::Core.GameScreen.CurrentScene == global::App.Dialogs.LoadingScreen.GetInstance()) {
						this.UpdateSpeed(code, (float)this.owner.bytesReceived / 1024f, (float)data.Length);
					}
					return new global::Network.Packet(code, data);
				} catch (Exception) {
				}
				return null;
			}
			/// <summary>
			/// Converts received kilobytes to megabytes rounded to two places. For example, 3072 KB
			/// gives 3.0.
			/// </summary>
			private void UpdateSpeed(sbyte code, float receivedKilobytes, float size) {
				if (global::Core.GameScreen.CurrentScene != global::App.Dialogs.LoadingScreen.GetInstance()) {
					return;
				}
				double megabytes = Math.Round((double)(receivedKilobytes / 1024f), 2);
				this.owner.speedText = string.Format(global::App.Localization.StringResources.GetSpeedFormat(), new object[]
				                                     {
					megabytes
				});
			}
			/// <summary>
			/// The four length bytes are big-endian and always pass through DecryptByte, so a key
			/// must already be set. The payload is unmasked only when encrypted is true.
			/// </summary>
			private global::Network.Packet ReadLargePacket(sbyte code) {
				try {
					sbyte first = this.owner.reader.ReadSByte();
					first = this.owner.DecryptByte(first);
					sbyte second = this.owner.reader.ReadSByte();
					second = this.owner.DecryptByte(second);
					sbyte third = this.owner.reader.ReadSByte();
					third = this.owner.DecryptByte(third);
					sbyte fourth = this.owner.reader.ReadSByte();
					fourth = this.owner.DecryptByte(fourth);
					int length = ((int)first & 255) << 24 | ((int)second & 255) << 16 | ((int)third & 255) << 8 | ((int)fourth & 255);
					sbyte[] data = new global::System.SByte[length];
					System.Buffer.BlockCopy(this.owner.reader.ReadBytes(length), 0, data, 0, length);
					this.owner.bytesReceived += 5 + length;
					int total = this.owner.bytesReceived + this.owner.bytesSent;
					this.owner.sizeText = string.Concat(new object[]
					{
						total / 1024,
						global::App.Localization.StringResources.GetString2(),
						total % 1024 / 102,
						global::App.Localization.StringResources.GetSizeUnit()
					});
					if (this.owner.encrypted) {
						for (int index = 0; index < data.Length; index++) {
							data[index] = this.owner.DecryptByte(data[index]);
						}
					}
					if (global::Core.GameScreen.CurrentScene == global::App.Dialogs.LoadingScreen.GetInstance()) {
						this.UpdateSpeed(code, (float)this.owner.bytesReceived / 1024f, (float)data.Length);
					}
					return new global::Network.Packet(code, data);
				} catch (Exception) {
				}
				return null;
			}
		}
	}
}
