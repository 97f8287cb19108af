/*
 * Base class for the small senders: SendPacket routes a packet by code to the data or game session
 * and then opens the wait box, and SendCommand wraps a command byte in a -90 packet. Unlike
 * NetworkSender.Transmit, SendPacket does not flush the packet.
 */
using System;
namespace Network
{
	using App.Core;
	public class PacketSenderBase
	{
		public void SendPacket(Packet packet)
		{
			Dispatch(packet);
			Core.GameScreen.OpenWaitBox();
		}
		private static void Dispatch(Packet packet)
		{
			// Codes in this list go only to the data session, the next list goes to both, and all
			// others go to the game session; keep this table in step with its two copies.
			if (packet.Code == -41 || packet.Code == -44 || packet.Code == -45 || packet.Code == -46 || packet.Code == -51 || packet.Code == -80 || packet.Code == -108 || packet.Code == -109)
			{
				Main.sessionData.HandleMessage(packet);
				return;
			}
			if (packet.Code == -27 || packet.Code == -1 || packet.Code == -47 || packet.Code == -79 || packet.Code == -86)
			{
				Main.sessionData.HandleMessage(packet);
				Main.sessionGame.HandleMessage(packet);
				return;
			}
			Main.sessionGame.HandleMessage(packet);
		}
		public void SendCommand(sbyte command)
		{
			Packet packet = new Packet((sbyte)(-90));
			try
			{
				packet.GetBuffer().Write(command);
				// A zero value always follows the command byte.
				packet.GetBuffer().WriteValue(0);
				SendPacket(packet);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
