/*
 * Shows a modal grid of choices over whatever scene was active, with a header, a time value, the
 * selected item's details and a scrollable description below. Open builds one ChoiceItemView per
 * ChoiceItem, sizes a two-row grid of at least six columns and configures GameScreen.HudPanel,
 * then Show records the previous scene. Draw paints that scene first and then the panel. Tick
 * turns drags in the description area into scroll targets, and Update2 eases scrollY toward
 * scrollTarget each frame. SetIndex previews the selected item, each ChoiceSelectCallback sends
 * its position over the network when executed, and a tap outside the panel closes the dialog
 * through Update and OnClose.
 */
using App.Core;
using App.Localization;
using Core;
using Game;
using Network;

namespace App.Dialogs
{
	public class ChoiceDialog : BaseScreen
	{
		public bool isClosed = true;

		public string TitleText = StringResources.rsk();

		public string[] SectionTexts = new string[] { StringResources.rsl(), StringResources.rsm(), StringResources.rsn() };

		/// <summary>
		/// Single shared instance created lazily by GetInstance. DrawDescription and SetIndex read
		/// layout and items through it, so they assume the dialog in use is this instance.
		/// </summary>
		public static ChoiceDialog Instance;
		private int centerX;
		private int centerY;

		private int panelWidth;

		private int panelHeight;

		private int columns;

		/// <summary>
		/// Scene that was current when Show ran. It is drawn and updated underneath the dialog and
		/// shown again on close.
		/// </summary>
		private BaseScreen previousScreen;
		private TextureImage headerIcon;

		/// <summary>
		/// Shown through GameScreen.FormatTime beside the header icon. Update2 clears IsOpen once
		/// this is zero or below.
		/// </summary>
		public int TargetIndex;
		/// <summary>
		/// Appended to the warning label drawn at the panel's right edge.
		/// </summary>
		private int count;
		/// <summary>
		/// Parallel to items: entry i renders choice i, so a valid Index addresses both lists.
		/// </summary>
		private ObjectList itemViews;
		private ObjectList items;

		public bool IsOpen;
		private int spareA;

		private int spareB;

		private int spareC;
		/// <summary>
		/// scrollY eases toward scrollTarget in Update2, and scrollRemainder carries the leftover
		/// sixteenths between frames.
		/// </summary>
		private int scrollTarget;
		private int scrollY;

		private int scrollRemainder;
		private int scrollStep;

		/// <summary>
		/// Largest scrollY for the description. DrawDescription raises it as wrapped text
		/// overflows, and nothing here lowers it.
		/// </summary>
		private int scrollMax;

		private int overscroll;

		private int dragStartScroll;
		private int lastPointerY;
		private int spareD;
		private int scrollVelocity;

		private long dragStartTime;

		private long currentTime;

		private bool outsideTap;

		public static ChoiceDialog GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new ChoiceDialog();
		}

		public ChoiceDialog()
		{
			ResetLayout();
		}

