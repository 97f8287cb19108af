/*
 * Shows a scrollable item panel whose right edge sits at the anchor point. Load stores two caller
 * lists, builds a third from MainScene.iyr records, works out the grid size and scroll limits, and
 * makes the board the current screen. Tick turns pointer input into scrolling of either the top
 * strip (primary items) or the grid below it (secondary items followed by catalog items). A short,
 * still press picks a cell, and that cell is invoked when GameScreen.IsDragging is raised. Update3
 * runs UpdateScroll each frame to decay flings and spring the scroll toward its target, and Draw
 * paints the panel, the cells and a label for a held catalog cell.
 */
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;
using UnityEngine;

namespace App.Dialogs
{
	public class DragBoard : App.Core.ScreenBase
	{
		/// <summary>
		/// Callback that holds one ItemRecord. Execute sends the record's drb value together with
		/// MainScene.iyh's PowerLevel, or -1 when MainScene.iyh is null.
		/// </summary>
		private class SubmitScoreAction : IResettable
		{
			private ItemRecord record;

			public SubmitScoreAction(ItemRecord a)
			{
				record = a;
			}

			public void Execute()
			{
				PacketSender4.GetInstance().SendIntPairAlt(record.drb, (MainScene.iyh != null) ? MainScene.iyh.PowerLevel : -1);
			}
		}

		/// <summary>
		/// Grid cell that draws an item image looked up through ItemCatalog.gde by IconId instead
		/// of text. It uses anchor mode 3, the same mode Draw uses for the cell background, so both
		/// images share the same point.
		/// </summary>
		private class IconCell : DrawCommand
		{
			public int IconId;

			public IconCell(string a, SubmitScoreAction b, int c)
				: base(a, b)
			{
				IconId = c;
			}

			public override void Render(GuiPainter a2, int b, int c)
			{
				a2.DrawImageAt(ItemCatalog.gde((short)IconId).Image, b, c, 3);
			}
		}

		/// <summary>
		/// Shared instance that GetInstance creates on first use and returns from then on.
		/// </summary>
		public static DragBoard Current;

		/// <summary>
		/// Position the spring in UpdateScroll pulls ScrollY toward. Drags write both values
		/// together, so the spring stays idle while the pointer is held.
		/// </summary>
		public int TargetScrollY;

		public int ScrollY;

		/// <summary>
		/// Carries only a 0–15 remainder between frames; see the spring step in UpdateScroll.
		/// </summary>
		public int VelocityY;

		public int ForceY;

		public int MaxScrollY;

		/// <summary>
		/// Overscroll allowance; a fling stops once it is half of this past either end.
		/// </summary>
		public int OverscrollY;

		public int OverscrollX;

		/// <summary>
		/// For top-row taps this indexes primaryItems. For grid taps it counts across the secondary
		/// items and then the catalog items.
		/// </summary>
		public int SelectedIndex;

		public int TargetScrollX;

		public int ScrollX;

		public int VelocityX;

		public int ForceX;

		public int MaxScrollX;

		private bool isPressed;

		private bool extraFlag;

		private bool tapPending;

		private bool inTopRow;

		private bool inGrid;

		private bool showTooltip;

		/// <summary>
		/// Base value that each per-tick pointer delta is added to. It is shared by both axes and
		/// seeded from whichever axis the press began on.
		/// </summary>
		private int dragStartScroll;

		private int sampleX;

		private int extraValue;

		private int lastPointerY;

		private int sampleY;

		private int lastPointerX;

		private long extraTick;

		private long pressTick;

		private long tickCount;

		private long sampleTick;

		private int flingX;

		private int flingY;

		/// <summary>
		/// Right edge of the panel: all drawing and hit tests start at anchorX - panelWidth.
		/// </summary>
		private int anchorX;

		private int anchorY;

		private int cellWidth;

		private int cellHeight;

		private int panelWidth;

		private int panelHeight;

		private int columns;

		private int rows;

		private ObjectList primaryItems;

		private ObjectList secondaryItems;

		private ObjectList catalogItems;

		private TextureImage panelTexture;

		private TextureImage cellTexture;

		public TextureImage[] ItemSprites;

		private Icon[] primaryIcons;

		private Icon[] secondaryIcons;

		private int iconCount;

		public static DragBoard GetInstance()
		{
			if (Current != null)
			{
				return Current;
			}
			return Current = new DragBoard();
		}

