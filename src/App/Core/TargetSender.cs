/*
 * Sends a -90 packet with sub-command 3 and the chosen target id through a lazily created single
 * TargetSender; any failure is silently ignored.
 */
using System;
namespace App.Core
{
	using Network;
	public class TargetSender : PacketSenderBase
	{
		private static TargetSender instance;
		public static TargetSender GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new TargetSender();
		}
		public void SendSelectTarget(int targetId)
		{
			Packet packet = new Packet((sbyte)(-90));
			try
			{
				packet.GetBuffer().Write((sbyte)3);
				packet.GetBuffer().Write(targetId);
				SendPacket(packet);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
