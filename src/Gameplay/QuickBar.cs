/*
 * Shows a modal two-row grid of quick-bar slots over a backdrop, draws an item or effect icon in
 * each filled slot, lets a touch pick a slot, and sends the pick to the server from button
 * actions. SetSlotData stores the data, and OnShow copies its id and kind lists into slotItems and
 * slotKinds before Layout sizes the grid. Tick turns touches into selectedIndex, which Draw and
 * the nested actions then read. The actions reach this state through GetInstance, so they only see
 * the panel that the singleton holds.
 */
using System;
using App.Core;
using Core;
using Game;
using Network;

namespace Gameplay
{
	public partial class QuickBar : PanelBase
	{
		/// <summary>
		/// Lazily creates the single shared panel that every nested action looks up.
		/// </summary>
		public static QuickBar GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new QuickBar();
		}

		/// <summary>
		/// Replaces any earlier entries with this one entry, and the lists only reach the grid at
		/// the next OnShow.
		/// </summary>
		public void SetSlotData(Item item, ObjectList itemIds, ObjectList itemKinds, bool assignMode)
		{
			entries = new ObjectList();
			entries.Add(new SlotEntry(item, itemIds, itemKinds));
			isAssignMode = assignMode;
		}

		private void Layout()
		{
			centerX = GameScreen.ScreenWidth / 2;
			centerY = GameScreen.ViewHeight / 2;
			panelWidth = GameScreen.ScreenWidth * 2 / 5;
			panelHeight = GameScreen.ViewHeight * 3 / 5;
			// Uses half the item count plus one, with a floor of 4, so 9 items give 5 columns (10
			// slots) and 3 items give 4; slotItems must already be set.
			columns = slotItems.GetCount() / 2 + 1;
			if (columns < 4)
			{
				columns = 4;
			}
			rows = 2;
			// Each layout clears the selection.
			selectedIndex = -1;
			// In assign mode the soft keys become the confirm button left of centre and a Close
			// command right of centre; the side and down slots are cleared.
			if (isAssignMode)
			{
				ItemRight = null;
				ItemUp = ItemLeft = ItemDown = null;
				ItemUp = confirmButton;
				ItemLeft = new DrawCommand(StringTable.Close, new RefreshBarAction(), centerX + ListMenu.reserveA / 2 + 10, centerY + panelHeight / 2 - ListMenu.reserveB / 2 - 3);
				ItemUp.OffsetX = centerX - ListMenu.reserveA / 2 - 10;
				ItemUp.OffsetY = centerY + panelHeight / 2 - ListMenu.reserveB / 2 - 3;
			}
			// The scroller shows a 4 by 2 slot window over content that is columns by rows slots.
			scroller.Init(centerX, centerY - panelHeight / 2 + rows * Hud.SlotSize / 2, columns * Hud.SlotSize, rows * Hud.SlotSize, 4 * Hud.SlotSize, 2 * Hud.SlotSize, false);
		}

		public void CreateSlotButtons(string[] labels)
		{
			ItemRight = null;
			ItemUp = ItemLeft = ItemDown = null;
			for (int index = 0; index < labels.Length; index++)
			{
				// Spaces buttons evenly across the panel; with two labels and width 200 the
				// centres land at centerX-50 and centerX+50. Position comes from the last Layout,
				// and labels after the fourth are dropped.
				DrawCommand button = new DrawCommand(labels[index], new UseSlotAction(index), centerX - panelWidth / 2 + panelWidth / labels.Length * (index + 1) - panelWidth / labels.Length / 2, centerY + panelHeight / 2 - ListMenu.reserveB / 2 - 3);
				if (ItemUp == null)
				{
					ItemUp = button;
				}
				else if (ItemDown == null)
				{
					ItemDown = button;
				}
				else if (ItemLeft == null)
				{
					ItemLeft = button;
				}
				else if (ItemRight == null)
				{
					ItemRight = button;
				}
			}
		}