		/// <summary>
		/// Loads the two sprites named by StringResources.rmj() followed by the digit 0 or 1.
		/// </summary>
		public DragBoard()
		{
			if (ItemSprites != null)
			{
				return;
			}
			ItemSprites = new TextureImage[2];
			for (int i = 0; i < 2; i++)
			{
				ItemSprites[i] = TextureImage.LoadResource(string.Concat(StringResources.rmj(), i));
			}
		}

		public void Load(ObjectList a, ObjectList b, int c, int d)
		{
			// Textures are loaded only on the first Load; later calls reuse them.
			if (panelTexture == null)
			{
				panelTexture = TextureImage.LoadResource(StringResources.rmk());
				cellTexture = TextureImage.LoadResource(StringResources.rmd());
				ItemSprites = new TextureImage[2];
				for (int i = 0; i < 2; i++)
				{
					ItemSprites[i] = TextureImage.LoadResource(string.Concat(StringResources.rmj(), i));
				}
			}
			anchorX = c;
			anchorY = d;
			// Cells are treated as square, so the tile width serves as both cell width and cell
			// height.
			cellHeight = (cellWidth = cellTexture.TileWidth());
			panelWidth = panelTexture.TileWidth();
			panelHeight = panelTexture.TileHeight();
			OverscrollY = panelHeight - cellHeight - 5;
			OverscrollX = panelWidth - 5;
			columns = 4;
			primaryItems = a;
			secondaryItems = b;
			catalogItems = new ObjectList();
			// Only records whose drg is 0 become catalog cells. Each is labelled with dqw and
			// invokes a SubmitScoreAction for that record.
			if (MainScene.iyr.GetCount() > 0)
			{
				for (int j = 0; j < MainScene.iyr.GetCount(); j++)
				{
					ItemRecord item = (ItemRecord)MainScene.iyr.GetAt(j);
					if (item.drg == 0)
					{
						catalogItems.Add(new IconCell(item.dqw, new SubmitScoreAction(item), item.dra));
					}
				}
			}
			// Ceiling division of the total item count by the column count. For example, 3 + 5 + 2
			// = 10 items in 4 columns gives 10/4 = 2, plus 1 for the remainder, so 3 rows.
			rows = (a.GetCount() + b.GetCount() + catalogItems.GetCount()) / columns + (((a.GetCount() + b.GetCount() + catalogItems.GetCount()) % columns > 0) ? 1 : 0);
			// Content height minus the visible height. For example, with cellHeight 40, 3 rows and
			// panelHeight 100: 45*3 + 5 - 97 = 43.
			MaxScrollY = (cellHeight + 5) * rows + 5 - (panelHeight - 3);
			if (MaxScrollY < 0)
			{
				MaxScrollY = 0;
			}
			// Starts at -3, which is the same resting value UpdateScroll targets at the top edge.
			TargetScrollY = (ScrollY = -3);
			// Only a top row wider than four cells can scroll. For example, 6 items of width 40
			// give 240 - 160 = 80.
			MaxScrollX = cellWidth * a.GetCount() - columns * cellWidth;
			if (MaxScrollX < 0)
			{
				MaxScrollX = 0;
			}
			TargetScrollX = (ScrollX = 0);
			IsPaused = true;
			SetAsCurrent();
		}

		public override void Update3()
		{
			UpdateScroll();
		}

