using System;
using Core;

namespace Network
{
	public class PacketSender3
	{
		public static PacketSender3 GetInstance()
		{
			if (PacketSender3.Instance == null)
			{
				PacketSender3.Instance = new PacketSender3();
			}
			return PacketSender3.Instance;
		}

		public void SendPacket(Packet packet)
		{
			PacketSender3.Dispatch(packet);
			packet.Flush();
		}

		private static void Dispatch(Packet packet)
		{
			if (packet.Code != -41 && packet.Code != -44 && packet.Code != -45 && packet.Code != -46 && packet.Code != -51 && packet.Code != -80 && packet.Code != -108 && packet.Code != -109)
			{
				if (packet.Code != -27 && packet.Code != -1 && packet.Code != -47 && packet.Code != -79 && packet.Code != -86)
				{
					Main.sessionGame.Send(packet);
					return;
				}
				Main.sessionData.Send(packet);
				Main.sessionGame.Send(packet);
				return;
			}
			else
			{
				Main.sessionData.Send(packet);
				return;
			}
		}

		public void SendIntPairCode52(int first, int second)
		{
			this.SendInts(52, first, second);
		}

		public void SendIntSByteCode53(int first, sbyte second)
		{
			Packet packet = new Packet(53);
			try
			{
				packet.GetBuffer().WriteInt32(first);
				packet.GetBuffer().WriteSByte(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIntPairCode54(int first, int second)
		{
			this.SendInts(54, first, second);
		}

		public void SendSwappedIntPairCode55(int first, int second)
		{
			this.SendInts(55, second, first);
		}

		public void SendIntPairCode60(int first, int second)
		{
			this.SendInts(60, first, second);
		}

		public void SendIntCode61(int value)
		{
			this.SendInts(61, value);
		}

		public void SendIntPairCode64(int first, int second)
		{
			this.SendInts(64, first, second);
		}

		public void SendIntTripleCode65(int first, int second, int third)
		{
			this.SendInts(65, first, second, third);
		}

		public void SendIntTripleCode66(int first, int second, int third)
		{
			this.SendInts(66, first, second, third);
		}

		public void SendShortIntCode67(short first, int second)
		{
			Packet packet = new Packet(67);
			try
			{
				packet.GetBuffer().WriteInt16(first);
				packet.GetBuffer().WriteInt32(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendCode68(short itemId, sbyte quantity, int currency, int price)
		{
			Packet packet = new Packet(68);
			try
			{
				packet.GetBuffer().WriteInt16(itemId);
				packet.GetBuffer().WriteSByte(quantity);
				packet.GetBuffer().WriteSByte((sbyte)currency);
				packet.GetBuffer().WriteInt32(price);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendIntCode69(int value)
		{
			this.SendInts(69, value);
		}

		public void SendCode70()
		{
			this.SendPacket(new Packet(70));
		}

		public void SendOptionalPairCode81(int first, int second)
		{
			this.SendOptional(81, first, second, -1);
		}

		public void SendOptionalPairCode90(int first, int second)
		{
			this.SendOptional(90, first, second, -1);
		}

		public void SendZeroCode91()
		{
			this.SendBytes(91, 0);
		}

		public void SendByteStatusCode91(byte status, byte slot)
		{
			this.SendBytes(91, status, slot);
		}

		public void SendByteShortStatusCode91(byte slot, short recipe)
		{
			Packet packet = new Packet(91);
			try
			{
				packet.GetBuffer().WriteSByte(2);
				packet.GetBuffer().WriteSByte((sbyte)slot);
				packet.GetBuffer().WriteInt16(recipe);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendStatusThreeCode91()
		{
			this.SendBytes(91, 3);
		}

		public void SendSByteStatusCode91(sbyte slot)
		{
			this.SendBytes(91, 4, slot);
		}

		public void SendStatusFiveCode91()
		{
			this.SendBytes(91, 5);
		}

		public void SendIntCode93(int value)
		{
			this.SendInts(93, value);
		}

		public void SendOptionalPairCode94(int first, int second)
		{
			this.SendOptional(94, first, second, -1);
		}

		public void SendCode95()
		{
			this.SendPacket(new Packet(95));
		}

		public void SendIntCode96(int value)
		{
			this.SendInts(96, value);
		}

		public void SendCode98()
		{
			this.SendPacket(new Packet(98));
		}

		public void SendOptionalPairCode102(int first, int second)
		{
			this.SendOptional(102, first, second, -1);
		}

		// the stall's extra slot (ItemBoxWindow.ModeAction): 0 asks its price, 1 buys it; its answer is 103 [2 mode ...], and
		// the stall's open (0), market (1), refresh (7) and price table (8) start with their answers' kinds too
		public void SendSByteCode103(sbyte mode)
		{
			this.SendBytes(103, 2, mode);
		}

		public void SendCode103Seven()
		{
			this.SendBytes(103, 7);
		}

		public void SendCode103Eight()
		{
			this.SendBytes(103, 8);
		}

		public void SendIntCode103(int value)
		{
			this.SendInts(103, value);
		}

		public void SendIntShortCode103(int first, short second)
		{
			Packet packet = new Packet(103);
			try
			{
				packet.GetBuffer().WriteInt32(first);
				packet.GetBuffer().WriteInt16(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendOptionalCode103(int first, int second, int third)
		{
			this.SendOptional(103, first, second, third);
		}

		public void SendQuadCode103(sbyte slot, short itemId, int first, int second)
		{
			Packet packet = new Packet(103);
			try
			{
				packet.GetBuffer().WriteSByte(slot);
				packet.GetBuffer().WriteInt16(itemId);
				packet.GetBuffer().WriteInt32(first);
				packet.GetBuffer().WriteInt32(second);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendShortPairCodeMinus87(short first, short second, sbyte third)
		{
			Packet packet = new Packet(-87);
			try
			{
				packet.GetBuffer().WriteInt16(first);
				packet.GetBuffer().WriteInt16(second);
				packet.GetBuffer().WriteSByte(third);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void SendTimedRequest(UnitTypeData unitType, int currency)
		{
			Packet packet = new Packet(51);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)currency);
				packet.GetBuffer().WriteInt32(unitType.Cost);
				packet.GetBuffer().WriteInt32(unitType.LifetimeMinutes);
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		public void NoOpMarkerR(int value)
		{
		}

		public void NoOpMarkerS(int value)
		{
		}

		public void NoOpMarkerV()
		{
		}

		public void NoOpMarkerW()
		{
		}

		private void SendInts(int code, params int[] values)
		{
			Packet packet = new Packet(code);
			try
			{
				for (int i = 0; i < values.Length; i++)
				{
					packet.GetBuffer().WriteInt32(values[i]);
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		private void SendBytes(int code, params int[] values)
		{
			Packet packet = new Packet(code);
			try
			{
				for (int i = 0; i < values.Length; i++)
				{
					packet.GetBuffer().WriteSByte((sbyte)values[i]);
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		private void SendOptional(int code, int first, int second, int third)
		{
			Packet packet = new Packet(code);
			try
			{
				packet.GetBuffer().WriteSByte((sbyte)first);
				if (second != -1)
				{
					packet.GetBuffer().WriteSByte((sbyte)second);
				}
				if (third != -1)
				{
					packet.GetBuffer().WriteInt16((short)third);
				}
				this.SendPacket(packet);
			}
			catch (Exception)
			{
			}
		}

		private static PacketSender3 Instance;
	}
}