		public void CreateConfirmButton(string label)
		{
			confirmButton = new DrawCommand(label, new AssignSlotAction());
		}

		public void OnShow()
		{
			// With no entries the previous slot lists are kept.
			if (entries.GetCount() > 0)
			{
				SlotEntry entry = (SlotEntry)entries.GetAt(0);
				slotItems = entry.itemIds;
				slotKinds = entry.itemKinds;
			}
			Layout();
			GameScreen.ActiveModal = this;
		}

		public void OnHide()
		{
			GameScreen.ActiveModal = null;
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.Erase(painter);
			GameScreen.Backdrop.Draw(painter, centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight, -1, false);
			// Moves to the grid origin: four slots wide, centred horizontally and 10 pixels below
			// the panel top.
			painter.Translate(centerX - panelWidth / 2 + (panelWidth - 4 * Hud.SlotSize) / 2, centerY - panelHeight / 2 + 10);
			painter.SetClip(0, 0, 4 * Hud.SlotSize, 2 * Hud.SlotSize);
			// The scroller's Y position is applied as a horizontal shift; the later translate by
			// the opposite amount undoes it before drawing the tooltip.
			painter.Translate(0 - scroller.GetPosY() + 1, 0);
			for (int slot = 0; slot < columns * rows; slot++)
			{
				if (slot == selectedIndex && selectedIndex != -1)
				{
					painter.DrawImageTopLeft(Hud.SlotFrames[1], slot % columns * Hud.SlotSize, slot / columns * Hud.SlotSize);
				}
				else
				{
					painter.DrawImageTopLeft(Hud.SlotFrames[0], slot % columns * Hud.SlotSize, slot / columns * Hud.SlotSize);
				}
				if (slotItems != null && slotItems.GetCount() > 0 && slot < slotItems.GetCount())
				{
					if (slotKinds != null)
					{
						// Kind 0 draws the item template, and any other kind draws an effect icon
						// from the same id.
						if ((sbyte)slotKinds.GetAt(slot) == 0)
						{
							ItemCatalog.GetTemplate((short)slotItems.GetAt(slot)).Draw(painter, slot % columns * Hud.SlotSize + Hud.SlotSize / 2, slot / columns * Hud.SlotSize + Hud.SlotSize / 2, 3);
						}
						else
						{
							painter.DrawImageAt(ItemCatalog.GetEffectTemplate((short)slotItems.GetAt(slot)).Icon, (float)(slot % columns * Hud.SlotSize + Hud.SlotSize / 2), (float)(slot / columns * Hud.SlotSize + Hud.SlotSize / 2), 3);
						}
					}
					else
					{
						ItemCatalog.GetTemplate((short)slotItems.GetAt(slot)).Draw(painter, slot % columns * Hud.SlotSize + Hud.SlotSize / 2, slot / columns * Hud.SlotSize + Hud.SlotSize / 2, 3);
					}
					// When the id matches an item in the roster with a non-negative Index, that
					// index is shown near the slot's top-right corner.
					Item item = ItemCatalog.FindItem(GameBootstrap.Roster, (int)(short)slotItems.GetAt(slot));
					if (item != null && item.Index >= 0)
					{
						Fonts.Small.DrawText(painter, Convert.ToString(item.Index), (float)(slot % columns * Hud.SlotSize - 6 + Hud.SlotSize), (float)(slot / columns * Hud.SlotSize + 3), 1);
					}
				}
			}
			painter.Translate(scroller.GetPosY() - 1, 0);
			painter.SetClip(0, 0, panelWidth, panelHeight);
			// The description tooltip appears only for an item-kind slot within the list.
			if (selectedIndex != -1 && slotItems != null && selectedIndex < slotItems.GetCount() && (slotKinds == null || (sbyte)slotKinds.GetAt(selectedIndex) == 0))
			{
				Fonts.Tooltip.DrawText(painter, ItemCatalog.GetDescription(ItemCatalog.GetTemplate((short)slotItems.GetAt(selectedIndex))), 0f, (float)(Hud.SlotSize * rows), 0);
			}
			base.Draw(painter);
		}

