/*
 * One menu of DrawCommand entries with two layouts: a vertical list of labels opened by Open, or,
 * when isExpanded, a horizontal row of slots where each command renders itself, opened by
 * OpenWithLayout, with a separate layout when GameState.CurrentMode is 25 and useAltLayout is off.
 * Tick turns touches into drags, flings, highlights and selections on the axis the layout uses.
 * Update3 counts down a delayed close and calls UpdateScroll, which drives both axes by the same
 * fling and spring rules. scrollPosition and crossScrollPosition are the drawn offsets, and the
 * targets are their resting points.
 */
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;

namespace App.Dialogs
{
	public class ScrollableListMenu : App.Core.ScreenBase
	{
		public static ScrollableListMenu Instance;

		private int menuX = 0;

		private int menuY = 0;

		private int menuWidth;

		private int menuHeight;

		private int itemSize;

		private int defaultWidth;

		private int rowStartX;

		private ObjectList items;

		public int scrollTarget;

		public int scrollPosition;

		public int scrollVelocity;

		public int scrollAcceleration;

		public int scrollLimit;

		public int crossScrollTarget;

		public int crossScrollPosition;

		public int crossScrollVelocity;

		public int crossScrollAcceleration;

		public int crossScrollLimit;

		/// <summary>
		/// -1 means none, and CloseMenu then runs nothing.
		/// </summary>
		public int selectedIndex;

		/// <summary>
		/// The visible list height; it sets scrollLimit and the overscroll cap past the end.
		/// </summary>
		public int scrollMargin;

		public int crossScrollMargin;

		/// <summary>
		/// True hides the highlight; a still press in Tick clears it.
		/// </summary>
		private bool hideSelection;

		public bool isExpanded;

		public bool useAltLayout;

		private TextureImage slotImage;

		public TextureImage icon;

		/// <summary>
		/// Counts down in Update3; reaching 0 calls CloseMenu, giving a quick tap a few frames of
		/// visible highlight.
		/// </summary>
		private int closeDelay;

		private bool isDraggingVertical;

		private bool wasFlinging;

		private bool touchStarted;

		private bool isDraggingHorizontal;

		private int dragAnchor;

		private int crossFlingStart;

		private int lastPointerY;

		private int flingStart;

		private int lastPointerX;

		private long touchStartFrame;

		private long frameCounter;

		private long flingStartFrame;

		private int crossFlingVelocity;

		private int flingVelocity;

		public static ScrollableListMenu GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new ScrollableListMenu();
		}

		public ScrollableListMenu()
		{
			// List layout: 175×200 with 35 px rows, so 185 px of rows are visible.
			menuWidth = (defaultWidth = 175);
			menuHeight = 200;
			itemSize = 35;
			scrollMargin = menuHeight - 15;
			crossScrollMargin = menuWidth - 15;
			slotImage = TextureImage.LoadResource(StringResources.GetMenuSlotImage());
		}

		/// <summary>
		/// Restores the list sizes that OpenWithLayout changes and clears the selection.
		/// </summary>
		private void ResetLayout()
		{
			menuWidth = (defaultWidth = 175);
			menuHeight = 200;
			itemSize = 35;
			scrollMargin = menuHeight - 15;
			crossScrollMargin = menuWidth - 15;
			selectedIndex = -1;
		}

		public void Open(ObjectList commands)
		{
			useAltLayout = false;
			if (isExpanded)
			{
				isExpanded = false;
			}
			ResetLayout();
			items = commands;
			// E.g. 8 rows give 280 - 185 = 95; five or fewer rows fit and clamp to 0.
			scrollLimit = commands.GetCount() * itemSize - scrollMargin;
			if (scrollLimit < 0)
			{
				scrollLimit = 0;
			}
			scrollPosition = (scrollTarget = 0);
			hideSelection = true;
			if (menuWidth != defaultWidth)
			{
				menuWidth = defaultWidth;
			}
			for (int i = 0; i < commands.GetCount(); i++)
			{
				DrawCommand command = (DrawCommand)commands.GetAt(i);
				// The width grows to the widest label plus 20 px, but never below 175.
				if (menuWidth < Fonts.Default.MeasureWidth(command.Label) + 20)
				{
					menuWidth = Fonts.Default.MeasureWidth(command.Label) + 20;
				}
			}
			// The top-left corner is centred horizontally from ScreenWidth and vertically from
			// ViewHeight.
			menuX = GameScreen.ScreenWidth / 2 - menuWidth / 2;
			menuY = GameScreen.ViewHeight / 2 - menuHeight / 2;
			SetAsCurrent();
		}

