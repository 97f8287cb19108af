/*
 * Decodes data-session packets into frames, catalog buffers and sync values, and RegisterHandler
 * makes the single instance the dispatcher's fallback. Codes -45, -46, -11, -10 and -7 copy the
 * whole remaining payload into a buffer through awg and pass it to an ItemCatalog method. Code -44
 * builds one FrameData. Code -41 collects frame sizes, counters and optional trailing values, then
 * hands them to GameScreen.EffectPlayer.Synchronize. Unknown codes are ignored and exceptions are
 * swallowed.
 */
using System;
using App.Core;
using App.Dialogs;
using Core;
using Gameplay;
using Network;

namespace Game
{
	public class ServerPacketHandler : PacketHandlerBase
	{
		public static void RegisterHandler()
		{
			PacketDispatcher.GetInstance().Fallback = ServerPacketHandler.instance;
		}

		public override void OnPacket(Packet packet) { ProcessServerPacket(packet); }
		public void ProcessServerPacket(Packet packet)
		{
			try
			{
				sbyte code = packet.Code;
				switch (code)
				{
				case -45:
				{
					// The buffer is sized to the remaining bytes, so awg takes the rest of the
					// payload.
					sbyte[] buffer = new sbyte[(int)packet.GetPayload().RemainingBytes()];
					packet.GetPayload().awg(ref buffer);
					ItemCatalog.gdk(buffer);
					return;
				}
				case -46:
				{
					sbyte[] buffer2 = new sbyte[(int)packet.GetPayload().RemainingBytes()];
					packet.GetPayload().awg(ref buffer2);
					ItemCatalog.gcy(buffer2);
					return;
				}
				case -44:
				{
					FrameData frame = new FrameData();
					frame.Width = packet.GetPayload().ReadInt16();
					frame.Height = packet.GetPayload().ReadInt16();
					// The frame data is length-prefixed and read one byte at a time. Depth stays
					// -1 unless at least two more bytes follow.
					int length = (int)packet.GetPayload().ReadInt32();
					frame.Data = new sbyte[length];
					for (int i = 0; i < length; i++)
					{
						frame.Data[i] = packet.GetPayload().ReadSignedByte();
					}
					frame.Depth = -1;
					if (packet.GetPayload().RemainingBytes() >= 2)
					{
						frame.Depth = packet.GetPayload().ReadInt16();
					}
					ItemCatalog.gcy(frame);
					return;
				}
				case -41:
				{
					// The loading wait is cleared before parsing starts, so it is cleared even if
					// a later read fails.
					LoadingScreen.GetInstance().IsWaiting = false;
					ObjectList frames = new ObjectList();
					// Two count-prefixed lists of width and height pairs sit around five Int16
					// values. Both lists go into one ObjectList in wire order, so Synchronize sees
					// the first list's frames ahead of the second's.
					sbyte firstCount = packet.GetPayload().ReadSignedByte();
					for (int j = 0; j < (int)firstCount; j++)
					{
						FrameData firstFrame = new FrameData();
						firstFrame.Width = packet.GetPayload().ReadInt16();
						firstFrame.Height = packet.GetPayload().ReadInt16();
						frames.Add(firstFrame);
					}
					int value1 = (int)packet.GetPayload().ReadInt16();
					int value2 = (int)packet.GetPayload().ReadInt16();
					int value3 = (int)packet.GetPayload().ReadInt16();
					int value4 = (int)packet.GetPayload().ReadInt16();
					int value5 = (int)packet.GetPayload().ReadInt16();
					sbyte secondCount = packet.GetPayload().ReadSignedByte();
					for (int k = 0; k < (int)secondCount; k++)
					{
						FrameData secondFrame = new FrameData();
						secondFrame.Width = packet.GetPayload().ReadInt16();
						secondFrame.Height = packet.GetPayload().ReadInt16();
						frames.Add(secondFrame);
					}
					int total = (int)packet.GetPayload().ReadInt32();
					// The trailing fields are optional and read in a fixed order, each only when
					// bytes remain. A field can therefore be present only when every field before
					// it is.
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						AudioManager.CheckTotalWeight(packet.GetPayload().ReadInt16());
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						ItemCatalog.gcy(packet.GetPayload().ReadInt16());
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						short x = packet.GetPayload().ReadInt16();
						short y = packet.GetPayload().ReadInt16();
						PathWalker.SyncProgress(x, y);
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						EffectRegistry.ctx(packet.GetPayload().ReadInt16());
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						EffectRegistry.cty(packet.GetPayload().ReadInt16());
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						EffectRegistry.ctz(packet.GetPayload().ReadInt16());
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						short x2 = packet.GetPayload().ReadInt16();
						short y2 = packet.GetPayload().ReadInt16();
						ItemCatalog.gcy(x2, y2);
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						LoadingScreen.SaveProgress(packet.GetPayload().ReadInt16());
					}
					if (packet.GetPayload().RemainingBytes() > 0)
					{
						Constants.ghx(packet.GetPayload().ReadInt16());
					}
					// Synchronize runs only after all the optional fields have been applied.
					GameScreen.EffectPlayer.Synchronize(frames, value1, value2, value3, value4, value5, total);
					return;
				}
				case -11:
				{
					sbyte[] buffer3 = new sbyte[(int)packet.GetPayload().RemainingBytes()];
					packet.GetPayload().awg(ref buffer3);
					ItemCatalog.gdo(buffer3);
					return;
				}
				case -10:
				{
					sbyte[] buffer4 = new sbyte[(int)packet.GetPayload().RemainingBytes()];
					packet.GetPayload().awg(ref buffer4);
					ItemCatalog.gdm(buffer4);
					return;
				}
				case -7:
				{
					sbyte[] buffer5 = new sbyte[(int)packet.GetPayload().RemainingBytes()];
					packet.GetPayload().awg(ref buffer5);
					ItemCatalog.gde(buffer5);
					return;
				}
				default:
					return;
				}
			}
			catch (Exception)
			{
			}
		}

		public ServerPacketHandler()
		{
		}

		private static ServerPacketHandler instance = new ServerPacketHandler();
	}
}