		public override void Tick()
		{
			if (GameScreen.IsTouchBegan && GameScreen.PointInRectInt(centerX - panelWidth / 2 + (panelWidth - 4 * Hud.SlotSize) / 2, centerY - panelHeight / 2 + 10, Hud.SlotSize * columns, Hud.SlotSize * rows))
			{
				int row = (GameScreen.PointerY - (centerY - panelHeight / 2 + 10)) / Hud.SlotSize;
				// The column adds the scroll target to the touch x, so the hit test follows the
				// scrolled content.
				int column = (scroller.GetTargetY() + GameScreen.PointerX - (centerX - panelWidth / 2 + (panelWidth - 4 * Hud.SlotSize) / 2)) / Hud.SlotSize;
				// With 5 columns, a touch at row 1, column 2 gives index 7, which is then clamped
				// to the grid; it may still be an empty slot.
				selectedIndex = row * columns + column;
				if (selectedIndex < 0)
				{
					selectedIndex = 0;
				}
				if (selectedIndex >= rows * columns)
				{
					selectedIndex = rows * columns - 1;
				}
			}
			base.Tick();
			scroller.Update();
		}

		public bool ContainsItem(short itemId)
		{
			// Outside assign mode no item counts as present.
			if (!isAssignMode)
			{
				return false;
			}
			for (int entryIndex = 0; entryIndex < entries.GetCount(); entryIndex++)
			{
				SlotEntry entry = (SlotEntry)entries.GetAt(entryIndex);
				for (int itemIndex = 0; itemIndex < entry.itemIds.GetCount(); itemIndex++)
				{
					short id = (short)entry.itemIds.GetAt(itemIndex);
					if (itemId == id)
					{
						return true;
					}
				}
			}
			return false;
		}

		public QuickBar()
		{
			selectedIndex = -1;
			entries = new ObjectList();
			confirmButton = new DrawCommand();
			scroller = new AxisScroller();
		}

		private class AssignSlotAction : IResettable
		{
			public void Execute()
			{
				// Takes the template of the entry whose item Index equals activeItemIndex, or
				// sends 0 when none matches.
				short templateId = 0;
				for (int entryIndex = 0; entryIndex < QuickBar.GetInstance().entries.GetCount(); entryIndex++)
				{
					SlotEntry entry = (SlotEntry)QuickBar.GetInstance().entries.GetAt(entryIndex);
					if (entry.item.Index == QuickBar.GetInstance().activeItemIndex)
					{
						templateId = entry.item.TemplateId;
						break;
					}
				}
				PacketSender4.GetInstance().SendShortPairFlagAlt((short)QuickBar.GetInstance().activeItemIndex, templateId, true);
			}
		}

		private class RefreshBarAction : IResettable
		{
			public void Execute()
			{
				QuickBar.GetInstance().Update();
			}
		}

		private partial class UseSlotAction : IResettable
		{
			public UseSlotAction(int index)
			{
				slotIndex = index;
			}

			public void Execute()
			{
				// The packet is sent only when a slot is selected; the panel is updated either
				// way.
				if (QuickBar.GetInstance().selectedIndex != -1)
				{
					// Sends the target, the action type, the selected slot and this button's
					// index, with the two middle values narrowed to bytes.
					PacketSender4.GetInstance().SendIntBytesInt(QuickBar.GetInstance().targetId, (byte)QuickBar.GetInstance().actionType, (byte)QuickBar.GetInstance().selectedIndex, slotIndex);
				}
				QuickBar.GetInstance().Update();
			}
		}

		private partial class SlotEntry
		{
			public SlotEntry(Item item, ObjectList itemIds, ObjectList itemKinds)
			{
				this.item = item;
				this.itemIds = itemIds;
				this.itemKinds = itemKinds;
			}
		}
	}
}
