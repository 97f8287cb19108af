/*
 * Builds the -90 account packets that a lazily created single CharacterSender sends: a ping
 * through the base SendCommand, a login that carries the character id, and a reconnect. Each
 * packet goes out through SendPacket, which routes it and opens the wait box.
 */
using System;
using Core;
namespace App.Core
{
	using Network;
	public class CharacterSender : PacketSenderBase
	{
		private static CharacterSender instance;
		public static CharacterSender GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new CharacterSender();
		}
		public void SendPing()
		{
			SendCommand(1);
		}
		public void SendLogin(int characterId)
		{
			Packet packet = new Packet((sbyte)(-90));
			try
			{
				packet.GetBuffer().Write((sbyte)1);
				packet.GetBuffer().Write((sbyte)2);
				packet.GetBuffer().WriteValue(characterId);
				SendPacket(packet);
			}
			catch (System.Exception)
			{
			}
			// This runs after the try block, so overlays close even when writing or sending the
			// login packet failed.
			GameScreen.CloseOverlays();
		}
		public void SendReconnect()
		{
			Packet packet = new Packet((sbyte)(-90));
			try
			{
				packet.GetBuffer().Write((sbyte)1);
				packet.GetBuffer().Write((sbyte)5);
				SendPacket(packet);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
