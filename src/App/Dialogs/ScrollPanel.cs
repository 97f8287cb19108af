/*
 * Shows a centred panel with an icon, a wrapped message, a title, an actor's overlay and a
 * scrollable list of DrawCommand labels, and runs the tapped command. Show sets the content and
 * makes the panel the overlay. Tick turns drags into scrolling and a release into a fling or a
 * selection. Update3 counts down a delayed selection and calls UpdateScroll for fling and
 * spring-back. Here scrollTarget is the drawn offset and scrollPosition the resting point it
 * springs towards, the reverse of ScrollableListMenu's naming.
 */
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;

namespace App.Dialogs
{
	public class ScrollPanel : App.Core.ScreenBase
	{
		public static ScrollPanel Instance;

		private int actorId;

		private int panelX;

		private int panelY;

		private int panelWidth;

		private int panelHeight;

		private int listX;

		private int listY;

		private int listWidth;

		private int listHeight;

		private int rowHeight;

		private int selectedIndex;

		private string title;

		private string[] messageLines;

		/// <summary>
		/// Indexed like items; true makes SelectItem open the wait box instead of clearing the
		/// overlay.
		/// </summary>
		private bool[] closesToHome;

		private TextureImage listBackground;

		private TextureImage iconImage;

		private int dragAnchor;

		private int flingStart;

		private int selectDelay;

		private int lastPointerY;

		private bool isDraggingList;

		/// <summary>
		/// Set when a touch lands during a fling, so that touch stops the fling without bringing up
		/// a row highlight.
		/// </summary>
		private bool wasFlinging;

		private long touchStartFrame;

		private long frameCounter;

		private long flingStartFrame;

		/// <summary>
		/// Set by Tick on release and decayed by UpdateScroll; the list moves a tenth of it per
		/// call while in range.
		/// </summary>
		private int flingVelocity;

		public int scrollPosition;

		public int scrollTarget;

		public int scrollVelocity;

		public int scrollAcceleration;

		public int scrollLimit;

		public static TileSheet frameSprite;

		private ObjectList items = new ObjectList();

		public static ScrollPanel GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new ScrollPanel();
		}

