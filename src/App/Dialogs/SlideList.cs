/*
 * Popup list of DrawCommand labels, 200 px wide and four 35 px rows tall. Load sets its position
 * and scroll limit. Tick turns touches into drag scrolling, flings and taps, while Update3 runs
 * the delayed activation, fling decay and spring. The scroll fields are static, so every SlideList
 * shares them.
 */
using App.Core;
using Core;
using Network;

namespace App.Dialogs
{
	public class SlideList : App.Core.ScreenBase
	{
		public static SlideList Current;

		public ObjectList Items;

		public int OriginX;

		public int OriginY;

		public int PanelWidth;

		public int ViewHeight;

		public int ItemHeight;

		public int SelectedIndex;

		public static int TargetScrollY;

		public static int ScrollY;

		public static int VelocityY;

		public static int ForceY;

		public static int MaxScrollY;

		private int flingSpeed;

		private long tickCount;

		private long sampleTick;

		private int sampleY;

		private int pendingTicks;

		private int lastPointerY;

		private bool tapAllowed;

		private bool wasFlinging;

		private bool isPressed;

		private int dragStartScroll;

		private long pressTick;

		public static SlideList GetInstance()
		{
			if (Current != null)
			{
				return Current;
			}
			return Current = new SlideList();
		}

		public SlideList()
		{
			PanelWidth = 200;
			ItemHeight = 35;
			ViewHeight = ItemHeight * 4;
		}

		public void Load(ObjectList a, int b, int c)
		{
			Items = a;
			OriginX = b;
			OriginY = c;
			// Example: 6 items give 210 - 140 = 70, and four or fewer items give 0.
			MaxScrollY = Items.GetCount() * ItemHeight - ViewHeight;
			ScrollY = (TargetScrollY = 0);
			if (MaxScrollY < 0)
			{
				MaxScrollY = 0;
			}
			IsPaused = true;
			SetAsCurrent();
		}

		private void ActivateSelected()
		{
			((DrawCommand)Items.GetAt(SelectedIndex)).Invoke();
			IsPaused = true;
			// Activation empties the list and closes the overlay.
			Items.Clear();
			GameScreen.OverlayScreen = null;
		}

		public override void Update3()
		{
			if (pendingTicks > 0)
			{
				pendingTicks--;
				if (pendingTicks == 0)
				{
					ActivateSelected();
				}
			}
			if (flingSpeed != 0)
			{
				// Outside the range a fling is capped at ±500, loses a fifth per frame, and stops
				// once |speed/10| is 10 or less.
				if (ScrollY < 0 || ScrollY > MaxScrollY)
				{
					if (flingSpeed > 500)
					{
						flingSpeed = 500;
					}
					else if (flingSpeed < -500)
					{
						flingSpeed = -500;
					}
					flingSpeed -= flingSpeed / 5;
					if (TrigMath.Abs(flingSpeed / 10) <= 10)
					{
						flingSpeed = 0;
					}
				}
				// Inside the range a speed of 300 moves the list 20 px and then drops to 285.
				ScrollY += flingSpeed / 15;
				TargetScrollY = ScrollY;
				flingSpeed -= flingSpeed / 20;
			}
			else if (ScrollY < 0)
			{
				TargetScrollY = 0;
			}
			else if (ScrollY > MaxScrollY)
			{
				TargetScrollY = MaxScrollY;
			}
			if (ScrollY != TargetScrollY)
			{
				ForceY = (TargetScrollY - ScrollY << 2);
				VelocityY += ForceY;
				ScrollY += VelocityY >> 4;
				VelocityY &= 15;
			}
			GameScreen.ScreenLimits.iqs();
		}