		public void OpenWithLayout(ObjectList commands, bool expanded)
		{
			useAltLayout = false;
			isExpanded = expanded;
			// In this mode menuX and menuY are the screen centre rather than a corner; the row and
			// its hit area are laid out around them.
			menuX = GameScreen.ScreenWidth / 2;
			menuY = GameScreen.ViewHeight / 2;
			items = commands;
			hideSelection = true;
			selectedIndex = -1;
			menuWidth = GameScreen.ScreenWidth;
			if (!expanded)
			{
				itemSize = 38;
			}
			else
			{
				itemSize = slotImage.TileHeight();
			}
			menuHeight = itemSize;
			// Must follow the items assignment, since SetItemSize reads the count.
			this.SetItemSize(itemSize);
			crossScrollMargin = menuWidth - 15;
			SetAsCurrent();
		}

		public void SetItemSize(int size)
		{
			menuHeight = (itemSize = size);
			// The scroll range is the row width minus the part left of centre; e.g. 5 items of 38
			// px give 5·43 - 2·43 = 129.
			crossScrollLimit = items.GetCount() * (size + 5) - items.GetCount() / 2 * (size + 5);
			if (crossScrollLimit < 0)
			{
				crossScrollLimit = 0;
			}
			crossScrollPosition = (crossScrollTarget = 0);
			// The row starts count/2 slots left of centre, so with 5 items item 2 starts at menuX.
			rowStartX = menuX - items.GetCount() / 2 * (size + 5);
		}

		public override void Update3()
		{
			if (closeDelay > 0)
			{
				closeDelay--;
				if (closeDelay == 0)
				{
					this.CloseMenu();
				}
			}
			this.UpdateScroll();
		}

		/// <summary>
		/// Same fling and spring as ScrollPanel, but the drawn offset is scrollPosition: overscroll
		/// is capped at -menuHeight/2 at the top and at scrollMargin/2 past the limit, and
		/// springing back to an end waits until the vertical drag ends.
		/// </summary>
		public void UpdateScroll()
		{
			if (flingVelocity != 0)
			{
				if (scrollPosition < 0 || scrollPosition > scrollLimit)
				{
					flingVelocity -= flingVelocity / 4;
					scrollPosition += flingVelocity / 20;
					if (flingVelocity / 10 <= 1)
					{
						flingVelocity = 0;
					}
				}
				if (scrollPosition < 0)
				{
					if (scrollPosition < -menuHeight / 2)
					{
						scrollPosition = -menuHeight / 2;
						scrollTarget = 0;
						flingVelocity = 0;
					}
				}
				else if (scrollPosition > scrollLimit)
				{
					if (scrollPosition > scrollLimit + scrollMargin / 2)
					{
						scrollPosition = scrollLimit + scrollMargin / 2;
						scrollTarget = scrollLimit;
						flingVelocity = 0;
					}
				}
				else
				{
					scrollPosition += flingVelocity / 10;
				}
				scrollTarget = scrollPosition;
				flingVelocity -= flingVelocity / 10;
				if (flingVelocity / 10 == 0)
				{
					flingVelocity = 0;
				}
			}
			else if (!isDraggingVertical)
			{
				if (scrollPosition < 0)
				{
					scrollTarget = 0;
				}
				else if (scrollPosition > scrollLimit)
				{
					scrollTarget = scrollLimit;
				}
			}
			if (scrollPosition != scrollTarget)
			{
				// The drawn offset moves toward its rest point by about a quarter of the gap per
				// call, carrying the sixteenths remainder in the velocity.
				scrollAcceleration = scrollTarget - scrollPosition << 2;
				scrollVelocity += scrollAcceleration;
				scrollPosition += scrollVelocity >> 4;
				scrollVelocity &= 15;
			}
			// The horizontal axis repeats the vertical rules, with crossScrollMargin as the
			// overscroll bound.
			if (crossFlingVelocity != 0)
			{
				if (crossScrollPosition < 0 || crossScrollPosition > crossScrollLimit)
				{
					crossFlingVelocity -= crossFlingVelocity / 4;
					crossScrollPosition += crossFlingVelocity / 20;
					if (crossFlingVelocity / 10 <= 1)
					{
						crossFlingVelocity = 0;
					}
				}
				if (crossScrollPosition < 0)
				{
					if (crossScrollPosition < -crossScrollMargin / 2)
					{
						crossScrollPosition = -crossScrollMargin / 2;
						crossScrollTarget = 0;
						crossFlingVelocity = 0;
					}
				}
				else if (crossScrollPosition > crossScrollLimit)
				{
					if (crossScrollPosition > crossScrollLimit + crossScrollMargin / 2)
					{
						crossScrollPosition = crossScrollLimit + crossScrollMargin / 2;
						crossScrollTarget = crossScrollLimit;
						crossFlingVelocity = 0;
					}
				}
				else
				{
					crossScrollPosition += crossFlingVelocity / 10;
				}
				crossScrollTarget = crossScrollPosition;
				crossFlingVelocity -= crossFlingVelocity / 10;
				if (crossFlingVelocity / 10 == 0)
				{
					crossFlingVelocity = 0;
				}
			}
			else if (!isDraggingHorizontal)
			{
				if (crossScrollPosition < 0)
				{
					crossScrollTarget = 0;
				}
				else if (crossScrollPosition > crossScrollLimit)
				{
					crossScrollTarget = crossScrollLimit;
				}
			}
			if (crossScrollPosition != crossScrollTarget)
			{
				crossScrollAcceleration = crossScrollTarget - crossScrollPosition << 2;
				crossScrollVelocity += crossScrollAcceleration;
				crossScrollPosition += crossScrollVelocity >> 4;
				crossScrollVelocity &= 15;
			}
		}