		static ScrollPanel()
		{
			// One 20×20 tile sheet shared by every instance, laid out the way DrawNinePatch reads
			// it.
			frameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetFrameTilesImage()), 20, 20);
		}

		public ScrollPanel()
		{
			panelWidth = 250;
			panelHeight = 187;
			// Centred on screen; the list sits 13 px from the panel's right edge, so listX is 250
			// - 160 - 13 = 77.
			panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
			panelY = (GameScreen.ScreenHeight - panelHeight) / 2;
			listY = 75;
			listWidth = 160;
			listX = panelWidth - listWidth - 13;
			rowHeight = 30;
			listHeight = 100;
		}

		public void Show(ObjectList commands, int actor, string caption, string message, bool[] homeFlags)
		{
			if (listBackground == null)
			{
				listBackground = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetListBackgroundImage());
				iconImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetPanelIconImage());
			}
			items = commands;
			selectedIndex = -1;
			closesToHome = homeFlags;
			actorId = actor;
			// Scrolling stops when the last row is 20 px above the list bottom: 5 rows give 150 -
			// 80 = 70, while 2 rows give -20, clamped to 0.
			scrollLimit = commands.GetCount() * rowHeight - (listHeight - 20);
			if (scrollLimit < 0)
			{
				scrollLimit = 0;
			}
			title = caption;
			// The message wraps at 180 px, leaving room beside the icon.
			messageLines = Fonts.Small.WrapLines(message, panelWidth - 70);
			SetAsCurrent();
		}

		public override void Update3()
		{
			if (selectDelay > 0)
			{
				selectDelay--;
				if (selectDelay == 0)
				{
					this.SelectItem();
				}
			}
			this.UpdateScroll();
		}

		public override void Tick()
		{
			frameCounter++;
			if (GameScreen.IsTouchBegan)
			{
				lastPointerY = GameScreen.PointerStartY;
				wasFlinging = false;
				// Only touches inside the list consume IsTouchBegan and start a list drag; other
				// touches stay for the close check at the end.
				if (GameScreen.PointInRectInt(panelX + listX, panelY + listY, listWidth, listHeight))
				{
					if (flingVelocity != 0)
					{
						wasFlinging = true;
					}
					GameScreen.IsTouchBegan = false;
					// The next frame's movement is added to this anchor.
					dragAnchor = scrollPosition;
					touchStartFrame = frameCounter;
					isDraggingList = true;
				}
			}
			if (isDraggingList)
			{
				int deltaY = lastPointerY - GameScreen.PointerY;
				lastPointerY = GameScreen.PointerY;
				long heldFrames = frameCounter - touchStartFrame;
				if (GameScreen.IsTouchActive)
				{
					// The fling start point is sampled every second frame, so a release measures
					// distance over the last one or two frames.
					if (frameCounter % 2 == 0)
					{
						flingStart = GameScreen.PointerY;
						flingStartFrame = frameCounter;
					}
					flingVelocity = 0;
					// Rows start 10 px below the list top, plus the scroll; e.g. scrollPosition 40
					// and the pointer 25 px below listTop give (40 + 25) / 30 = row 2.
					if (TrigMath.Abs(deltaY) < 10)
					{
						int listTop = panelY + listY + 10;
						int step = rowHeight;
						int row = (scrollPosition + GameScreen.PointerY - listTop) / step;
						if (row >= 0 && row < items.GetCount())
						{
							selectedIndex = row;
						}
					}
					// IsPaused serves here as the flag that hides the highlight: a 10 px drag
					// hides it, and a still press held 4 to 7 frames on a row shows it unless the
					// press stopped a fling.
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10)
					{
						IsPaused = true;
					}
					else if (heldFrames > 3 && heldFrames < 8)
					{
						int listTop = panelY + listY + 10;
						int step = rowHeight;
						int row = (scrollPosition + GameScreen.PointerY - listTop) / step;
						if (row >= 0 && row < items.GetCount() && !wasFlinging)
						{
							IsPaused = false;
						}
					}
					if (scrollPosition < 0 || scrollPosition > scrollLimit)
					{
						scrollPosition = dragAnchor + deltaY / 2;
						dragAnchor = scrollPosition;
					}
					else
					{
						// The list follows half of each frame's pointer movement, and the drawn
						// offset snaps to it while the finger is down.
						scrollPosition = dragAnchor + deltaY / 2;
						dragAnchor = scrollPosition;
					}
					scrollTarget = scrollPosition;
				}
				// Only a release inside the panel ends the list drag.
				if (GameScreen.IsDragging && GameScreen.PointInRectInt(panelX, panelY, panelWidth, panelHeight))
				{
					wasFlinging = false;
					int elapsed = (int)(frameCounter - flingStartFrame);
					int distance = flingStart - GameScreen.PointerY;
					// A fling needs over 40 px since the last sample, under 10 frames, and a
					// position strictly inside the range; e.g. 60 px over 2 frames gives 60 / 2 *
					// 10 = 300.
					if (TrigMath.Abs(distance) > 40 && elapsed < 10 && scrollPosition > 0 && scrollPosition < scrollLimit)
					{
						flingVelocity = distance / elapsed * 10;
					}
					flingStartFrame = -1L;
					// A still release selects: within 4 frames it shows the highlight and runs the
					// command 5 Update3 calls later, so the highlight is seen; a longer hold runs
					// it at once only if the highlight is showing.
					if (TrigMath.Abs(deltaY) < 10)
					{
						if (heldFrames <= 4)
						{
							IsPaused = false;
							selectDelay = 5;
						}
						else if (!IsPaused)
						{
							this.SelectItem();
						}
					}
					isDraggingList = false;
					GameScreen.IsDragging = false;
					return;
				}
			}
			else if (GameScreen.IsDragging && !GameScreen.PointInRectInt(panelX, panelY, panelWidth, panelHeight))
			{
				// A release outside the panel while no list drag is running closes the panel.
				GameScreen.IsDragging = false;
				GameScreen.OverlayScreen = null;
			}
		}

		private void SelectItem()
		{
			if (selectedIndex < 0)
			{
				return;
			}
			// closesToHome must hold an entry for each selectable index.
			if (!closesToHome[selectedIndex])
			{
				GameScreen.OverlayScreen = null;
			}
			else
			{
				GameScreen.OpenWaitBox();
			}
			DrawCommand command = (DrawCommand)items.GetAt(selectedIndex);
			command.Invoke();
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawFrame(painter, panelX, panelY, panelWidth, panelHeight, -1, false);
			painter.Translate(panelX, panelY);
			painter.DrawImageAt(iconImage, 12f, 12f, 0);
			for (int line = 0; line < messageLines.Length; line++)
			{
				// The lines are stacked around y 37 inside the panel and shifted 10 px down when
				// Controller.Difficulty is 1.
				Fonts.Small.DrawString(painter, messageLines[line], 20f, (float)(37 - messageLines.Length * Fonts.Small.LineHeight() / 2 + line * Controller.LineSpacing + ((Controller.Difficulty == 1) ? 10 : 0)), 0);
			}
			Actor actor = GameState.GetActor(actorId);
			Fonts.Default.DrawString(painter, title, (float)(listX / 2), (float)(listY + listHeight / 2 - Controller.TextHeight - 20), 2);
			// actor.PosX is used as the vertical offset below the title.
			actor.DrawOverlay(painter, listX / 2, listY + listHeight / 2 + actor.PosX, false);
			painter.Translate(listX, listY);
			painter.DrawImageAt(listBackground, 0f, 0f, 0);
			// The clip and the 10 px row start match Tick's hit test, which adds 10 to the list
			// top.
			painter.SetClip(0, 5, panelWidth, listHeight - 10);
			painter.Translate(0, -scrollTarget);
			for (int i = 0; i < items.GetCount(); i++)
			{
				DrawCommand command = (DrawCommand)items.GetAt(i);
				if (i == selectedIndex && !IsPaused)
				{
					painter.SetColor(16115642);
					painter.DrawSolidRect(4f, (float)(10 + i * rowHeight), (float)(listWidth - 6), (float)rowHeight);
				}
				Fonts.Default.DrawString(painter, command.Label, 10f, (float)(10 + i * rowHeight + rowHeight / 2 - Controller.TextHeight / 2), 0);
			}
			base.Draw(painter);
		}

		/// <summary>
		/// Draws a frame from an 8-tile sheet: tiles 0, 2, 5 and 7 are the corners, 1 and 6 the top
		/// and bottom edges, 3 and 4 the left and right edges; fillColor -1 leaves the inside
		/// unfilled.
		/// </summary>
		public static void DrawNinePatch(GuiPainter painter, int x, int y, int width, int height, TileSheet sheet, int fillColor)
		{
			sheet.DrawTile(0, x, y, 0, painter);
			sheet.DrawTile(2, x + width - sheet.TileWidth, y, 0, painter);
			sheet.DrawTile(5, x, y + height - sheet.TileHeight, 0, painter);
			sheet.DrawTile(7, x + width - sheet.TileWidth, y + height - sheet.TileHeight, 0, painter);
			// Whole edge tiles fill the span, then one more tile placed against the far corner
			// covers any remainder by overlapping the last; e.g. width 90 with 20 px tiles puts
			// top edges at x+20, x+40 and x+50.
			for (int column = 0; column < (width - sheet.TileWidth * 2) / sheet.TileWidth; column++)
			{
				sheet.DrawTile(1, x + (column + 1) * sheet.TileWidth, y, 0, painter);
				sheet.DrawTile(6, x + (column + 1) * sheet.TileWidth, y + height - sheet.TileHeight, 0, painter);
			}
			sheet.DrawTile(1, x + width - sheet.TileWidth * 2, y, 0, painter);
			sheet.DrawTile(6, x + width - sheet.TileWidth * 2, y + height - sheet.TileHeight, 0, painter);
			for (int row = 0; row < (height - sheet.TileHeight * 2) / sheet.TileHeight; row++)
			{
				sheet.DrawTile(3, x, y + (row + 1) * sheet.TileHeight, 0, painter);
				sheet.DrawTile(4, x + width - sheet.TileWidth, y + (row + 1) * sheet.TileHeight, 0, painter);
			}
			sheet.DrawTile(3, x, y + height - sheet.TileHeight * 2, 0, painter);
			sheet.DrawTile(4, x + width - sheet.TileWidth, y + height - sheet.TileHeight * 2, 0, painter);
			if (fillColor != -1)
			{
				painter.SetColor(fillColor);
				painter.DrawSolidRect((float)(x + sheet.TileWidth), (float)(y + sheet.TileHeight), (float)(width - sheet.TileWidth * 2), (float)(height - sheet.TileHeight * 2));
			}
		}

		/// <summary>
		/// While flinging, the drawn offset moves by velocity/10 in range; past either end the
		/// velocity loses a quarter per call and moves the offset by velocity/20, and at 50 px
		/// (half the list height) of overscroll the fling stops and the rest point is set to that
		/// end.
		/// </summary>
		public void UpdateScroll()
		{
			if (flingVelocity != 0)
			{
				if (scrollTarget < 0 || scrollTarget > scrollLimit)
				{
					flingVelocity -= flingVelocity / 4;
					scrollTarget += flingVelocity / 20;
					if (flingVelocity / 10 <= 1)
					{
						flingVelocity = 0;
					}
				}
				if (scrollTarget < 0)
				{
					if (scrollTarget < -listHeight / 2)
					{
						scrollTarget = -listHeight / 2;
						scrollPosition = 0;
						flingVelocity = 0;
					}
				}
				else if (scrollTarget > scrollLimit)
				{
					if (scrollTarget > scrollLimit + listHeight / 2)
					{
						scrollTarget = scrollLimit + listHeight / 2;
						scrollPosition = scrollLimit;
						flingVelocity = 0;
					}
				}
				else
				{
					scrollTarget += flingVelocity / 10;
				}
				scrollPosition = scrollTarget;
				// Decays by a tenth per call, e.g. 300, 270, 243, and stops once under 10 in
				// magnitude.
				flingVelocity -= flingVelocity / 10;
				if (flingVelocity / 10 == 0)
				{
					flingVelocity = 0;
				}
			}
			else if (scrollTarget < 0)
			{
				// Without a fling, an overscrolled offset gets its rest point set to the nearest
				// end, and the spring below pulls it back.
				scrollPosition = 0;
			}
			else if (scrollTarget > scrollLimit)
			{
				scrollPosition = scrollLimit;
			}
			if (scrollTarget != scrollPosition)
			{
				// Spring step: acceleration is four times the gap and velocity is kept in
				// sixteenths, so the shift moves whole pixels and the mask carries the 0–15
				// remainder. E.g. offset -40 and rest 0: acceleration 160, offset -30, velocity 0;
				// next acceleration 120, offset -23, velocity 8.
				scrollAcceleration = scrollPosition - scrollTarget << 2;
				scrollVelocity += scrollAcceleration;
				scrollTarget += scrollVelocity >> 4;
				scrollVelocity &= 15;
			}
		}
	}
}
