/*
 * Sends a status byte in a code-2 packet through a lazily created single StatusSender. Failures
 * are logged rather than thrown.
 */
using System;
using Core;
namespace App.Core
{
	using Network;
	public class StatusSender : PacketSenderBase
	{
		private static StatusSender instance;
		public static StatusSender GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new StatusSender();
		}
		public void SendStatus(sbyte status)
		{
			// The wait box opens before the packet is built, so it shows even when sending fails.
			GameScreen.OpenWaitBox();
			Packet packet = new Packet(2);
			try
			{
				packet.GetBuffer().Write((sbyte)1);
				packet.GetBuffer().Write(status);
				SendPacket(packet);
			}
			catch (System.Exception ex)
			{
				Logger.Log(App.Localization.StringResources.SendStatusError() + ex);
			}
		}
	}
}
