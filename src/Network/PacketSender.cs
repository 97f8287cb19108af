/*
 * Builds outgoing packets through one lazily created shared instance. Each method writes its
 * fields into the packet buffer in order and calls Send, which routes by code to the data session,
 * the game session or both, then flushes. Most writes sit in try blocks that swallow failures, so
 * a failed packet simply goes unsent. Several methods still update the UI or clear
 * MessageWindow.IsLayoutPending afterwards.
 */
using System;
using System.IO;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Gameplay;
using UnityEngine;
using MessageWindow = App.Dialogs.MessageWindow;

namespace Network
{
	public class PacketSender
	{
		/// <summary>
		/// Codes -41, -44, -45, -46, -51, -80, -108 and -109 go only to Main.sessionData, and -27,
		/// -1, -47, -79 and -86 go to both sessions. Every other code goes only to
		/// Main.sessionGame. The first four are the same codes ServerPacketHandler decodes.
		/// </summary>
		private static void Route(Packet packet)
		{
			if (packet.Code == -41 || packet.Code == -44 || packet.Code == -45 || packet.Code == -46 || packet.Code == -51 || packet.Code == -80 || packet.Code == -108 || packet.Code == -109)
			{
				Main.sessionData.Send(packet);
			}
			else if (packet.Code == -27 || packet.Code == -1 || packet.Code == -47 || packet.Code == -79 || packet.Code == -86)
			{
				Main.sessionData.Send(packet);
				Main.sessionGame.Send(packet);
			}
			else
			{
				Main.sessionGame.Send(packet);
			}
		}

		public static PacketSender GetInstance()
		{
			if (PacketSender.sharedInstance == null)
			{
				PacketSender.sharedInstance = new PacketSender();
			}
			return PacketSender.sharedInstance;
		}

		public void Send(Packet packet)
		{
			PacketSender.Route(packet);
			// Flush runs only after every session chosen by the route has been handed the packet.
			packet.Flush();
		}

		public void RequestSync()
		{
			Packet packet = new Packet(-41);
			this.Send(packet);
		}