		public void UpdateScroll()
		{
			// While a fling runs it moves the scroll and then decays. Outside the range it loses a
			// quarter per frame and moves by speed/20. Inside the range it moves by speed/10.
			// Every frame it also loses a tenth and stops once speed/10 reaches 0.
			if (flingY != 0)
			{
				if (ScrollY < 0 || ScrollY > MaxScrollY)
				{
					flingY -= flingY / 4;
					ScrollY += flingY / 20;
					if (flingY / 10 <= 1)
					{
						flingY = 0;
					}
				}
				if (ScrollY < 0)
				{
					if (ScrollY < -OverscrollY / 2)
					{
						ScrollY = -OverscrollY / 2;
						TargetScrollY = 0;
						flingY = 0;
					}
				}
				else if (ScrollY > MaxScrollY)
				{
					if (ScrollY > MaxScrollY + OverscrollY / 2)
					{
						ScrollY = MaxScrollY + OverscrollY / 2;
						TargetScrollY = MaxScrollY;
						flingY = 0;
					}
				}
				else
				{
					ScrollY += flingY / 10;
				}
				TargetScrollY = ScrollY;
				flingY -= flingY / 10;
				if (flingY / 10 == 0)
				{
					flingY = 0;
				}
			}
			else if (!isPressed)
			{
				if (ScrollY < 0)
				{
					TargetScrollY = -3;
				}
				else if (ScrollY > MaxScrollY)
				{
					TargetScrollY = MaxScrollY;
				}
			}
			// Spring step. The force is four times the distance, ScrollY moves by velocity >> 4,
			// and &15 keeps the 0–15 remainder of that arithmetic shift. Example: scroll 0 and
			// target 40 give velocity 160, a move of 10 and a remainder of 0. The next frame gives
			// force 120, a move of 7 and a remainder of 8. Each frame closes roughly a quarter of
			// the remaining gap.
			if (ScrollY != TargetScrollY)
			{
				ForceY = (TargetScrollY - ScrollY << 2);
				VelocityY += ForceY;
				ScrollY += VelocityY >> 4;
				VelocityY &= 15;
			}
			if (flingX != 0)
			{
				if (ScrollX < 0 || ScrollX > MaxScrollX)
				{
					flingX -= flingX / 4;
					ScrollX += flingX / 20;
					if (flingX / 10 <= 1)
					{
						flingX = 0;
					}
				}
				if (ScrollX < 0)
				{
					if (ScrollX < -OverscrollX / 2)
					{
						ScrollX = -OverscrollX / 2;
						TargetScrollX = 0;
						flingX = 0;
					}
				}
				else if (ScrollX > MaxScrollX)
				{
					if (ScrollX > MaxScrollX + OverscrollX / 2)
					{
						ScrollX = MaxScrollX + OverscrollX / 2;
						TargetScrollX = MaxScrollX;
						flingX = 0;
					}
				}
				else
				{
					ScrollX += flingX / 10;
				}
				TargetScrollX = ScrollX;
				flingX -= flingX / 10;
				if (flingX / 10 == 0)
				{
					flingX = 0;
				}
			}
			else if (!isPressed)
			{
				// The horizontal axis rests at 0 on the left rather than at -3.
				if (ScrollX < 0)
				{
					TargetScrollX = 0;
				}
				else if (ScrollX > MaxScrollX)
				{
					TargetScrollX = MaxScrollX;
				}
			}
			if (ScrollX != TargetScrollX)
			{
				ForceX = (TargetScrollX - ScrollX << 2);
				VelocityX += ForceX;
				ScrollX += VelocityX >> 4;
				VelocityX &= 15;
			}
		}

		public void ActivatePrimary()
		{
			((DrawCommand)primaryItems.GetAt(SelectedIndex)).Invoke();
			// Clearing the overlay closes the board after the action runs.
			GameScreen.OverlayScreen = null;
		}

		public void ActivateSecondary()
		{
			// Indices past the secondary items map into the catalog list. With 5 secondary items,
			// index 6 invokes catalog item 1. An index beyond both lists does nothing and leaves
			// the board open.
			if (SelectedIndex >= secondaryItems.GetCount() && SelectedIndex - secondaryItems.GetCount() < catalogItems.GetCount())
			{
				((DrawCommand)catalogItems.GetAt(SelectedIndex - secondaryItems.GetCount())).Invoke();
				GameScreen.OverlayScreen = null;
			}
			else if (SelectedIndex < secondaryItems.GetCount())
			{
				((DrawCommand)secondaryItems.GetAt(SelectedIndex)).Invoke();
				GameScreen.OverlayScreen = null;
			}
		}

