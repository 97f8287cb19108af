/*
 * Builds outgoing packets under code -112. Each Send method writes a sub-command byte and its
 * arguments; SendPacket then routes the packet through Dispatch to one or both sessions, flushes
 * it and opens a wait box. ServerPacketHandler2 closes that box whenever any -112 packet arrives.
 * Every sender catches and discards exceptions, so a failed write or dispatch returns with no
 * signal to the caller. ServerPacketHandler2 itself sends sub-commands 1, 25, 21, 19 and 13
 * through these methods.
 */
using System;
using Network;

namespace Network
{
	/// <summary>
	/// Single shared sender, reached through GetInstance or the public Instance field.
	/// </summary>
	public class ClientSender
	{
		public static ClientSender GetInstance()
		{
			if (ClientSender.Instance != null)
			{
				return ClientSender.Instance;
			}
			return ClientSender.Instance = new ClientSender();
		}

		/// <summary>
		/// Dispatch runs before Flush and the wait box opens last, so an exception in either
		/// earlier step opens no wait box.
		/// </summary>
		public void SendPacket(Packet packet)
		{
			ClientSender.Dispatch(packet);
			packet.Flush();
			Core.GameScreen.OpenWaitBox();
		}

		/// <summary>
		/// Codes -41, -44, -45, -46, -51, -80, -108 and -109 go only to sessionData. Codes -27, -1,
		/// -47, -79 and -86 go to sessionData and then sessionGame. Every other code, including the
		/// -112 used by every sender here, goes to sessionGame alone.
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
		/// Sub-command 0: a short id followed by two strings, in that order.
		/// </summary>
		public void SendSessionInfo(short id, string first, string second)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)0);
				packet.GetBuffer().WriteInt16(id);
				packet.GetBuffer().WriteUtf8String(first);
				packet.GetBuffer().WriteUtf8String(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendText(string text)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)14);
				packet.GetBuffer().WriteUtf8String(text);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 1 with an int; ServerPacketHandler2 calls it from cases 12 and 16 to 18.
		/// SendIdValueOne writes the same bytes.
		/// </summary>
		public void SendIdOne(int id)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)1);
				packet.GetBuffer().WriteInt32(id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 25 with an int; case 12 sends goh[0] through it when the id flag is clear.
		/// </summary>
		public void SendModeId(int id)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)25);
				packet.GetBuffer().WriteInt32(id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendFlagRequest()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)12);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendPing()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)7);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIdOption(int id)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)8);
				packet.GetBuffer().WriteInt32(id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// CloseOverlays sits inside the try, so it runs only when SendPacket returns without
		/// throwing.
		/// </summary>
		public void SendNamedRequest(string name)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)9);
				packet.GetBuffer().WriteUtf8String(name);
				this.SendPacket(packet);
				Core.GameScreen.CloseOverlays();
			}
			catch (Exception)
			{
			}
		}

		public void SendValueTen(int value)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)10);
				packet.GetBuffer().WriteInt32(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendPrompt()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)15);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendConfirm()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)16);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIdPair(int first, int second)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)11);
				packet.GetBuffer().WriteInt32(first);
				packet.GetBuffer().WriteInt32(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 127 heads four senders that differ only in what follows it: nothing here,
		/// one byte in SendByteFlag and SendByteFlagAlt, and an int in SendIdValueAlt.
		/// </summary>
		public void SendEndFlag()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)127);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendByteFlag(sbyte flag)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)127);
				packet.GetBuffer().WriteSByte(flag);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendByteFlagAlt(sbyte flag)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)127);
				packet.GetBuffer().WriteSByte(flag);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIntValueFive(int value)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)5);
				packet.GetBuffer().WriteInt32(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIntValueSix(int value)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)6);
				packet.GetBuffer().WriteInt32(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// No sub-command byte is written; flag goes through axb in the slot the other senders use
		/// for it, followed by the int.
		/// </summary>
		public void SendIntAndByte(int value, byte flag)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().axb((int)flag);
				packet.GetBuffer().WriteInt32(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unlike SendNamedRequest and SendEndTurn, CloseOverlays runs after the try block here, so
		/// it runs even when the send throws.
		/// </summary>
		public void SendShortValue(short value)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)23);
				packet.GetBuffer().WriteInt16(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
			Core.GameScreen.CloseOverlays();
		}

		/// <summary>
		/// Sub-command 22: a short, then the int written through axb.
		/// </summary>
		public void SendShortPair(short first, int second)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)22);
				packet.GetBuffer().WriteInt16(first);
				packet.GetBuffer().axb(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 21 with a short; handler cases 22 and 23 echo the received id through it.
		/// </summary>
		public void SendShortValueAlt(short value)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)21);
				packet.GetBuffer().WriteInt16(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 19 with no payload; handler case 24 sends it before passing its id to grr.
		/// </summary>
		public void SendRefresh()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)19);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendShortValueB(short value)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)24);
				packet.GetBuffer().WriteInt16(value);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIdValueThree(int id)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)3);
				packet.GetBuffer().WriteInt32(id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 4 with no payload; overlays close only after a successful send.
		/// </summary>
		public void SendEndTurn()
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)4);
				this.SendPacket(packet);
				Core.GameScreen.CloseOverlays();
			}
			catch (Exception)
			{
			}
		}

		public void SendIdValueAlt(int id)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)127);
				packet.GetBuffer().WriteInt32(id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIdValueOne(int id)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)1);
				packet.GetBuffer().WriteInt32(id);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sub-command 13 with the level written through axb; ResetHandler calls it with 1.
		/// </summary>
		public void SendLevel(int level)
		{
			Packet packet = new Packet(-112);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)13);
				packet.GetBuffer().axb(level);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Public and writable, so any code can replace the instance that GetInstance returns.
		/// </summary>
		public static ClientSender Instance;
	}
}