		public override void Tick()
		{
			tickCount++;
			// The ListMenu input runs first on every tick.
			ListMenu.GetInstance().HandleInput();
			if (GameScreen.IsTouchBegan && GameScreen.PointInRectInt(OriginX, OriginY, PanelWidth, ViewHeight))
			{
				IsLocked = true;
				wasFlinging = false;
				// Records whether a fling was running, so that a touch which only stops a fling
				// does not light up a row.
				if (flingSpeed != 0)
				{
					wasFlinging = true;
				}
				lastPointerY = GameScreen.PointerStartY;
				GameScreen.IsTouchBegan = false;
				dragStartScroll = ScrollY;
				isPressed = true;
				pressTick = tickCount;
				tapAllowed = true;
			}
			if (isPressed)
			{
				long heldTicks = tickCount - pressTick;
				int deltaY = lastPointerY - GameScreen.PointerY;
				lastPointerY = GameScreen.PointerY;
				if (GameScreen.IsTouchActive)
				{
					if (tickCount % 2 == 0)
					{
						sampleY = GameScreen.PointerY;
						sampleTick = tickCount;
					}
					flingSpeed = 0;
					int row = (TargetScrollY + GameScreen.PointerY - OriginY) / ItemHeight;
					SelectedIndex = row;
					// A press outside the item rows disables the tap for this touch.
					if (row < 0 || row >= Items.GetCount())
					{
						tapAllowed = false;
					}
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10)
					{
						IsPaused = true;
					}
					else if (heldTicks > 3 && heldTicks < 8 && tapAllowed && !wasFlinging)
					{
						IsPaused = false;
					}
					// The drag follows the full pointer delta, halved past either end.
					TargetScrollY = dragStartScroll + deltaY;
					if (TargetScrollY < 0 || TargetScrollY > MaxScrollY)
					{
						TargetScrollY = dragStartScroll + deltaY / 2;
					}
					dragStartScroll = TargetScrollY;
					ScrollY = TargetScrollY;
				}
				if (GameScreen.IsDragging && GameScreen.PointInRectInt(OriginX, OriginY, PanelWidth, ViewHeight))
				{
					wasFlinging = false;
					int elapsed = (int)(tickCount - sampleTick);
					int travel = sampleY - GameScreen.PointerY;
					// Same fling rule as NoteTrack: more than 40 px, under 10 ticks, and strictly
					// inside the range.
					if (TrigMath.Abs(travel) > 40 && elapsed < 10 && TargetScrollY > 0 && TargetScrollY < MaxScrollY)
					{
						flingSpeed = travel / elapsed * 10;
					}
					sampleTick = -1L;
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10 && tapAllowed)
					{
						// A press of 4 ticks or fewer activates after 5 Update3 frames. A longer
						// still press activates at once if its row is highlighted.
						if (heldTicks <= 4)
						{
							if (tapAllowed)
							{
								IsPaused = false;
							}
							pendingTicks = 5;
						}
						else if (!IsPaused)
						{
							ActivateSelected();
						}
						tapAllowed = false;
					}
				}
			}
			// A release outside the panel with no press in progress dismisses the list.
			if (GameScreen.IsDragging && !isPressed && !GameScreen.PointInRectInt(OriginX, OriginY, PanelWidth, ViewHeight))
			{
				isPressed = false;
				Items.Clear();
				GameScreen.OverlayScreen = null;
			}
			if (GameScreen.IsDragging)
			{
				isPressed = false;
			}
			base.Tick();
		}

		public override void Draw(GuiPainter a)
		{
			GameScreen.BeginCameraTransform(a);
			GameScreen.Backdrop.DrawTitleBar(a, OriginX, OriginY - 8, PanelWidth, ViewHeight + 16, -1, false);
			a.Translate(OriginX, OriginY);
			a.SetClip(0, 5, PanelWidth, ViewHeight - 10);
			a.Translate(0, -ScrollY);
			for (int i = 0; i < Items.GetCount(); i++)
			{
				DrawCommand item = (DrawCommand)Items.GetAt(i);
				if (i == SelectedIndex && !IsPaused)
				{
					a.SetColor(16115642);
					a.DrawSolidRect(10f, i * ItemHeight, PanelWidth - 20, ItemHeight);
				}
				// Text is vertically centred in its 35 px row, at i*35 + 17 minus half the line
				// height.
				Fonts.ValueFont.DrawText(a, item.Label, 20f, i * ItemHeight + ItemHeight / 2 - Fonts.ValueFont.GetLineHeight() / 2, 0);
			}
		}
	}
}