		public override void Tick()
		{
			tickCount++;
			if (GameScreen.IsTouchBegan)
			{
				// The begin flag is consumed here so that screens underneath do not also react to
				// it.
				GameScreen.IsTouchBegan = false;
				if (GameScreen.PointInRectInt(anchorX - panelWidth, anchorY, panelWidth, panelHeight))
				{
					isPressed = true;
					// The top strip is one cell plus 5 px high and is tested first, because the
					// grid test covers the whole panel.
					if (GameScreen.PointInRectInt(anchorX - panelWidth, anchorY, panelWidth, cellHeight + 5))
					{
						lastPointerX = GameScreen.PointerX;
						dragStartScroll = TargetScrollX;
						pressTick = tickCount;
						inTopRow = true;
					}
					else if (GameScreen.PointInRectInt(anchorX - panelWidth, anchorY, panelWidth, panelHeight))
					{
						lastPointerY = GameScreen.PointerY;
						dragStartScroll = TargetScrollY;
						pressTick = tickCount;
						inGrid = true;
					}
				}
				else
				{
					GameScreen.IsDragging = false;
					GameScreen.OverlayScreen = null;
				}
			}
			if (isPressed)
			{
				// These deltas measure movement since the previous tick, not since the press
				// began.
				int deltaY = lastPointerY - GameScreen.PointerY;
				int deltaX = lastPointerX - GameScreen.PointerX;
				lastPointerY = GameScreen.PointerY;
				lastPointerX = GameScreen.PointerX;
				long heldTicks = tickCount - pressTick;
				if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(anchorX - panelWidth, anchorY, panelWidth, panelHeight) && inGrid)
				{
					if (tickCount % 2 == 0)
					{
						sampleY = GameScreen.PointerY;
						sampleTick = tickCount;
					}
					flingY = 0;
					// This counts as a tap when it falls within the first 5 ticks and moves fewer
					// than 2 px. The row is measured from the top of the grid, and the column
					// comes from the column width. Example: cellHeight 40, anchorY 100, pointer y
					// 200 and scroll 0 give (200 - 155)/45 = 1. An x offset of 120 in a 200-wide
					// panel gives 120/50 = 2. The index is then 1*4 + 2 = 6.
					if (heldTicks < 5 && Mathf.Abs(deltaY) < 2)
					{
						int row = (TargetScrollY + GameScreen.PointerY - (anchorY + cellHeight + 15)) / (cellHeight + 5);
						int column = (GameScreen.PointerX - (anchorX - panelWidth)) / (panelWidth / columns);
						SelectedIndex = row * columns + column;
						if (SelectedIndex < 0)
						{
							SelectedIndex = 0;
						}
						if (SelectedIndex >= rows * columns)
						{
							SelectedIndex = rows * columns - 1;
						}
						tapPending = true;
					}
					else
					{
						tapPending = false;
						showTooltip = true;
					}
					// The scroll follows half of each tick's pointer movement.
					if (TargetScrollY < 0 || TargetScrollY > MaxScrollY)
					{
						TargetScrollY = dragStartScroll + deltaY / 2;
						dragStartScroll = TargetScrollY;
					}
					else
					{
						TargetScrollY = dragStartScroll + deltaY / 2;
						dragStartScroll = TargetScrollY;
					}
					ScrollY = TargetScrollY;
				}
				if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(anchorX - panelWidth, anchorY, panelWidth, cellHeight + 5) && inTopRow)
				{
					if (tickCount % 2 == 0)
					{
						sampleX = GameScreen.PointerX;
						sampleTick = tickCount;
					}
					flingX = 0;
					// The top row allows up to 5 px of jitter for a tap, and its column includes
					// the horizontal scroll offset.
					if (heldTicks < 5 && Mathf.Abs(deltaX) < 5)
					{
						int column = (TargetScrollX + GameScreen.PointerX - (anchorX - panelWidth)) / (panelWidth / columns);
						SelectedIndex = column;
						if (SelectedIndex < 0)
						{
							SelectedIndex = 0;
						}
						if (SelectedIndex >= primaryItems.GetCount())
						{
							SelectedIndex = primaryItems.GetCount() - 1;
						}
						tapPending = true;
					}
					else
					{
						tapPending = false;
					}
					if (TargetScrollX < 0 || TargetScrollX > MaxScrollX)
					{
						TargetScrollX = dragStartScroll + deltaX / 2;
						dragStartScroll = TargetScrollX;
					}
					else
					{
						TargetScrollX = dragStartScroll + deltaX / 2;
						dragStartScroll = TargetScrollX;
					}
					ScrollX = TargetScrollX;
				}
				// The raised IsDragging flag ends the press. A pending tap then fires the action
				// for the area where the press started.
				if (GameScreen.IsDragging)
				{
					isPressed = false;
					GameScreen.IsDragging = false;
					if (inTopRow && tapPending)
					{
						inTopRow = false;
						tapPending = false;
						ActivatePrimary();
					}
					if (inGrid && tapPending)
					{
						inGrid = false;
						ActivateSecondary();
					}
					tapPending = false;
					showTooltip = false;
				}
			}
			base.Tick();
		}

		public override void Draw(GuiPainter a)
		{
			GameScreen.BeginCameraTransform(a);
			// The panel's right edge is placed at anchorX.
			a.DrawImageAt(panelTexture, anchorX - panelWidth, anchorY, 0);
			a.Translate(anchorX - panelWidth, anchorY);
			// The clip keeps cells inside the panel border, and the vertical offset scrolls all
			// content.
			a.SetClip(4, 5, panelWidth - 8, panelHeight - 10);
			a.Translate(1, 5 - ScrollY);
			for (int i = 0; i < primaryItems.GetCount(); i++)
			{
				DrawCommand item = (DrawCommand)primaryItems.GetAt(i);
				// Primary item i is centred in column i. With panelWidth 200 the centres fall at
				// 25, 75, 125 and 175.
				a.DrawImageAt(cellTexture, panelWidth / columns * i + panelWidth / columns / 2, cellHeight / 2, 3);
				item.Render(a, panelWidth / columns * i + panelWidth / columns / 2, cellHeight / 2);
			}
			for (int j = 0; j < secondaryItems.GetCount(); j++)
			{
				DrawCommand item = (DrawCommand)secondaryItems.GetAt(j);
				// Secondary items wrap every `columns` cells, starting one row pitch (cellHeight +
				// 5) below the top row.
				a.DrawImageAt(cellTexture, panelWidth / columns * (j % columns) + panelWidth / columns / 2, (cellHeight + 5) * (j / columns) + cellHeight / 2 + cellHeight + 5, 3);
				item.Render(a, panelWidth / columns * (j % columns) + panelWidth / columns / 2, (cellHeight + 5) * (j / columns) + cellHeight / 2 + cellHeight + 5);
			}
			for (int k = 0; k < catalogItems.GetCount(); k++)
			{
				DrawCommand item = (DrawCommand)catalogItems.GetAt(k);
				// Catalog cells continue the column sequence after the secondary items. They are
				// pushed down by the whole secondary rows plus 10 px.
				a.DrawImageAt(cellTexture, panelWidth / columns * ((k + secondaryItems.GetCount()) % columns) + panelWidth / columns / 2, (cellHeight + 5) * ((k + secondaryItems.GetCount() % columns) / columns) + cellHeight / 2 + cellHeight + 5 + secondaryItems.GetCount() / columns * cellHeight + 10, 3);
				item.Render(a, panelWidth / columns * ((k + secondaryItems.GetCount()) % columns) + panelWidth / columns / 2, (cellHeight + 5) * ((k + secondaryItems.GetCount() % columns) / columns) + cellHeight / 2 + cellHeight + 5 + secondaryItems.GetCount() / columns * cellHeight + 10);
			}
			if (showTooltip)
			{
				GameScreen.BeginCameraTransform(a);
				a.Translate(anchorX - panelWidth + 5, anchorY - ScrollY + 10);
				// The label is shown only when SelectedIndex falls in the catalog part of the
				// grid.
				if (SelectedIndex - secondaryItems.GetCount() < catalogItems.GetCount() && SelectedIndex >= secondaryItems.GetCount())
				{
					int textWidth = Fonts.Bold.MeasureWidth(((DrawCommand)catalogItems.GetAt(SelectedIndex - secondaryItems.GetCount())).Label);
					// Alignment is 1 when the label's right half would reach the panel's right
					// edge. It is 2 when the label's left edge stays inside the panel, and 0
					// otherwise.
					int align = ((panelWidth / columns * ((SelectedIndex - secondaryItems.GetCount()) % columns) + panelWidth / columns / 2 + textWidth / 2 >= panelWidth) ? 1 : ((panelWidth / columns * ((SelectedIndex - secondaryItems.GetCount()) % columns) + panelWidth / columns / 2 - textWidth / 2 > 0) ? 2 : 0));
					Fonts.Bold.DrawText(a, ((DrawCommand)catalogItems.GetAt(SelectedIndex - secondaryItems.GetCount())).Label, panelWidth / columns * ((SelectedIndex - secondaryItems.GetCount()) % columns) + panelWidth / columns / 2, (cellHeight + 5) * ((SelectedIndex - secondaryItems.GetCount()) / columns) + cellHeight / 2 + cellHeight + 5 + secondaryItems.GetCount() / columns * cellHeight + 10 - Fonts.Bold.GetLineHeight() - cellTexture.TileHeight() / 2, align);
				}
			}
			base.Draw(a);
		}
	}
}
