/*
 * Builds outgoing packets under several positive and negative codes. Each method writes a fixed
 * payload and hands it to SendPacket, which routes it with the same code table as
 * ClientSender.Dispatch and flushes it without opening a wait box. Most payloads start with
 * LobbyScreen.LevelMajor and LevelMinor, read at send time, followed by single signed bytes, so
 * int arguments are cut to their low byte. Codes 31, 114 and 115 are each used by more than one
 * method, with different payload layouts. Some methods catch every Exception; those that catch
 * only IOException let other errors reach the caller.
 */
using System;
using App.Lobby;
using Game;
using UnityEngine;

namespace Network
{
	/// <summary>
	/// Singleton; the protected Instance field lets subclasses read or replace it.
	/// </summary>
	public class PacketSender2
	{
		public static PacketSender2 GetInstance()
		{
			if (PacketSender2.Instance == null)
			{
				PacketSender2.Instance = new PacketSender2();
			}
			return PacketSender2.Instance;
		}

		/// <summary>
		/// Unlike ClientSender.SendPacket, no wait box is opened after the flush.
		/// </summary>
		public void SendPacket(Packet packet)
		{
			PacketSender2.Dispatch(packet);
			packet.Flush();
		}

		/// <summary>
		/// Same routing table as ClientSender.Dispatch; e.g. code 96 from SendHeartbeat and -48
		/// from SendNegativeCommand match neither list and go to sessionGame only.
		/// </summary>
		private static void Dispatch(Packet packet)
		{
			if (packet.Code != -41 && packet.Code != -44 && packet.Code != -45 && packet.Code != -46 && packet.Code != -51 && packet.Code != -80 && packet.Code != -108 && packet.Code != -109)
			{
				if (packet.Code != -27 && packet.Code != -1 && packet.Code != -47 && packet.Code != -79 && packet.Code != -86)
				{
					Main.sessionGame.HandleMessage(packet);
					return;
				}
				Main.sessionData.HandleMessage(packet);
				Main.sessionGame.HandleMessage(packet);
				return;
			}
			else
			{
				Main.sessionData.HandleMessage(packet);
				return;
			}
		}

		/// <summary>
		/// Code 96 with an empty payload and no try, so any exception from dispatch reaches the
		/// caller.
		/// </summary>
		public void SendHeartbeat()
		{
			Packet packet = new Packet(96);
			this.SendPacket(packet);
		}