		public void CloseMenu()
		{
			isDraggingVertical = false;
			GameScreen.OverlayScreen = null;
			// closed before its command runs: a command that opens this menu again as a row of icons (ItemBoxWindow.ShowPrompt) keeps it
			isExpanded = false;
			// Invokes only for an index inside 0..count-1.
			if (selectedIndex < items.GetCount() && selectedIndex != -1)
			{
				DrawCommand command = (DrawCommand)items.GetAt(selectedIndex);
				command.Invoke();
			}
		}

		public override void Tick()
		{
			frameCounter++;
			// Every new touch is consumed here, whether or not it hits the menu.
			if (GameScreen.IsTouchBegan)
			{
				touchStarted = true;
				GameScreen.IsTouchBegan = false;
				// List mode: a press inside the menu starts a vertical drag from the current rest
				// point; a press during a fling only stops it.
				if (GameScreen.PointInRectInt(menuX, menuY, menuWidth, menuHeight) && !isExpanded)
				{
					isDraggingVertical = true;
					lastPointerY = GameScreen.PointerStartY;
					wasFlinging = false;
					if (flingVelocity != 0)
					{
						wasFlinging = true;
					}
					dragAnchor = scrollTarget;
					touchStartFrame = frameCounter;
					isDraggingVertical = true;
				}
				// Row mode: the hit area spans the whole row centred on menuX, itemSize tall from
				// menuY - itemSize/2.
				if (GameScreen.PointInRectInt(menuX - items.GetCount() / 2 * (itemSize + 5), menuY - itemSize / 2, items.GetCount() * (itemSize + 5), itemSize) && isExpanded)
				{
					isDraggingHorizontal = true;
					lastPointerX = GameScreen.PointerStartX;
					wasFlinging = false;
					if (crossFlingVelocity != 0)
					{
						wasFlinging = true;
					}
					dragAnchor = crossScrollTarget;
					touchStartFrame = frameCounter;
				}
				// Mode 25 adds a hit strip two slot widths wide across the screen centre, placed
				// from the tile size of the background sprite that Draw's mode-25 branch loads.
				if (GameState.CurrentMode == 25 && !useAltLayout && isExpanded)
				{
					int slotWidth = PathWalker.LoadSprite((short)6007).Texture.TileWidth() / 3 + 5;
					int slotHeight = PathWalker.LoadSprite((short)6007).Texture.TileWidth() * 2 / 3 - 5;
					int areaX = GameScreen.ScreenWidth / 2 - slotWidth * 2 / 2;
					int spriteY = GameScreen.ScreenHeight / 2 - PathWalker.LoadSprite((short)6007).Texture.TileHeight() / 2;
					int areaY = spriteY + PathWalker.LoadSprite((short)6007).Texture.TileHeight() - (GameScreen.ScreenHeight - (spriteY + PathWalker.LoadSprite((short)6007).Texture.TileHeight())) / 2 / 2 - (PathWalker.LoadSprite((short)6007).Texture.TileHeight() / 3 - 5) / 2;
					if (GameScreen.PointInRectInt(areaX, areaY, slotWidth * 2, slotHeight))
					{
						isDraggingHorizontal = true;
						lastPointerX = GameScreen.PointerStartX;
						wasFlinging = false;
						if (crossFlingVelocity != 0)
						{
							wasFlinging = true;
						}
						dragAnchor = crossScrollTarget;
						touchStartFrame = frameCounter;
					}
				}
			}
			if (isDraggingVertical)
			{
				int deltaY = lastPointerY - GameScreen.PointerY;
				lastPointerY = GameScreen.PointerY;
				long heldFrames = frameCounter - touchStartFrame;
				if (GameScreen.IsTouchActive)
				{
					// The fling start is sampled on every held frame, so a release measures the
					// distance since the previous frame.
					flingStart = GameScreen.PointerY;
					flingStartFrame = frameCounter;
					flingVelocity = 0;
					if (TrigMath.Abs(deltaY) < 10)
					{
						int listTop = menuY + 10;
						// Rows begin 10 px below menuY, as Draw places them; e.g. rest point 70
						// with the pointer 40 px below that top gives 110 / 35 = row 3.
						int row = (scrollTarget + GameScreen.PointerY - listTop) / itemSize;
						if (row >= 0 && row < items.GetCount())
						{
							selectedIndex = row;
						}
					}
					// A 10 px drag hides the highlight; a still press held 4 to 7 frames on a row
					// shows it unless the press stopped a fling.
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10)
					{
						hideSelection = true;
					}
					else if (heldFrames > 3 && heldFrames < 8)
					{
						int listTop = menuY + 10;
						int row = (scrollTarget + GameScreen.PointerY - listTop) / itemSize;
						if (row >= 0 && row < items.GetCount() && !wasFlinging)
						{
							hideSelection = false;
						}
					}
					if (scrollTarget < 0 || scrollTarget > scrollLimit)
					{
						scrollTarget = dragAnchor + deltaY / 2;
						dragAnchor = scrollTarget;
					}
					else
					{
						// The list follows half of each frame's pointer movement, and the drawn
						// offset snaps to it while held.
						scrollTarget = dragAnchor + deltaY / 2;
						dragAnchor = scrollTarget;
					}
					scrollPosition = scrollTarget;
				}
				if (GameScreen.IsDragging)
				{
					isDraggingVertical = false;
					GameScreen.IsTouchBegan = false;
					// handled stays 0 only when the release is neither a drag over 10 px, a tap,
					// nor a highlighted hold; such a release closes the menu without running
					// anything.
					int handled = 0;
					wasFlinging = false;
					int elapsed = (int)(frameCounter - flingStartFrame);
					int distance = flingStart - GameScreen.PointerY;
					// E.g. 60 px over 2 frames gives a fling velocity of 60 / 2 * 10 = 300,
					// applied only strictly inside the scroll range.
					if (TrigMath.Abs(distance) > 40 && elapsed < 10 && scrollTarget > 0 && scrollTarget < scrollLimit)
					{
						flingVelocity = distance / elapsed * 10;
					}
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) > 10)
					{
						handled = 1;
					}
					flingStartFrame = -1L;
					if (TrigMath.Abs(deltaY) < 10)
					{
						// Within 4 frames, a still release shows the highlight and closes 5
						// Update3 calls later; a longer hold closes at once only if the highlight
						// is showing.
						if (heldFrames <= 4)
						{
							hideSelection = false;
							closeDelay = 5;
							handled = 1;
						}
						else if (!hideSelection)
						{
							this.CloseMenu();
							handled = 1;
						}
					}
					isDraggingVertical = false;
					touchStarted = false;
					GameScreen.IsDragging = false;
					if (handled == 0)
					{
						GameScreen.OverlayScreen = null;
						return;
					}
				}
			}
			if (isDraggingHorizontal)
			{
				int deltaX = lastPointerX - GameScreen.PointerX;
				lastPointerX = GameScreen.PointerX;
				long heldFrames = frameCounter - touchStartFrame;
				if (GameScreen.IsTouchActive)
				{
					crossFlingStart = GameScreen.PointerX;
					flingStartFrame = frameCounter;
					crossFlingVelocity = 0;
					if (TrigMath.Abs(deltaX) < 10)
					{
						// Mode-25 columns use a slot width taken from another sprite's tile size,
						// with a 5 px padded step and one column subtracted; other layouts divide
						// the distance from the row's left end by itemSize, e.g. 5 items of 38 px
						// at menuX 240 with no scroll: left end 240 - 81 = 159, so the pointer at
						// 240 gives 81 / 38 = column 2.
						int slotWidth = PathWalker.LoadSprite((short)6003).Texture.TileWidth() * 2 / 3 - 5;
						int slotStep = PathWalker.LoadSprite((short)6003).Texture.TileWidth() * 2 / 3 - 5;
						int rowStart = GameScreen.ScreenWidth / 2 - slotWidth + 5;
						int column;
						if (GameState.CurrentMode == 25 && !useAltLayout)
						{
							column = (crossScrollTarget + GameScreen.PointerX - (rowStart - (items.GetCount() / 2 * slotStep + 5))) / (slotStep + 5) - 1;
						}
						else
						{
							column = (crossScrollTarget + GameScreen.PointerX - (menuX - (items.GetCount() / 2 * itemSize + 5))) / itemSize;
						}
						if (column >= 0 && column < items.GetCount())
						{
							selectedIndex = column;
						}
					}
					if (TrigMath.Abs(GameScreen.GetDragDeltaX()) >= 10)
					{
						hideSelection = true;
					}
					else if (heldFrames > 3 && heldFrames < 8)
					{
						int column = (crossScrollTarget + GameScreen.PointerX - (menuX - (items.GetCount() / 2 * itemSize + 5))) / itemSize;
						if (column >= 0 && column < items.GetCount() && !wasFlinging)
						{
							hideSelection = false;
						}
					}
					if (crossScrollTarget < 0 || crossScrollTarget > crossScrollLimit)
					{
						crossScrollTarget = dragAnchor + deltaX / 2;
						dragAnchor = crossScrollTarget;
					}
					else
					{
						crossScrollTarget = dragAnchor + deltaX / 2;
						dragAnchor = crossScrollTarget;
					}
					crossScrollPosition = crossScrollTarget;
				}
				// The release mirrors the vertical one, using x distances on the horizontal
				// scroll.
				if (GameScreen.IsDragging)
				{
					isDraggingHorizontal = false;
					GameScreen.IsTouchBegan = false;
					int handled = 0;
					wasFlinging = false;
					int elapsed = (int)(frameCounter - flingStartFrame);
					int distance = crossFlingStart - GameScreen.PointerX;
					if (TrigMath.Abs(distance) > 40 && elapsed < 10 && crossScrollTarget > 0 && crossScrollTarget < crossScrollLimit)
					{
						crossFlingVelocity = distance / elapsed * 10;
					}
					if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > 10)
					{
						handled = 1;
					}
					flingStartFrame = -1L;
					if (TrigMath.Abs(deltaX) < 10)
					{
						if (heldFrames <= 4)
						{
							hideSelection = false;
							closeDelay = 5;
							handled = 1;
						}
						else if (!hideSelection)
						{
							this.CloseMenu();
							handled = 1;
						}
					}
					touchStarted = false;
					GameScreen.IsDragging = false;
					if (handled == 0)
					{
						GameScreen.OverlayScreen = null;
						return;
					}
				}
			}
			// Touches that began outside both drag areas close the menu on release and leave row
			// mode.
			if (touchStarted && GameScreen.IsDragging)
			{
				touchStarted = false;
				GameScreen.IsDragging = false;
				GameScreen.OverlayScreen = null;
				isExpanded = false;
			}
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			if (!isExpanded)
			{
				GameScreen.Backdrop.DrawFrame(painter, menuX, menuY, menuWidth, menuHeight, -1, false);
				painter.Translate(menuX, menuY + 5);
				// Rows are clipped to the visible 180 px and shifted by the drawn offset; each
				// highlight covers a row less 5 px.
				painter.SetClip(0, 5, menuWidth, scrollMargin - 5);
				painter.Translate(0, -scrollPosition);
				for (int i = 0; i < items.GetCount(); i++)
				{
					if (i == selectedIndex && !hideSelection)
					{
						painter.SetColor(16115642);
						painter.DrawSolidRect(10f, (float)(i * itemSize + 5), (float)(menuWidth - 20), (float)(itemSize - 5));
					}
					DrawCommand command = (DrawCommand)items.GetAt(i);
					Fonts.Default.DrawString(painter, command.Label, (float)(menuWidth / 2), (float)(itemSize / 2 + i * itemSize - Fonts.Default.LineHeight() / 2), 2);
				}
			}
			else
			{
				if (GameState.CurrentMode == 25 && !useAltLayout)
				{
					int padding = 5;
					GameScreen.Backdrop.DrawShade(painter);
					TextureImage background;
					// If the background sprite cannot be loaded, only the shade is drawn this
					// frame.
					try
					{
						background = PathWalker.LoadSprite((short)6007).Texture;
					}
					catch
					{
						return;
					}
					int backgroundWidth = background.TileWidth();
					int backgroundHeight = background.TileHeight();
					int backgroundX = GameScreen.ScreenWidth / 2 - backgroundWidth / 2 + padding * 2;
					int backgroundY = GameScreen.ScreenHeight / 2 - backgroundHeight / 2;
					painter.DrawTextureFlippedInt(background, backgroundX, backgroundY, backgroundWidth, backgroundHeight, 0);
					for (int j = 0; j < items.GetCount(); j++)
					{
						// Slot images are used when at least itemSize wide; otherwise framed slots
						// a third of the background width are laid out below it, 2×padding apart,
						// each command rendered at its slot centre.
						if (slotImage.TileWidth() >= itemSize)
						{
							painter.DrawImageAt(slotImage, (float)(rowStartX + j * (itemSize + 5)), (float)(menuY + backgroundHeight / 2 + 5 + slotImage.TileHeight() / 2), 2);
							((DrawCommand)items.GetAt(j)).Render(painter, GameScreen.ScreenWidth / 2 - (itemSize + 8) / 2 * (items.GetCount() - 1 - j) + (itemSize + 4) / 2 * j, menuY + backgroundHeight / 2 + 5 + slotImage.TileHeight() / 2);
						}
						else
						{
							int slotWidth = backgroundWidth / 3 - padding;
							int slotHeight = backgroundWidth / 3 - padding;
							int slotX = GameScreen.ScreenWidth / 2 - slotWidth + padding;
							int slotY = backgroundY + backgroundHeight + (GameScreen.ScreenHeight - (backgroundY + backgroundHeight)) / 2 - slotHeight / 2;
							GameScreen.Backdrop.DrawFrame(painter, slotX + (slotWidth + padding * 2) * j, slotY, slotWidth, slotHeight, -1, false);
							((DrawCommand)items.GetAt(j)).Render(painter, slotX + (slotWidth + padding * 2) * j + slotWidth / 2, slotY + slotHeight / 2);
						}
					}
					return;
				}
				GameScreen.Backdrop.DrawShade(painter);
				// Plain row: clipped to the row span and shifted left by the horizontal scroll,
				// each command rendered at its slot centre on menuY.
				painter.SetClip(rowStartX, menuY - menuHeight / 2, items.GetCount() * itemSize + 5 + itemSize, menuHeight);
				painter.Translate(-crossScrollPosition, 0);
				for (int k = 0; k < items.GetCount(); k++)
				{
					if (slotImage.TileWidth() >= itemSize)
					{
						painter.DrawImageAt(slotImage, (float)(rowStartX + k * (itemSize + 5)), (float)menuY, 2);
					}
					else
					{
						GameScreen.Backdrop.DrawSlot(painter, rowStartX + k * (itemSize + 5), menuY - itemSize / 2, itemSize, itemSize);
					}
					((DrawCommand)items.GetAt(k)).Render(painter, rowStartX + k * (itemSize + 5) + itemSize / 2, menuY);
				}
			}
		}
	}
}