		public void SendSelection(short selection)
		{
			Packet packet = new Packet(-44);
			try
			{
				packet.GetBuffer().WriteInt16(selection);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
			// The wait message opens even when writing or sending threw, because it sits outside
			// the try.
			GameScreen.OpenWaitMessage(StringTable.Text109);
			MessageWindow.IsLayoutPending = false;
		}

		public void SendConfirm()
		{
			Packet packet = new Packet(-45);
			this.Send(packet);
			MessageWindow.IsLayoutPending = false;
		}

		public void SendEndTurn()
		{
			Packet packet = new Packet(-46);
			this.Send(packet);
			MessageWindow.IsLayoutPending = false;
		}

		public void SendReady()
		{
			Packet packet = new Packet(-7);
			this.Send(packet);
			MessageWindow.IsLayoutPending = false;
		}

		public void SendAction()
		{
			Packet packet = new Packet(-51);
			packet.GetBuffer().axb(27);
			packet.GetBuffer().axb(3);
			this.Send(packet);
			MessageWindow.IsLayoutPending = false;
		}

		public void SendSkip()
		{
			Packet packet = new Packet(-10);
			this.Send(packet);
		}

		public void SendDismiss()
		{
			Packet packet = new Packet(-11);
			this.Send(packet);
		}

		public void SendMapCommand(int command)
		{
			// A packet goes out only when MaxConcurrentRequests is 9 or 11; otherwise the method
			// returns without sending. The command is written twice, first through axb and then as
			// an Int32.
			if (GameBootstrap.MaxConcurrentRequests != 9 && GameBootstrap.MaxConcurrentRequests != 11)
			{
				return;
			}
			Packet packet = new Packet(87);
			try
			{
				packet.GetBuffer().axb(command);
				packet.GetBuffer().WriteInt32(command);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendTileSelect(int tile, int option)
		{
			Packet packet = new Packet(-92);
			try
			{
				packet.GetBuffer().WriteInt16((short)tile);
				packet.GetBuffer().WriteSByte((sbyte)option);
				packet.GetBuffer().WriteSByte((sbyte)Gameplay.Hud.dnv().dng);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
			// This runs whether or not the tile packet was sent.
			PacketSender4.GetInstance().SendZeroFlagV();
		}

		public void SendSpecialCommand(short command, int value, byte flag)
		{
			// The three arguments are logged between stock strings before the packet is built.
			Logger.Log(string.Concat(new object[]
			{
				StringResources.otb(),
				command,
				StringResources.otc(),
				value,
				StringResources.otd(),
				flag
			}));
			Packet packet = new Packet(-43);
			try
			{
				packet.GetBuffer().WriteInt16(command);
				packet.GetBuffer().WriteInt32(value);
				packet.GetBuffer().axb((int)flag);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendRefresh()
		{
			Packet packet = new Packet(-13);
			this.Send(packet);
		}

		public void SendFormation(short[] formation, int formationId)
		{
			Packet packet = new Packet(-16);
			try
			{
				// Wire layout: id as Int16, count as Int16, one signed byte per entry, then an
				// Int32 zero. Entries are cast to sbyte, so only values from -128 to 127 arrive
				// unchanged.
				packet.GetBuffer().WriteInt16((short)formationId);
				packet.GetBuffer().WriteInt16((short)formation.Length);
				for (int i = 0; i < formation.Length; i++)
				{
					packet.GetBuffer().WriteSByte((sbyte)formation[i]);
				}
				packet.GetBuffer().WriteInt32(0);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendUnitPlacement(Gameplay.MapObject unit)
		{
			Packet packet = new Packet(-74);
			// Only IOException is caught here, so any other exception from these writes or the
			// send reaches the caller. Coordinates are divided by 24 with integer division, so X
			// 50 goes out as 2.
			try
			{
				packet.GetBuffer().WriteInt16(unit.TypeId);
				packet.GetBuffer().WriteSByte((sbyte)(unit.X / 24));
				packet.GetBuffer().WriteSByte((sbyte)(unit.Y / 24));
				packet.GetBuffer().WriteSByte((sbyte)unit.drg);
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public void SendEquip(int itemId)
		{
			// The wait box opens before the packet is built, so it shows even if the send fails.
			GameScreen.OpenWaitBox();
			Packet packet = new Packet(-55);
			try
			{
				packet.GetBuffer().WriteInt32(itemId);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendMoveTile(Gameplay.MapObject unit)
		{
			Packet packet = new Packet(-54);
			try
			{
				packet.GetBuffer().WriteInt16(unit.TypeId);
				packet.GetBuffer().WriteSByte((sbyte)(unit.X / 24));
				packet.GetBuffer().WriteSByte((sbyte)(unit.Y / 24));
				packet.GetBuffer().WriteSByte(unit.Tint);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendSkillUse(int skillId)
		{
			Packet packet = new Packet(-53);
			try
			{
				packet.GetBuffer().axb(skillId);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendCommand(int command)
		{
			Packet packet = new Packet(-51);
			try
			{
				packet.GetBuffer().WriteInt32(command);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendTargetChoice(int target)
		{
			Packet packet = new Packet(-60);
			try
			{
				packet.GetBuffer().WriteInt32(target);
				this.Send(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendPartyOrder(int partyId, int first, int second, int third, int fourth, int fifth)
		{
			Packet packet = new Packet(-71);
			try
			{
				packet.GetBuffer().WriteInt16((short)partyId);
				packet.GetBuffer().WriteSByte((sbyte)first);
				packet.GetBuffer().WriteSByte((sbyte)second);
				packet.GetBuffer().WriteSByte((sbyte)third);
				packet.GetBuffer().WriteSByte((sbyte)fourth);
				packet.GetBuffer().WriteSByte((sbyte)fifth);
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public void SendClose()
		{
			Packet packet = new Packet(-73);
			this.Send(packet);
		}

		public void SendTextCommand(string text, int value, int mode)
		{
			Packet packet = new Packet(-75);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)mode);
				packet.GetBuffer().WriteUtf8String(text);
				// The Int32 value is written only in mode 1. Other modes send just the mode byte
				// and the text.
				if (mode == 1)
				{
					packet.GetBuffer().WriteInt32(value);
				}
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public void SendText(string text)
		{
			Packet packet = new Packet(-76);
			try
			{
				packet.GetBuffer().WriteUtf8String(text);
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public void SendQueuedShort(short value)
		{
			Packet packet = new Packet(-80);
			try
			{
				// The value is added to ItemCatalog.gco before it is written, so it stays there
				// even if the send throws.
				ItemCatalog.gco.Add(value);
				packet.GetBuffer().WriteInt16(value);
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public void SendErrorReport(short errorCode)
		{
			Packet packet = new Packet(-84);
			try
			{
				// An error log entry is written first, then the code is written through axb and
				// sent.
				Debug.LogError(StringResources.ote());
				packet.GetBuffer().axb((int)errorCode);
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public void SendPing(int value)
		{
			Packet packet = new Packet(-104);
			try
			{
				packet.GetBuffer().WriteInt32(value);
				this.Send(packet);
			}
			catch (IOException)
			{
			}
		}

		public PacketSender()
		{
		}

		/// <summary>
		/// GetInstance sets this on first use. It is protected, so subclasses can reach it.
		/// </summary>
		protected static PacketSender sharedInstance;
	}
}