		/// <summary>
		/// Centres a fixed 303 by 290 panel on the screen and loads the header icon. Every other
		/// coordinate in the class is derived from these values, so calling this again after a
		/// resize moves the whole dialog.
		/// </summary>
		public void ResetLayout()
		{
			centerX = GameScreen.ScreenWidth / 2;
			centerY = GameScreen.ViewHeight / 2;
			panelWidth = 303;
			panelHeight = 290;
			headerIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.pau());
		}

		public void Open(int targetIndex, int itemCount, ObjectList choices)
		{
			TargetIndex = targetIndex;
			count = itemCount;
			isClosed = false;
			// Half the choice count plus one, with a minimum of six, so two rows always hold every
			// choice. For example, 14 choices give 8 columns (16 slots), and 4 choices give 6
			// columns.
			columns = choices.GetCount() / 2 + 1;
			if (columns < 6)
			{
				columns = 6;
			}
			itemViews = new ObjectList();
			for (int i = 0; i < choices.GetCount(); i++)
			{
				ChoiceDialog.ChoiceItem choice = (ChoiceDialog.ChoiceItem)choices.GetAt(i);
				// Each view's callback carries the choice's position in the list, which is what
				// gets sent when it is executed.
				itemViews.Add(new ChoiceDialog.ChoiceItemView(StringTable.Text062, new ChoiceDialog.ChoiceSelectCallback(choice, i), choice));
			}
			items = choices;
			// The HUD panel gets the grid origin, a cell of the frame tile plus 5 pixels, content
			// of columns by two rows, and a viewport panelWidth - 20 wide.
			GameScreen.HudPanel.Setup(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10, Gameplay.Hud.dls[0].TileWidth() + 5, Gameplay.Hud.dls[0].TileHeight() + 5, (Gameplay.Hud.dls[0].TileWidth() + 5) * columns, (Gameplay.Hud.dls[0].TileHeight() + 5) * 2, panelWidth - 20, (Gameplay.Hud.dls[0].TileHeight() + 5) * 2, choices.GetCount());
			Show();
		}

		public override void Show()
		{
			// Re-showing while already current keeps the earlier previousScreen. This way the
			// dialog never records itself and draws itself recursively.
			if (GameScreen.CurrentScene != this)
			{
				previousScreen = GameScreen.CurrentScene;
			}
			MainScene.jbt(GameBootstrap.Connection);
			base.Show();
		}

		public override void Draw(GuiPainter painter)
		{
			// The underlying scene is painted first so the dialog appears over it.
			if (previousScreen != null)
			{
				previousScreen.Draw(painter);
			}
			GameScreen.Backdrop.DrawTitleBar(painter, centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight, -1, false);
			Fonts.TitleFont.DrawText(painter, TitleText, centerX, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() / 2, 2);
			painter.DrawImageTopLeft(headerIcon, centerX - panelWidth / 2 + 15, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7);
			Fonts.SmallFont.DrawText(painter, GameScreen.FormatTime(TargetIndex), centerX - panelWidth / 2 + 15 + headerIcon.TileWidth() + 5, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() / 2 - Fonts.SmallFont.GetLineHeight() / 2, 0);
			Fonts.WarningFont.DrawText(painter, StringTable.Text592 + count, centerX + panelWidth / 2 - 15, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7, 1);
			MainScene.izm.DrawOverlay(painter, centerX - panelWidth / 2 + 35 + GameBootstrap.Connection.khq + 15, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + 20 + GameBootstrap.Connection.khp / 2, false);
			// Details are drawn only for a selected slot that holds a choice; Index is -1 when
			// nothing is selected.
			if (Index != -1 && Index < items.GetCount())
			{
				DrawItemDetails(painter, centerX - panelWidth / 2 + 35 + GameBootstrap.Connection.khq + 35 + 20, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2, (ChoiceDialog.ChoiceItem)items.GetAt(Index));
			}
			// The grid is clipped to a two-row strip and shifted horizontally by
			// GridScroller.VerticalScroll. The shift is undone after the loop so later drawing is
			// unaffected.
			painter.SetClip(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 5 + headerIcon.TileHeight() + 8, panelWidth - 20, (Gameplay.Hud.dls[0].TileHeight() + 6) * 2);
			painter.Translate(-GridScroller.VerticalScroll, 0);
			// Every slot in both rows gets a frame, with the second dls image for the selected
			// slot, but only slots below the item count draw an item. With 8 columns, slot 9 sits
			// in column 1 of row 1.
			for (int slot = 0; slot < 2 * columns; slot++)
			{
				int x = centerX - panelWidth / 2 + 10 + 3 + (Gameplay.Hud.dls[0].TileWidth() + 5) * (slot % columns);
				int y = centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 5 + headerIcon.TileHeight() + 8 + (Gameplay.Hud.dls[0].TileHeight() + 5) * (slot / columns);
				if (slot == Index)
				{
					painter.DrawImageAt(Gameplay.Hud.dls[1], x, y, 0);
				}
				else
				{
					painter.DrawImageAt(Gameplay.Hud.dls[0], x, y, 0);
				}
				if (slot < itemViews.GetCount())
				{
					((DrawCommand)itemViews.GetAt(slot)).Render(painter, x, y);
				}
			}
			painter.Translate(GridScroller.VerticalScroll, 0);
			GameScreen.BeginCameraTransform(painter);
			// The description block starts below the grid and the overlay area.
			DrawDescription(painter, centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + 10 + GameBootstrap.Connection.khp);
			base.Draw(painter);
		}

		/// <summary>
		/// Draws the catalog name when one is found, then one body line per entry in Lines prefixed
		/// with Text094, and finally a ValueSetF[0] line built from ItemCatalog.gda of the element.
		/// </summary>
		private void DrawItemDetails(GuiPainter painter, int x, int y, ChoiceDialog.ChoiceItem choice)
		{
			DrawableElement element = ItemCatalog.gdb((short)choice.ItemId);
			if (element != null && element.name != null)
			{
				Fonts.BodyFont.DrawText(painter, element.name, x, y, 0);
			}
			int lineY = y + Fonts.BodyFont.GetLineHeight();
			for (int line = 0; line < choice.Lines.Length; line++)
			{
				Fonts.BodyFont.DrawText(painter, StringTable.Text094 + choice.Lines[line], x, lineY, 0);
				lineY += Fonts.BodyFont.GetLineHeight();
			}
			Fonts.BodyFont.DrawText(painter, StringTable.ValueSetF[0] + ItemCatalog.gda(element), x, lineY, 0);
		}

		/// <summary>
		/// Draws section 0 as a fixed heading, then sections 1 onward wrapped to panelWidth - 20
		/// inside a clip ending 7 pixels above the panel bottom, offset by -scrollY. Line positions
		/// are computed without the scroll, so a line passing the panel bottom raises scrollMax to
		/// how far the content extends past the visible height. scrollMax is therefore only known
		/// after the text has been drawn once.
		/// </summary>
		private void DrawDescription(GuiPainter painter, int x, int y)
		{
			Fonts.TitleFont.DrawText(painter, SectionTexts[0], x, y, 0);
			int lineY = y + Fonts.TitleFont.GetLineHeight();
			int visibleHeight = GetInstance().centerY + panelHeight / 2 - (y + Fonts.TitleFont.GetLineHeight()) - 7;
			painter.SetClip(x, y + Fonts.TitleFont.GetLineHeight(), panelWidth, visibleHeight);
			painter.Translate(0, -scrollY);
			for (int section = 1; section < SectionTexts.Length; section++)
			{
				string[] lines = Fonts.BodyFont.WrapText(SectionTexts[section], panelWidth - 20);
				for (int line = 0; line < lines.Length; line++)
				{
					Fonts.BodyFont.DrawText(painter, lines[line], x, lineY, 0);
					lineY += Fonts.BodyFont.GetLineHeight();
					if (lineY > GetInstance().centerY + panelHeight / 2 - 7)
					{
						if (lineY - y + Fonts.TitleFont.GetLineHeight() - visibleHeight > scrollMax)
						{
							scrollMax = lineY - y + Fonts.TitleFont.GetLineHeight() - visibleHeight;
						}
					}
				}
			}
			painter.Translate(0, scrollY);
		}

		public override void Update2()
		{
			if (previousScreen != null)
			{
				// The underlying scene keeps updating while the dialog is open.
				previousScreen.Update2();
			}
			if (TargetIndex <= 0)
			{
				IsOpen = false;
			}
			if (MainScene.izm != null)
			{
				MainScene.izm.AdvanceAnimation();
			}
			if (scrollVelocity != 0)
			{
				if (scrollY < 0 || scrollY > scrollMax)
				{
					scrollVelocity -= scrollVelocity / 4;
					scrollY += scrollVelocity / 20;
					if (scrollVelocity / 10 <= 1)
					{
						scrollVelocity = 0;
					}
				}
				if (scrollY < 0)
				{
					if (scrollY < -overscroll / 2)
					{
						scrollY = -overscroll / 2;
						scrollTarget = 0;
						scrollVelocity = 0;
					}
				}
				else if (scrollY > scrollMax)
				{
					if (scrollY > scrollMax + overscroll / 2)
					{
						scrollY = scrollMax + overscroll / 2;
						scrollTarget = scrollMax;
						scrollVelocity = 0;
					}
				}
				else
				{
					scrollY += scrollVelocity / 10;
				}
				scrollTarget = scrollY;
				scrollVelocity -= scrollVelocity / 10;
				if (scrollVelocity / 10 == 0)
				{
					scrollVelocity = 0;
				}
			}
			else if (!IsLocked)
			{
				// Once no touch holds the panel, an overscrolled description springs back: the
				// target becomes -3 above the top or scrollMax past the bottom.
				if (scrollY < 0)
				{
					scrollTarget = -3;
				}
				else if (scrollY > scrollMax)
				{
					scrollTarget = scrollMax;
				}
			}
			// Each frame moves scrollY by a quarter of the remaining gap, counted in sixteenths so
			// small gaps still converge. From 0 to a target of 100: step 400 moves scrollY to 25
			// with remainder 0. The next gap of 75 gives step 300, moving scrollY to 43 and
			// keeping remainder 12.
			if (scrollY != scrollTarget)
			{
				scrollStep = scrollTarget - scrollY << 2;
				scrollRemainder += scrollStep;
				scrollY += scrollRemainder >> 4;
				scrollRemainder &= 15;
			}
		}

		public override void Tick()
		{
			// A new touch inside the panel locks it for dragging. Only a touch inside the
			// description area also records the pointer and the scroll the drag starts from.
			if (GameScreen.IsTouchActive && !IsLocked)
			{
				if (GameScreen.PointInRectInt(centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight))
				{
					IsLocked = true;
				}
				if (GameScreen.PointInRectInt(centerX - panelWidth / 2, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + 10 + GameBootstrap.Connection.khp + Fonts.TitleFont.GetLineHeight(), panelWidth, GetInstance().centerY + panelHeight / 2 - (centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + 10 + GameBootstrap.Connection.khp + Fonts.TitleFont.GetLineHeight()) - 7))
				{
					lastPointerY = GameScreen.PointerY;
					dragStartScroll = scrollTarget;
					dragStartTime = currentTime;
				}
			}
			if (IsLocked)
			{
				// Pointer movement is halved into scroll: a finger moving up 10 pixels gives delta
				// 10 and advances scrollTarget by 5. scrollY jumps straight there, so dragging
				// does not ease.
				int delta = lastPointerY - GameScreen.PointerY;
				lastPointerY = GameScreen.PointerY;
				if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(centerX - panelWidth / 2, centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + 10 + GameBootstrap.Connection.khp + Fonts.TitleFont.GetLineHeight(), panelWidth, GetInstance().centerY + panelHeight / 2 - (centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + 10 + GameBootstrap.Connection.khp + Fonts.TitleFont.GetLineHeight()) - 7))
				{
					scrollVelocity = 0;
					if (scrollTarget < 0 || scrollTarget > scrollMax)
					{
						scrollTarget = dragStartScroll + delta / 2;
						dragStartScroll = scrollTarget;
					}
					else
					{
						scrollTarget = dragStartScroll + delta / 2;
						dragStartScroll = scrollTarget;
					}
					scrollY = scrollTarget;
				}
			}
			// IsDragging ends the lock, which lets Update2's spring-back run.
			if (GameScreen.IsDragging)
			{
				IsLocked = false;
			}
			// A touch beginning outside the panel is consumed here so nothing underneath reacts.
			// The dialog closes only when IsDragging follows it.
			if (GameScreen.IsTouchBegan && !GameScreen.IsPointInRectInt(centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight))
			{
				outsideTap = true;
				GameScreen.IsTouchBegan = false;
			}
			if (outsideTap && GameScreen.IsDragging)
			{
				Update();
				outsideTap = false;
			}
			base.Tick();
		}

		/// <summary>
		/// The selected view becomes ItemDown, placed near the panel's right edge below the grid,
		/// and its catalog element goes to MainScene.SetPreviewItem. An index of -1 or past the
		/// views leaves ItemDown null.
		/// </summary>
		public override void SetIndex(int index, bool flag)
		{
			base.SetIndex(index, flag);
			ItemDown = null;
			ItemUp = null;
			if (Index != -1 && Index < itemViews.GetCount())
			{
				ItemDown = (DrawCommand)itemViews.GetAt(Index);
				ItemDown.OffsetX = centerX + panelWidth / 2 - ListMenu.reserveA / 2 - 10;
				ItemDown.OffsetY = centerY - panelHeight / 2 + Fonts.TitleFont.GetLineHeight() + 7 + headerIcon.TileHeight() + 10 + (Gameplay.Hud.dls[0].TileHeight() + 6) * 2 + ListMenu.reserveB / 2;
				MainScene.SetPreviewItem(ItemCatalog.gdb((short)((ChoiceDialog.ChoiceItem)GetInstance().items.GetAt(index)).ItemId));
			}
		}

		public override void Update()
		{
			OnClose();
		}

		/// <summary>
		/// Stops the HUD grid panel, returns to the scene that was current before Show, clears the
		/// selection and drops MainScene.izm.
		/// </summary>
		public override void OnClose()
		{
			GameScreen.HudPanel.Stop();
			if (previousScreen != null)
			{
				previousScreen.Show();
			}
			ItemDown = null;
			Index = -1;
			MainScene.izm = null;
		}

		/// <summary>
		/// An item id looked up in ItemCatalog, plus the detail lines drawn under its name.
		/// </summary>
		public class ChoiceItem
		{
			public int ItemId;

			public string[] Lines;

			public ChoiceItem(int itemId, string[] lines)
			{
				ItemId = itemId;
				Lines = lines;
			}
		}

		/// <summary>
		/// Grid cell view that caches its catalog element. While that element's spriteId is -1, it
		/// asks the catalog again on each render, and it draws the sprite centred in the cell only
		/// once one is set; a null element from the constructor is never looked up again.
		/// </summary>
		private class ChoiceItemView : DrawCommand
		{
			private ChoiceDialog.ChoiceItem item;

			private DrawableElement element;

			private int reserved;

			public ChoiceItemView(string label, IResettable callback, ChoiceDialog.ChoiceItem choice) : base(label, callback)
			{
				item = choice;
				element = ItemCatalog.gdb((short)choice.ItemId);
			}

			public override void Render(GuiPainter painter, int x, int y)
			{
				if (element != null)
				{
					if (element.spriteId == -1)
					{
						element = ItemCatalog.gdb((short)item.ItemId);
					}
					if (element.spriteId != -1)
					{
						element.Draw(painter, x + Gameplay.Hud.dls[0].TileWidth() / 2, y + Gameplay.Hud.dls[0].TileHeight() / 2, 3);
					}
				}
			}

			public override void Execute()
			{
			}
		}

		/// <summary>
		/// Holds the choice's position in the list given to Open and sends that position through
		/// PacketSender4.SendIntTa when executed.
		/// </summary>
		private class ChoiceSelectCallback : IResettable
		{
			private ChoiceDialog.ChoiceItem item;

			private int index;

			public ChoiceSelectCallback(ChoiceDialog.ChoiceItem choice, int position)
			{
				item = choice;
				index = position;
			}

			public void Execute()
			{
				PacketSender4.GetInstance().SendIntTa(index);
			}
		}
	}
}
