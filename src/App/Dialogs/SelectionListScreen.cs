/*
 * Shows a scrollable panel of rowCount ItemInfo rows, each with a title and a Tags value selected
 * by Priority. Left and right arrows cycle the Tags value. Callers must set rowCount and entries
 * before Show, since LoadLayout sizes rowVisible and the GridScroller from rowCount and drawing
 * indexes entries by row. On compact devices, Tick handles the arrows, the OK button and taps
 * outside the panel. The OK command sends every entry through PacketSender4 and returns to the
 * previous screen. A tap outside the panel returns without sending.
 */
using App.Core;
using App.Localization;
using Core;
using Game;
using Network;
using UnityEngine;
using ItemInfo = Network.ItemInfo;

namespace App.Dialogs
{
	public class SelectionListScreen : BaseScreen
	{
		public static SelectionListScreen instance;
		
		/// <summary>
		/// Must not exceed entries.Length, because Tick, ChangeEntry and DrawContent index entries
		/// by row number.
		/// </summary>
		public int rowCount;
		public ItemInfo[] entries;
		private int slideOffset;
		private int padding;
		private BaseScreen previousScreen;
		
		public static bool isLoaded;
		public static bool isBusy;
		
		private bool[] rowVisible;
		
		public int panelX;
		
		public int panelY;
		
		public int panelWidth;
		
		public int panelHeight;
		
		public int rowHeight;

		private int leftPressedRow = -1;
		private int rightPressedRow = -1;
		
		private GridScroller scroller;
		
		public static SelectionListScreen GetInstance()
		{
			if (instance == null)
			{
				instance = new SelectionListScreen();
			}
			return instance;
		}
		
		public override void Show()
		{
			// Clears the touch-began flag so Tick does not read the tap that opened this screen as
			// a tap on the panel.
			GameScreen.IsTouchBegan = false;
			GameScreen.IsTouchActive = false;
			GameScreen.IsDragging = true;
			LoadLayout();
			previousScreen = GameScreen.CurrentScene;
			base.Show();
		}
		
		public SelectionListScreen()
		{
			scroller = new GridScroller();
		}
		
		public override void OnPointer(int x, int y)
		{
			if (x == 0)
			{
				SaveAndClose();
				return;
			}
		}
		
		public void LoadLayout()
		{
			// Reallocated on every layout, so the null check below always passes and every row
			// starts visible.
			rowVisible = new bool[rowCount];
			ItemDown = new DrawCommand(StringTable.OkText, 0, this);
			padding = BaseScreen.Padding;
			slideOffset = GameScreen.ScreenHeight;
			_ = ListMenu.defaultStyle;
			_ = Controller.Lives;
			if (rowVisible != null)
			{
				panelWidth = 300;
				panelHeight = 225;
				// Centres the 300 × 225 panel: with ScreenWidth 320, panelX = (320 − 300) / 2 =
				// 10.
				panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
				panelY = (GameScreen.ViewHeight - panelHeight) / 2;
				rowHeight = 35;
				for (int i = 0; i < rowCount; i++)
				{
					rowVisible[i] = true;
				}
			}
			ItemDown.OffsetX = panelX + panelWidth / 2;
			ItemDown.OffsetY = panelY + panelHeight - Controller.Stage;
			// The scroller's extent is the OK button's top minus 5, multiplied by rowCount. With a
			// button top of 250 and 3 rows, that is 245 × 3 = 735, and half of it, 367, is passed
			// as well.
			scroller.SetupAndLog(panelX, panelY, panelWidth, rowHeight, panelWidth, (ItemDown.OffsetY - HudRenderer.ButtonTextures[0].TileHeight() / 2 - 5) * rowCount, panelX + panelWidth, (ItemDown.OffsetY - HudRenderer.ButtonTextures[0].TileHeight() / 2 - 5) * rowCount / 2, rowCount);
		}
		
		protected void SaveAndClose()
		{
			Debug.LogError(StringResources.SubmitLogText());
			// Sends the entries as they stand, including every Priority changed through the
			// arrows.
			PacketSender4.GetInstance().SendItemList(entries);
			previousScreen.Show();
		}
		
