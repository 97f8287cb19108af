/*
 * Shows item tiles in a scrollable grid of four 50-pixel columns drawn over the screen it was
 * opened from. Open records that screen and resets the selection. SetItems stores the tile ids and
 * configures the shared HudPanel scroller with the grid bounds. Picking the already selected index
 * a second time sends the pending scene id and that index over the network. A touch that begins
 * outside the grid arms a close. The close completes when GameScreen.IsDragging is next set,
 * unless the held pointer comes back inside the grid first.
 */
using App.Core;
using Core;
using Network;
using System;

using App.Localization;

namespace App.Dialogs
{
	public class ItemGridScreen : BaseScreen
    {
		public static ItemGridScreen instance;
		
		public int[] items;
		
		private BaseScreen previousScreen;
		
		/// <summary>
		/// Layout constants: 4 columns of 50-pixel cells with 4 rows visible, so the constructor
		/// sets gridHeight to 200.
		/// </summary>
		private int columns = 4;
		
		private int cellSize = 50;
		
		private int visibleRows = 4;
		
		private int gridX;
		
		private int gridY;
		
		private int gridWidth;
		
		private int gridHeight;
		
		/// <summary>
		/// Set to 5 when a close is armed and zeroed if the held pointer returns inside the grid;
		/// Draw passes closeTimer / 3 to the frame.
		/// </summary>
		private sbyte closeTimer;
		
		private TileSheet tileSheet;
		
		private TextureImage cursorImage;
		
		private bool isClosing;
		
		public static ItemGridScreen GetInstance()
		{
			if (instance == null)
			{
				instance = new ItemGridScreen();
			}
			return instance;
		}
		
		public ItemGridScreen()
		{
			gridHeight = cellSize * visibleRows;
			tileSheet = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.ItemSheetPath()), 34, 16);
			cursorImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CursorImagePath());
		}
		
		public void Open(BaseScreen previous)
		{
			base.Show();
			previousScreen = previous;
			// The cursor starts on item 0 and stays hidden while IsPaused is true, because
			// DrawGrid draws it only when unpaused.
			Index = 0;
			IsPaused = true;
		}
		
		protected void ConfirmSelection()
		{
			GameScreen.HudPanel.Stop();
			previousScreen.Show();
			NetworkSender.GetInstance().SendLocation((int)MainScene.pendingSceneId, Index);
		}
		
		public override void SetIndex(int index, bool confirmed)
		{
			// Only a confirmed pick of the index that is already selected sends it; the first pick
			// just moves the selection through base.SetIndex.
			if (confirmed && Index == index)
			{
				ConfirmSelection();
			}
			base.SetIndex(index, confirmed);
		}
		
		public void SetItems(int[] newItems)
		{
			items = newItems;
			// Centres the 210-pixel frame (4 × 50 + 10): with CenterX 160, gridX = 160 − 105 = 55.
			gridX = GameScreen.CenterX - (cellSize * columns + 10) / 2;
			gridY = GameScreen.ViewHeight / 2 - cellSize * visibleRows / 2 + 20;
			gridWidth = cellSize * columns + 10;
			// Rounds up to whole rows: 10 items give 10 / 4 = 2 with remainder 2, so 3 rows.
			int rows = items.Length / columns;
			if (items.Length % columns != 0)
			{
				rows++;
			}
			GameScreen.HudPanel.Setup(gridX, gridY, cellSize, cellSize, columns * cellSize, rows * cellSize, cellSize * columns, gridHeight - Controller.Lives, newItems.Length);
		}
		
		public override void Tick()
		{
            if (GameScreen.IsTouchBegan)
            {
                // The hit area reaches 10 pixels beyond the grid on each side, the same rectangle
                // Draw uses for the frame.
                if (!GameScreen.IsPointInRectInt(gridX - 10, gridY, gridWidth + 20, gridHeight))
                {
                    isClosing = true;
                    closeTimer = 5;
                    GameScreen.IsTouchBegan = false;
                }
            }
            if (isClosing)
            {
                if (GameScreen.IsTouchActive)
                {
                    if (closeTimer == 5)
                    {
                        if (GameScreen.IsPointInRectInt(gridX - 10, gridY, gridWidth + 20, gridHeight))
                        {
                            closeTimer = 0;
                        }
                    }
                }
                // The armed close completes here only if closeTimer is still 5; either way the
                // drag flag is consumed and closing ends.
                if (GameScreen.IsDragging)
                {
                    GameScreen.IsDragging = false;
                    isClosing = false;
                    if (closeTimer == 5)
                    {
                        GameScreen.HudPanel.Stop();
                        previousScreen.Show();
                    }
                }
            }
			base.Tick();
		}
		
		public override void Update2()
		{
			// While not closing, closeTimer counts down once per call; on the call where it
			// reaches 0 the previous screen is not updated.
			if (!isClosing && closeTimer > 0)
			{
				closeTimer--;
				if (closeTimer == 0)
				{
					return;
				}
			}
			previousScreen.Update2();
		}

		public override void Draw(GuiPainter painter)
		{
			// Resets translation and clip to the full screen so the previous screen draws
			// underneath the grid.
			painter.Translate(0, 0);
			painter.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight);
			previousScreen.Draw(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, gridX - 10, gridY, gridWidth + 20, gridHeight, closeTimer / 3, false);
            DrawGrid(painter);
			base.Draw(painter);
		}
		
		private void DrawGrid(GuiPainter painter)
		{
			painter.Translate(GameScreen.CenterX - (cellSize * columns + 10) / 2 + 4, GameScreen.HudPanel.OriginY);
			painter.SetClip(0, 10, cellSize * columns + 2, GameScreen.HudPanel.ViewWidth - 10);
			// The whole grid is shifted up by the shared scroll offset, so cell coordinates below
			// are content coordinates.
			painter.Translate(1, -GridScroller.HorizontalScroll);
			if (!IsPaused)
			{
				// The cursor sits at the centre of its cell: Index 6 is column 2, row 1, so it is
				// drawn at (125, 75).
				painter.DrawImageAt(cursorImage, Index % columns * cellSize + cellSize / 2, Index / columns * cellSize + cellSize / 2, 3);
			}
			// Draws one row above and two rows below the visible rows. Scroll 120 gives start 120
			// / 50 × 4 − 4 = 4 and end 4 + 16 + 8 = 28, capped at items.Length.
			int start = GridScroller.HorizontalScroll / cellSize * columns - columns;
			if (start < 0)
			{
				start = 0;
			}
			int end = start + visibleRows * columns + columns * 2;
			if (end > items.Length)
			{
				end = items.Length;
			}
            for (int i = start; i < end; i++)
            {
				tileSheet.DrawTileScaled(items[i], i % columns * cellSize + cellSize / 2, i / columns * cellSize + cellSize / 2, 0, 3, painter);
            }
			for (int j = start; j < end; j++)
			{
				// Each cell is labelled with its index, centred vertically, and raised 2 more
				// pixels when Controller.Difficulty is 1.
				Fonts.FontRenderer.DrawText(painter, string.Concat(j),
                    j % columns * cellSize + cellSize / 2, 
                    j / columns * cellSize + cellSize / 2 - Controller.TextHeight / 2 - ((Controller.Difficulty == 1) ? 2 : 0), 2);
			}
		}
	}
}
