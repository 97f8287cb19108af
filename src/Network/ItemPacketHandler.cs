/*
 * Handles the item sub-messages that GameMessageRouter forwards under kind 2. A further sub-kind
 * byte selects adding, removing, setting or closing, and each case reads its fields and calls the
 * TrainingScreen instance. Every case catches and logs its own failures, and the outer catch
 * covers only reading the sub-kind.
 */
using System;
namespace Network
{
	public class ItemPacketHandler
	{
		/// <summary>
		/// These constants match the case values in Handle, which uses literals, so a change to one
		/// must be made to both.
		/// </summary>
		public const sbyte AddItems = 0;
		public const sbyte RemoveItem = 1;
		public const sbyte SetItem = 2;
		public const sbyte CloseStorage = 3;
		public static ItemPacketHandler instance;
		public static ItemPacketHandler GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new ItemPacketHandler();
		}
		public void Handle(Packet packet)
		{
			try
			{
				switch (packet.GetPayload().ReadSByte())
				{
				case 0:
					HandleAddItems(packet);
					break;
				case 1:
					HandleRemoveItem(packet);
					break;
				case 2:
					HandleSetItem(packet);
					break;
				case 3:
					HandleCloseStorage(packet);
					break;
				}
			}
			catch (System.Exception)
			{
			}
		}
		public static void HandleAddItems(Packet packet)
		{
			try
			{
				// The list passed to Start is always new and empty; only the slot comes from the
				// packet.
				Core.ObjectList items = new Core.ObjectList();
				sbyte slot = packet.GetPayload().ReadSByte();
				Game.Screens.TrainingScreen.Instance().Start(items, (int)slot);
			}
			catch (System.Exception ex)
			{
				Core.Logger.Log(App.Localization.StringResources.AddItemsError() + ex);
			}
		}
		public static void HandleSetItem(Packet packet)
		{
			try
			{
				int targetId = packet.GetPayload().ReadInt();
				sbyte slot = packet.GetPayload().ReadSByte();
				sbyte flag = packet.GetPayload().ReadSByte();
				// Any nonzero flag byte counts as true.
				Game.Screens.TrainingScreen.Instance().AssignSlot(targetId, (int)slot, 0 != flag);
			}
			catch (System.Exception ex)
			{
				Core.Logger.Log(App.Localization.StringResources.SetItemError() + ex);
			}
		}
		public static void HandleRemoveItem(Packet packet)
		{
			try
			{
				int targetId = packet.GetPayload().ReadInt();
				sbyte slot = packet.GetPayload().ReadSByte();
				Game.Screens.TrainingScreen.Instance().AssignTarget(targetId, (int)slot);
			}
			catch (System.Exception ex)
			{
				Core.Logger.Log(App.Localization.StringResources.RemoveItemError() + ex);
			}
		}
		public static void HandleCloseStorage(Packet packet)
		{
			try
			{
				int targetId = packet.GetPayload().ReadInt();
				Game.Screens.TrainingScreen.Instance().ResetTarget(targetId);
			}
			catch (System.Exception ex)
			{
				Core.Logger.Log(App.Localization.StringResources.CloseStorageError() + ex);
			}
		}
	}
}