		public override void Tick()
		{
            // On other devices no input is handled and the scroller is not updated here.
            if (!Main.isCompactDevice)
            {
                return;
            }
            if (GameScreen.IsTouchBegan)
            {
                for (int i = 0; i < rowCount; i++)
                {
                    // Each arrow box is 40 × 30 in screen space and ignores panelY. With rowHeight
                    // 35, row 0 and scroll target 0, its top is at y 60.
                    if (GameScreen.PointInRectInt(panelX + panelWidth / 2, rowHeight + 40 + i * rowHeight - 20 + 5 - scroller.AltHorizontalTarget, 40, 30))
                    {
                        leftPressedRow = i;
                        GameScreen.IsTouchBegan = false;
                        // The change is applied as soon as the touch begins, not when it is
                        // released.
                        ChangeEntry(-1, leftPressedRow);
                    }
                    else if (GameScreen.PointInRectInt(panelX + panelWidth - 40 - 20, rowHeight + 40 + i * rowHeight - 20 + 5 - scroller.AltHorizontalTarget, 40, 30))
                    {
                        rightPressedRow = i;
                        GameScreen.IsTouchBegan = false;
                        ChangeEntry(1, rightPressedRow);
                    }
                }
                // The OK hit box matches the button texture, centred on ItemDown's offsets and
                // shifted 5 pixels down.
                if (GameScreen.PointInRectInt(ItemDown.OffsetX - HudRenderer.ButtonTextures[0].TileWidth() / 2, ItemDown.OffsetY - HudRenderer.ButtonTextures[0].TileHeight() / 2 + 5,
                    HudRenderer.ButtonTextures[0].TileWidth(), HudRenderer.ButtonTextures[0].TileHeight()))
                {
                    ItemDown.Invoke();
                }
                if (GameScreen.PointerX < panelX || GameScreen.PointerX > panelX + panelWidth || GameScreen.PointerY < panelY || GameScreen.PointerY > panelY + panelHeight)
                {
                    previousScreen.Show();
                }
            }
			scroller.UpdateAlt();
		}
		
		/// <summary>
		/// Priority wraps within Tags: with 3 tags, 0 − 1 becomes 2 and 2 + 1 becomes 0.
		/// </summary>
		private void ChangeEntry(int direction, int index)
		{
            entries[index].Priority += direction;

            if (entries[index].Priority < 0)
            {
                entries[index].Priority = entries[index].Tags.Length - 1;
            }
            else if (entries[index].Priority > entries[index].Tags.Length - 1)
            {
                entries[index].Priority = 0;
            }
		}
		
		public override void Update2()
		{
			previousScreen.Update2();
			if (slideOffset != 0)
			{
				// Halves the remaining slide offset each update, as in OptionsScreen, reaching 0
				// from 1 because −1 >> 1 is −1.
				slideOffset += -slideOffset >> 1;
				if (slideOffset < 0)
				{
					slideOffset = 0;
				}
			}
			scroller.AnimateAlt();
			// Scrolling is clamped at rowHeight × rowCount: with 4 rows of 35 the limit is 140,
			// where velocity is zeroed and the target pinned.
			if (scroller.AltHorizontalScroll >= rowHeight * rowCount)
			{
				scroller.VelocityX = 0;
				scroller.AltHorizontalTarget = rowHeight * rowCount;
			}
		}
		
		public override void Draw(GuiPainter painter)
		{
			previousScreen.DrawContent(painter);
			DrawContent(painter);
			base.Draw(painter);
			painter.SetColor(0);
		}
		
		public override void DrawContent(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, panelX, panelY + 10, panelWidth, panelHeight, -1, false);
			// The clip stops above the OK button, removing its height plus 20 pixels from the
			// panel.
			painter.SetClip(panelX, panelY + 15, panelWidth, panelHeight - HudRenderer.ButtonTextures[0].TileHeight() - 20);
			painter.Translate(0, -scroller.AltHorizontalScroll);
			// The first row centre starts rowHeight + 40 pixels down in screen space, shifted up
			// by the current scroll.
			int y = rowHeight + 40;
			int margin = 5;
			for (int i = 0; i < rowCount; i++)
			{
				if (rowVisible[i])
				{
					painter.DrawImageAt(ListMenu.Icons[leftPressedRow == i ? 1 : 0][2], panelX + panelWidth / 2 + 20 + margin, y + 7, 3);
					painter.DrawImageAt(ListMenu.Icons[rightPressedRow == i ? 1 : 0][3], panelX + panelWidth - 40 + margin, y + 7, 3);
					// Centres the value text between the two arrows. With panelWidth 300, these
					// sit 175 and 265 pixels from panelX, so the text is centred at panelX + 220.
					Fonts.ValueFont.DrawText(painter, entries[i].Tags[entries[i].Priority], panelX + panelWidth / 2 + 20 + margin + (panelX + panelWidth - 40 + margin - (panelX + panelWidth / 2 + 20 + margin)) / 2 - Fonts.ValueFont.MeasureWidth(entries[i].Tags[entries[i].Priority]) / 2, y - Fonts.ValueFont.LineHeight() / 2 + 5, 0);
					Fonts.LabelFont.DrawText(painter, entries[i].Title, panelX + 20 + margin, y - Fonts.LabelFont.LineHeight() / 2 + 5, 0);
					y += rowHeight;
				}
			}
			// Resets the painter after the clip and scroll translation so later drawing is not
			// affected.
			painter.ResetState();
		}
	}
}