		public void SendCommand(sbyte command)
		{
			Packet packet = new Packet(97);
			try
			{
				packet.GetBuffer().WriteSByte(command);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The id is cast to sbyte, so values outside -128..127 wrap; e.g. 200 is sent as -56.
		/// </summary>
		public void SendIdRequest(int id)
		{
			Packet packet = new Packet(56);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte((sbyte)id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendTextCommand(sbyte first, sbyte second, string text)
		{
			Packet packet = new Packet(98);
			try
			{
				packet.GetBuffer().WriteSByte(first);
				packet.GetBuffer().WriteSByte(second);
				packet.GetBuffer().WriteUtf8String(text);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendStatusRequest()
		{
			Packet packet = new Packet(18);
			this.SendPacket(packet);
		}

		/// <summary>
		/// Codes 20 here and 21 in SendIntRequest each carry one value written through axb.
		/// </summary>
		public void SendIntValue(int value)
		{
			Packet packet = new Packet(20);
			try
			{
				packet.GetBuffer().axb(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendNegativeCommand()
		{
			Packet packet = new Packet(-48);
			this.SendPacket(packet);
		}

		public void SendIntRequest(int value)
		{
			Packet packet = new Packet(21);
			try
			{
				packet.GetBuffer().axb(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The length prefix is one signed byte, so arrays longer than 127 wrap the count while
		/// every element is still written. A null array throws, and the catch drops the packet.
		/// </summary>
		public void SendByteArrayCommand(sbyte first, sbyte second, sbyte[] values)
		{
			Packet packet = new Packet(31);
			try
			{
				packet.GetBuffer().WriteSByte(first);
				packet.GetBuffer().WriteSByte(second);
				packet.GetBuffer().WriteSByte((sbyte)values.Length);
				for (int i = 0; i < values.Length; i++)
				{
					packet.GetBuffer().WriteSByte(values[i]);
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same code 31 and count-prefixed layout as SendByteArrayCommand, but the two leading
		/// bytes come from LobbyScreen.
		/// </summary>
		public void SendIdsArray(sbyte[] ids)
		{
			Packet packet = new Packet(31);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte((sbyte)ids.Length);
				for (int i = 0; i < ids.Length; i++)
				{
					packet.GetBuffer().WriteSByte(ids[i]);
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Codes 49, 53, 113, 15, 30 and 34 carry only the two level bytes.
		/// </summary>
		public void SendIdentityQuery()
		{
			Packet packet = new Packet(49);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIdentityRefresh()
		{
			Packet packet = new Packet(53);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendByteCommand(sbyte first, sbyte second)
		{
			Packet packet = new Packet(31);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte(first);
				packet.GetBuffer().WriteSByte(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Bytes go out after the level bytes in the order fifth, sixth, then first to fourth, each
		/// cut to its low byte.
		/// </summary>
		public void SendSixValueCommand(int first, int second, int third, int fourth, int fifth, int sixth)
		{
			Packet packet = new Packet(32);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte((sbyte)fifth);
				packet.GetBuffer().WriteSByte((sbyte)sixth);
				packet.GetBuffer().WriteSByte((sbyte)first);
				packet.GetBuffer().WriteSByte((sbyte)second);
				packet.GetBuffer().WriteSByte((sbyte)third);
				packet.GetBuffer().WriteSByte((sbyte)fourth);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendSingleByteCommand(sbyte value)
		{
			Packet packet = new Packet(31);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIdentityPing()
		{
			Packet packet = new Packet(113);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// No count is written: the values follow the level bytes directly and last closes the
		/// list, so the payload is values.Length + 3 bytes.
		/// </summary>
		public void SendIntListCommand(int[] values, sbyte last)
		{
			Packet packet = new Packet(114);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				for (int i = 0; i < values.Length; i++)
				{
					packet.GetBuffer().WriteSByte((sbyte)values[i]);
				}
				packet.GetBuffer().WriteSByte(last);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Walks the first ten tiles and writes gfd for each tile with a non-zero kind. A -1
		/// separator goes through axb whenever a run ends at a tile of another non-zero kind or at
		/// a kind-0 tile. Kinds 2,2,0,3,5 followed by zeros give gfd0, gfd1, -1, gfd3, -1, gfd4,
		/// -1. A run that reaches the tenth tile gets no closing separator. Fewer than ten tiles
		/// throws, and the packet is dropped.
		/// </summary>
		public void SendSlotList(Tile[] tiles)
		{
			Packet packet = new Packet(115);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				int lastKind = -1;
				for (int i = 0; i < 10; i++)
				{
					if (tiles[i].kind != 0)
					{
						if (tiles[i].kind != lastKind && lastKind != -1)
						{
							packet.GetBuffer().axb(-1);
						}
						lastKind = tiles[i].kind;
						packet.GetBuffer().WriteSByte(tiles[i].gfd);
					}
					else if (lastKind != -1)
					{
						packet.GetBuffer().axb(-1);
						lastKind = -1;
					}
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Entries equal to -1 are skipped and no count is written, so [3, -1, 8] sends the bytes 3
		/// and 8.
		/// </summary>
		public void SendIdList(int[] ids)
		{
			Packet packet = new Packet(116);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				for (int i = 0; i < ids.Length; i++)
				{
					if (ids[i] != -1)
					{
						packet.GetBuffer().WriteSByte((sbyte)ids[i]);
					}
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// count is written as given, then at most five ids up to the first -1; e.g. [4, 7, -1, 9,
		/// 2] sends 4 and 7. An array shorter than five with no -1 throws, and the packet is
		/// dropped.
		/// </summary>
		public void SendListWithCount(int[] ids, int count)
		{
			Packet packet = new Packet(118);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte((sbyte)count);
				for (int i = 0; i < 5; i++)
				{
					if (ids[i] == -1)
					{
						break;
					}
					packet.GetBuffer().WriteSByte((sbyte)ids[i]);
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Catches only IOException, so any other exception from a write or dispatch reaches the
		/// caller; the same holds for every later method here that uses this catch.
		/// </summary>
		public void SendTextRequest(string text)
		{
			Packet packet = new Packet(99);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteUtf8String(text);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendIdentityOnly(sbyte first, sbyte second)
		{
			Packet packet = new Packet(15);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendBoolCommand(sbyte first, sbyte second, bool value)
		{
			Packet packet = new Packet(16);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteBool(value);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendIntCommand(sbyte first, sbyte second, int value)
		{
			Packet packet = new Packet(29);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteInt32(value);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendNamedText(sbyte first, sbyte second, string text)
		{
			Packet packet = new Packet(28);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteUtf8String(text);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendNamedInt(sbyte first, sbyte second, int value)
		{
			Packet packet = new Packet(11);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteInt32(value);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendIdentityNotice(sbyte first, sbyte second)
		{
			Packet packet = new Packet(30);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// Scans an 8 by 8 grid row by row. For each paused cell it clears the flag and writes the
		/// index row * 8 + column, e.g. row 2, column 5 gives 21. Flags are cleared while the
		/// payload is built, so they stay cleared even if the send then throws. Shares code 114
		/// with SendIntListCommand.
		/// </summary>
		public void SendCellFlags(MoveAgent[][] cells)
		{
			Packet packet = new Packet(114);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				for (int row = 0; row < 8; row++)
				{
					for (int column = 0; column < 8; column++)
					{
						if (cells[row][column].IsPaused)
						{
							cells[row][column].IsPaused = false;
							packet.GetBuffer().WriteSByte((sbyte)(row * 8 + column));
						}
					}
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Both ints are cut to one byte each; e.g. 300 is sent as 44.
		/// </summary>
		public void SendIntPair(int first, int second)
		{
			Packet packet = new Packet(31);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte((sbyte)first);
				packet.GetBuffer().WriteSByte((sbyte)second);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		public void SendIdentityPoll()
		{
			Packet packet = new Packet(34);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// Writes each slot's Count as one byte and zeroes it in the same pass. An element that is
		/// not a Slot throws InvalidCastException, which escapes the IOException catch and leaves
		/// earlier slots already zeroed.
		/// </summary>
		public void SendObjectList(Core.ObjectList slots, sbyte first, sbyte second)
		{
			Packet packet = new Packet(31);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				if (slots.GetCount() > 0)
				{
					for (int i = 0; i < slots.GetCount(); i++)
					{
						Slot slot = (Slot)slots.GetAt(i);
						packet.GetBuffer().WriteSByte((sbyte)slot.Count);
						slot.Count = 0;
					}
				}
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// The payload is the two level bytes, then third and fourth; shares code 115 with
		/// SendSlotList.
		/// </summary>
		public void SendFourBytes(sbyte first, sbyte second, sbyte third, sbyte fourth)
		{
			Packet packet = new Packet(115);
			try
			{
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMajor);
				packet.GetBuffer().WriteSByte(LobbyScreen.LevelMinor);
				packet.GetBuffer().WriteSByte(third);
				packet.GetBuffer().WriteSByte(fourth);
				this.SendPacket(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// Set on the first GetInstance call; being protected, it can be changed only by this class
		/// and its subclasses.
		/// </summary>
		protected static PacketSender2 Instance;
	}
}
