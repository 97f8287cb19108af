/*
 * Pop-up strip of DrawCommand items with touch scrolling, fling and tap-to-select. Open sizes and
 * places the strip, stores the list and makes it current. Tick runs HandleInput once per frame,
 * which tracks one touch and updates scrollPosition, selectedIndex, flingVelocity and the release
 * state. Update3 advances the animations: slide-in, slide-out close, the delayed tap, and easing
 * displayScroll toward scrollPosition. DrawMenu renders only the visible slice of the list. Every
 * activation goes through ActivateSelection, and the close paths write the shared
 * GameScreen.OverlayScreen and ScrollX.
 */
using Core;
using App.Core;
using Game;
using Gameplay;
using Network;

namespace App.Dialogs
{
	public class ItemMenu : App.Core.ScreenBase
	{
		/// <summary>
		/// Shared instance returned by GetInstance, created on first request.
		/// </summary>
		public static ItemMenu instance;

		public bool isActive;

		public ObjectList items;

		public int selectedIndex;

		/// <summary>
		/// HandleInput only handles touches while this is zero; nothing in this class changes it.
		/// </summary>
		public int dragState;

		public int left;

		public int top;

		public int width;

		public int height;

		public int listTop;

		public int spareSlot;

		public int itemHeight;

		public int itemWidth;

		public static TileSheet cursorStyle;

		public static TileSheet highlightStyle;

		public short[] frameData;

		public int holdTicks;

		/// <summary>
		/// Picks between the strip mode, which uses PointerX and itemWidth, and the vertical mode,
		/// which uses PointerY and itemHeight. Open sets it to true and each close path clears it.
		/// </summary>
		public bool isHorizontal;

		/// <summary>
		/// Scroll target in pixels. displayScroll is the drawn value and eases toward it in
		/// ApplyScrollMomentum.
		/// </summary>
		public int scrollPosition;

		public int displayScroll;

		/// <summary>
		/// Sub-pixel remainder of that easing, in sixteenths of a pixel.
		/// </summary>
		public int scrollMomentum;

		public int scrollDelta;

		/// <summary>
		/// Largest scroll that is not overscroll. Open never leaves it negative.
		/// </summary>
		public int maxScroll;

		public int currentOffset;

		/// <summary>
		/// Slide-out target for the vertical mode: closing sets it to -width, and Update3 moves
		/// currentOffset toward it.
		/// </summary>
		public int targetOffset;

		/// <summary>
		/// Downward translation used for slide-in. It starts at screen height and halves each
		/// Update3.
		/// </summary>
		private int slideOffset;

		private int itemCount;

		/// <summary>
		/// Static item that ActivateSelection dispatches before the selected item. Open clears it.
		/// </summary>
		public static DrawCommand pressedItem;

		/// <summary>
		/// Run whenever the menu is closed by command 1 or by Dismiss. Open clears it.
		/// </summary>
		public IResettable activeOverlay;

		/// <summary>
		/// Fling speed in tenths of a pixel per Update3 while in range.
		/// </summary>
		private int flingVelocity;

		/// <summary>
		/// Set to width by Open. A fling may overscroll at most half of it past either end.
		/// </summary>
		private int overscrollLimit;

		private int dragStartScroll;

		private int lastPointer;

		/// <summary>
		/// Countdown in Update3 frames. SelectAtPointer runs when it reaches zero.
		/// </summary>
		private int tapDelay;

		private int lastDragPos;

		private bool dragging;

		private bool touchStarted;

		private bool isClosing;

		private bool selectOnClose;

		private bool holdFling;

		/// <summary>
		/// tickCount at press time. The elapsed ticks tell a quick tap from a hold.
		/// </summary>
		private long pressTick;

		private long tickCount;

		private long lastMoveTick;

		private int dragCounter;

		public override void OnCommand(int A_0)
		{
			// Code 0 activates the current selection. Code 1 closes the menu and runs
			// activeOverlay. Any other code is ignored.
			switch (A_0)
			{
			case 0:
				this.ActivateSelection();
				break;
			case 1:
				this.isActive = (this.isHorizontal = false);
				GameScreen.OverlayScreen = null;
				if (this.activeOverlay != null)
				{
					this.activeOverlay.Execute();
				}
				break;
			}
		}

		public static ItemMenu GetInstance()
		{
			if (ItemMenu.instance != null)
			{
				return ItemMenu.instance;
			}
			return ItemMenu.instance = new ItemMenu();
		}

		public ItemMenu()
		{
			this.CreateDefaultItem();
		}

		public void CreateDefaultItem()
		{
			if (GameScreen.HintLevel == 0)
			{
				this.ItemUp = new DrawCommand(StringTable.ItemUpLabel, 0);
			}
		}

		private ObjectList spareItems = new ObjectList();

		private int dragStep = 1;

		public void Open(ObjectList A_0, int A_1, int A_2, int A_3, int A_4)
		{
			// An empty list returns before any state changes, so whatever was showing stays as it
			// was.
			if (A_0.GetCount() == 0)
			{
				return;
			}
			this.IsPaused = true;
			this.itemCount = A_0.GetCount();
			this.slideOffset = GameScreen.ScreenHeight;
			this.isHorizontal = true;
			this.isActive = true;
			// Width fits every item plus borders. For example, 5 items of 40 with Lives 4 give
			// 200+8+2 = 210, capped at screen width and then centred on A_1 with left clamped at
			// 0.
			this.width = this.itemCount * A_3 + Controller.Lives * 2 + 2;
			if (this.width > GameScreen.ScreenWidth)
			{
				this.width = GameScreen.ScreenWidth;
			}
			this.left = A_1 - this.width / 2;
			this.height = A_4 + Controller.Lives / 2;
			if (this.left < 0)
			{
				this.left = 0;
			}
			if (GameScreen.CurrentScene != TownScreen.Instance)
			{
				FormationEditor.GetInstance().activeTarget = null;
			}
			// With a formation target the strip goes just below it. If that would pass the screen
			// bottom, it goes above the target instead.
			if (FormationEditor.GetInstance().activeTarget != null)
			{
				this.top = FormationEditor.GetInstance().activeTarget.PositionY + Controller.ItemSpacing + Controller.Lives;
				if (this.top + this.height > GameScreen.ScreenHeight)
				{
					this.top = FormationEditor.GetInstance().activeTarget.PositionY - GameScreen.HeaderOffset - this.height - Controller.Lives * 2;
				}
			}
			else
			{
				// Otherwise the strip sits above the connection's Y, scaled in the town, in camera
				// space, and never above the top margin.
				float scale = (GameScreen.CurrentScene == TownScreen.Instance) ? Controller.Scale : 1f;
				this.top = (int)(GameBootstrap.Connection.Y * scale - CameraViewport.GetShared().ViewY - this.height - Controller.Lives * 2);
				if (Controller.Scale == 2f)
				{
					this.top -= 20;
				}
				if (this.top < 10 + Controller.Lives + Controller.TopMargin)
				{
					this.top = 10 + Controller.Lives + Controller.TopMargin;
				}
			}
			// The level screen overrides every placement above and pins the strip 30 px above the
			// view bottom.
			if (GameScreen.CurrentScene == LevelScreen.Instance)
			{
				this.top = GameScreen.ViewHeight - this.height - 30;
			}
			this.listTop = this.top;
			this.itemHeight = A_4;
			this.itemWidth = A_3;
			this.items = A_0;
			this.ClampSelection();
			// Content length minus the inner width. For example, 10 items of 40 with width 210 and
			// Lives 4 give 400-(210-8-4) = 202. A list that fits gives 0.
			this.maxScroll = this.itemCount * this.itemWidth - (this.width - Controller.Lives * 2 - 4);
			if (this.maxScroll < 0)
			{
				this.maxScroll = 0;
			}
			this.overscrollLimit = this.width;
			ItemMenu.pressedItem = null;
			this.touchStarted = false;
			this.holdTicks = 0;
			this.activeOverlay = null;
			this.targetOffset = 0;
			GameScreen.ScrollX = 0;
			this.isClosing = false;
			this.SetAsCurrent();
		}

		/// <summary>
		/// An index past the end resets to 0, not to the last item, so a selection left over from a
		/// longer list starts again at the first item.
		/// </summary>
		private void ClampSelection()
		{
			if (this.selectedIndex < 0)
			{
				this.selectedIndex = 0;
			}
			if (this.selectedIndex >= this.itemCount)
			{
				this.selectedIndex = 0;
			}
		}

		/// <summary>
		/// Only the top-left corner is clamped to 0. UpdateListTop brings listTop to the new top on
		/// the next Update3.
		/// </summary>
		public void SetPosition(int A_0, int A_1)
		{
			this.left = A_0;
			this.top = A_1;
			if (this.left < 0)
			{
				this.left = 0;
			}
			if (this.top < 0)
			{
				this.top = 0;
			}
		}

		/// <summary>
		/// Zeroes the scroll offsets, then dispatches pressedItem if it is set, then always the
		/// selected item. Each uses the same order: Callback, then Layout.OnPointer, then its code.
		/// </summary>
		private void ActivateSelection()
		{
			GameScreen.ScrollX = 0;
			this.currentOffset = (this.targetOffset = 0);
			if (ItemMenu.pressedItem != null)
			{
				if (ItemMenu.pressedItem.Callback != null)
				{
					ItemMenu.pressedItem.Callback.Execute();
				}
				else if (ItemMenu.pressedItem.Layout != null)
				{
					ItemMenu.pressedItem.Layout.OnPointer(ItemMenu.pressedItem.Code, ItemMenu.pressedItem.Argument);
				}
				else
				{
					this.OnCommand(ItemMenu.pressedItem.Code);
				}
			}
			// The cast expects the list to hold DrawCommand objects. Open's ClampSelection keeps
			// the index in range for a non-empty list.
			DrawCommand command = (DrawCommand)this.items.GetAt(this.selectedIndex);
			if (command.Callback != null)
			{
				command.Callback.Execute();
			}
			else if (command.Layout != null)
			{
				command.Layout.OnPointer(command.Code, command.Argument);
			}
			else
			{
				GameScreen.CurrentScene.OnKeyUp(command.Code);
			}
		}

		public override void Tick()
		{
			this.HandleInput();
		}

		/// <summary>
		/// Index = (scroll + pointer - origin) / item size. For example, strip left 20, scroll 30,
		/// pointer x 110, width 40 give 120/40 = 3. Integer division truncates toward zero, so up
		/// to one item before the origin still maps to 0.
		/// </summary>
		private void SelectAtPointer()
		{
			int num = this.itemHeight;
			if (this.isHorizontal)
			{
				num = this.itemWidth;
			}
			int num2 = this.listTop + GameScreen.TopOffset;
			int num3 = (this.scrollPosition + GameScreen.PointerY - num2) / num;
			if (this.isHorizontal)
			{
				num2 = this.left;
				num3 = (this.scrollPosition + GameScreen.PointerX - num2) / num;
			}
			this.IsPaused = true;
			if (num3 >= 0 && num3 < this.itemCount)
			{
				this.selectedIndex = num3;
				// The vertical mode slides out first and sets selectOnClose so that Update3
				// activates the item once the animation ends. The strip mode closes and activates
				// at once.
				if (!this.isHorizontal)
				{
					this.targetOffset = -this.width;
					this.isClosing = true;
					this.selectOnClose = true;
					return;
				}
				this.selectOnClose = false;
				this.isActive = (this.isHorizontal = false);
				GameScreen.OverlayScreen = null;
				this.ActivateSelection();
			}
		}

		private void HandleInput()
		{
			this.tickCount += 1L;
			if (this.dragState == 0)
			{
				// The vertical branch only takes input once the slide animation is within 5 px of
				// its target.
				if (!this.isHorizontal && TrigMath.Abs(TrigMath.Abs(this.currentOffset) - TrigMath.Abs(this.targetOffset)) < 5)
				{
					if (GameScreen.IsTouchBegan)
					{
						this.lastDragPos = GameScreen.PointerStartY;
						this.dragStep = 1;
						this.dragCounter = 0;
						this.touchStarted = true;
						this.holdFling = false;
						// A press inside the 4 px inset starts a drag and consumes IsTouchBegan.
						// If a fling was running, holdFling marks the touch as a catch rather than
						// a tap.
						if (GameScreen.PointInRectInt(this.left + 4, this.top + 4, this.width - 8, this.height - 8))
						{
							if (this.flingVelocity != 0)
							{
								this.holdFling = true;
							}
							GameScreen.IsTouchBegan = false;
							this.dragStartScroll = this.scrollPosition;
							this.pressTick = this.tickCount;
							this.dragging = true;
						}
					}
					if (this.dragging)
					{
						// Pixels moved since the last tick, positive when the finger moves up.
						int num = this.lastDragPos - GameScreen.PointerY;
						this.lastDragPos = GameScreen.PointerY;
						long num2 = this.tickCount - this.pressTick;
						if (GameScreen.IsTouchActive)
						{
							if (this.tickCount % 2L == 0L)
							{
								this.lastPointer = GameScreen.PointerY;
								this.lastMoveTick = this.tickCount;
							}
							this.flingVelocity = 0;
							if (TrigMath.Abs(num) < 10)
							{
								int num3 = this.top + 8;
								int num4 = this.itemHeight;
								int num5 = (this.scrollPosition + GameScreen.PointerY - num3) / num4;
								if (num5 >= 0 && num5 < this.itemCount)
								{
									this.selectedIndex = num5;
								}
							}
							// IsPaused false shows the highlight in DrawMenu. Moving 10 px or more
							// hides it. Holding still for 4 to 7 ticks shows it, unless the touch
							// caught a fling.
							if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10)
							{
								this.IsPaused = true;
							}
							else if (num2 > 3L && num2 < 8L)
							{
								int num6 = this.top + 8;
								int num7 = this.itemHeight;
								int num8 = (this.scrollPosition + GameScreen.PointerY - num6) / num7;
								if (num8 >= 0 && num8 < this.itemCount && !this.holdFling)
								{
									this.IsPaused = false;
								}
							}
							if (this.scrollPosition < 0 || this.scrollPosition > this.maxScroll)
							{
								this.scrollPosition = this.dragStartScroll + num / 2;
								this.dragStartScroll = this.scrollPosition;
							}
							else
							{
								this.scrollPosition = this.dragStartScroll + num / 2;
								this.dragStartScroll = this.scrollPosition;
							}
							this.displayScroll = this.scrollPosition;
						}
						// This block ends the gesture. It may start a fling, then treats small
						// movement as a tap or a release-select.
						if (GameScreen.IsDragging && GameScreen.PointInRectInt(this.left + 4, this.top + 4, this.width - 8 + 12, this.height - 8))
						{
							this.holdFling = false;
							int num9 = (int)(this.tickCount - this.lastMoveTick);
							int num10 = this.lastPointer - GameScreen.PointerY;
							if (this.isHorizontal)
							{
								num10 = this.lastPointer - GameScreen.PointerX;
							}
							// A fling needs over 40 px within 10 ticks of the last sample while
							// inside the scroll range. For example, 60 px over 3 ticks gives 200,
							// so 20 px on the first Update3.
							if (TrigMath.Abs(num10) > 40 && num9 < 10 && this.scrollPosition > 0 && this.scrollPosition < this.maxScroll)
							{
								this.flingVelocity = num10 / num9 * 10;
							}
							// Makes the next elapsed time large, so an old sample cannot start a
							// fling.
							this.lastMoveTick = -1L;
							if (TrigMath.Abs(num) < 10)
							{
								// A release within 4 ticks shows the highlight and defers
								// selection for 5 frames through tapDelay, so the highlight is
								// seen before the action runs.
								if (num2 <= 4L)
								{
									this.IsPaused = false;
									this.tapDelay = 5;
								}
								else if (!this.IsPaused)
								{
									this.SelectAtPointer();
								}
							}
							this.dragging = false;
							GameScreen.IsDragging = false;
						}
					}
					if (!this.dragging)
					{
						// Releasing outside the strip after a touch that began here starts the
						// slide-out close without selecting.
						if (!GameScreen.PointInRectInt(this.left + 4, this.top + 4, this.width - 8, this.height - 8) && GameScreen.IsDragging && this.touchStarted)
						{
							this.holdFling = false;
							this.touchStarted = false;
							if (!this.dragging)
							{
								if (!this.isClosing)
								{
									this.targetOffset = -this.width;
								}
								this.isClosing = true;
							}
							this.dragging = false;
							GameScreen.IsDragging = false;
						}
					}
				}
				else
				{
					if (GameScreen.IsTouchBegan)
					{
						this.lastDragPos = GameScreen.PointerStartY;
						if (this.isHorizontal)
						{
							this.lastDragPos = GameScreen.PointerStartX;
						}
						this.dragStep = 1;
						this.dragCounter = 0;
						this.touchStarted = true;
						// The strip mode uses a hit area wider than the panel (2 px on each side,
						// 7 above, 8 below). Starting from displayScroll lets a touch grab a fling
						// where it is drawn.
						if (GameScreen.PointInRectInt(this.left - 2, this.listTop - 7 + GameScreen.TopOffset, this.width + 4, this.height + 15))
						{
							GameScreen.IsTouchBegan = false;
							this.dragStartScroll = this.displayScroll;
							this.pressTick = this.tickCount;
							this.dragging = true;
						}
					}
					if (this.dragging)
					{
						int num12 = this.lastDragPos - GameScreen.PointerY;
						if (this.isHorizontal)
						{
							num12 = this.lastDragPos - GameScreen.PointerX;
							this.lastDragPos = GameScreen.PointerX;
						}
						else
						{
							this.lastDragPos = GameScreen.PointerY;
						}
						long num13 = this.tickCount - this.pressTick;
						if (GameScreen.IsTouchActive)
						{
							this.lastPointer = GameScreen.PointerY;
							if (this.isHorizontal)
							{
								this.lastPointer = GameScreen.PointerX;
							}
							this.lastMoveTick = this.tickCount;
							this.flingVelocity = 0;
							if (TrigMath.Abs(num12) < 10)
							{
								int num14 = this.listTop;
								int num15 = this.itemHeight;
								if (this.isHorizontal)
								{
									num15 = this.itemWidth;
								}
								int num16 = (this.scrollPosition + GameScreen.PointerY - num14) / num15;
								if (this.isHorizontal)
								{
									num14 = this.left + Controller.Lives / 4;
									num16 = (this.scrollPosition + GameScreen.PointerX - num14) / num15;
								}
								if (num16 >= 0 && num16 < this.itemCount)
								{
									this.selectedIndex = num16;
								}
							}
							if (TrigMath.Abs(GameScreen.GetDragDeltaX()) >= 10 || TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10)
							{
								this.IsPaused = true;
							}
							else if (num13 > 3L && num13 < 8L)
							{
								this.IsPaused = false;
							}
							// While overscrolled, the list moves half as far as the finger as
							// resistance. In range it follows the finger 1:1.
							if (this.displayScroll < 0 || this.displayScroll >= this.maxScroll)
							{
								this.scrollPosition = this.dragStartScroll + num12 / 2;
								this.dragStartScroll = this.scrollPosition;
							}
							else
							{
								this.scrollPosition = this.dragStartScroll + num12;
								this.dragStartScroll = this.scrollPosition;
							}
							this.displayScroll = this.scrollPosition;
						}
						if (GameScreen.IsDragging && GameScreen.PointInRectInt(this.left - 2, this.listTop - 7 + GameScreen.TopOffset, this.width + 4, this.height + 15))
						{
							int num17 = (int)(this.tickCount - this.lastMoveTick);
							int num18 = this.lastPointer - GameScreen.PointerY;
							if (this.isHorizontal)
							{
								num18 = this.lastPointer - GameScreen.PointerX;
							}
							if (TrigMath.Abs(num18) > 40 && num17 < 10 && this.scrollPosition > 0 && this.scrollPosition < this.maxScroll)
							{
								this.flingVelocity = num18 / num17 * 10;
							}
							this.lastMoveTick = -1L;
							if (TrigMath.Abs(num12) < 10)
							{
								if (num13 <= 4L)
								{
									this.IsPaused = false;
									this.tapDelay = 5;
								}
								else if (!this.IsPaused)
								{
									this.SelectAtPointer();
								}
							}
							this.dragging = false;
							GameScreen.IsDragging = false;
						}
					}
					// A release outside the expanded area closes at once through Dismiss.
					if (!GameScreen.PointInRectInt(this.left - 2, this.listTop - 7 + GameScreen.TopOffset, this.width + 4, this.height + 15))
					{
						if (this.touchStarted && GameScreen.IsDragging)
						{
							this.Dismiss();
							this.dragging = false;
							GameScreen.IsDragging = false;
						}
					}
				}
			}
		}

		public void Dismiss()
		{
			this.touchStarted = false;
			// During a drag the call only clears touchStarted. Otherwise it closes the menu, runs
			// activeOverlay and zeroes the offsets.
			if (!this.dragging)
			{
				this.isActive = (this.isHorizontal = false);
				GameScreen.OverlayScreen = null;
				if (this.activeOverlay != null)
				{
					this.activeOverlay.Execute();
				}
				int num = 0;
				GameScreen.ScrollX = num;
				this.currentOffset = num;
				this.targetOffset = num;
			}
		}

		public override void Draw(GuiPainter a)
		{
			// Slide-in: the whole menu is drawn shifted down by slideOffset.
			a.Translate(0, this.slideOffset);
			this.DrawMenu(a);
			base.Draw(a);
		}

		private void DrawMenu(GuiPainter a)
		{
			GameScreen.ScrollX = 0;
			GameScreen.BeginCameraTransform(a);
			if (GameScreen.CurrentScene != FormationEditor.instance)
			{
				GameScreen.Backdrop.DrawBackground(a);
			}
			if (GameState.ActiveUnit != null && FormationEditor.GetInstance().activeTarget != null)
			{
				((CreatureUnit)GameState.ActiveUnit).DrawOverlay(a, FormationEditor.GetInstance().activeTarget.PositionX, FormationEditor.GetInstance().activeTarget.PositionY, false);
			}
			// Drops the camera translation so the panel is placed in screen coordinates, then
			// moves into the strip's content area scrolled by displayScroll.
			a.Translate(-a.GetOffsetX(), -a.GetOffsetY());
			a.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ViewHeight);
			GameScreen.Backdrop.DrawPanel(a, this.left, this.top, this.width, this.height + 3, -1, false);
			a.Translate(this.left + Controller.Lives + 1, this.top);
			a.SetClip(0, 5, this.width - Controller.Lives * 2 - 2, this.height + 10 - 10);
			a.Translate(-this.displayScroll, 0);
			// Only visible items are rendered. For example, scroll 90, itemWidth 40, width 210
			// give items 2 up to 9, capped at itemCount.
			int i = this.displayScroll / this.itemWidth;
			if (i < 0)
			{
				i = 0;
			}
			int num = i + this.width / this.itemWidth + 2;
			if (num > this.itemCount)
			{
				num = this.itemCount;
			}
			if (!this.IsPaused)
			{
				a.SetColor(16115642);
				a.DrawSolidRect((float)(this.selectedIndex * this.itemWidth + 4), (float)(this.height / 2 - this.itemHeight / 2 + 4 + 5), (float)(this.itemWidth - 8), (float)(this.itemHeight + 4 - 8 - 10));
			}
			for (int j = i; j < num; j++)
			{
				((DrawCommand)this.items.GetAt(j)).Render(a, j * this.itemWidth + this.itemWidth / 2, this.itemHeight / 2 + 4);
			}
			if (this.selectedIndex >= 0 && this.selectedIndex < this.items.GetCount())
			{
				DrawCommand command = (DrawCommand)this.items.GetAt(this.selectedIndex);
				// Widens the clip so the label above the strip can extend past the panel.
				a.SetClip(this.displayScroll - 50, -100, this.displayScroll + GameScreen.ScreenWidth + 100, this.height + 200);
				int num2 = this.selectedIndex * this.itemWidth + this.itemWidth / 2;
				// When the strip is wider than the screen, the label is kept inside the visible
				// window. For example, label half-width 30 at item centre 10 with scroll 0 moves
				// to 30.
				if (this.itemCount * this.itemWidth + Controller.Lives * 2 + 10 > GameScreen.ScreenWidth)
				{
					int num3 = Fonts.Default.MeasureWidth(command.Label) / 2;
					if (num2 - num3 < this.displayScroll)
					{
						num2 = this.displayScroll + num3;
					}
					else if (num2 + num3 > GameScreen.ScreenWidth + this.displayScroll - 15)
					{
						num2 = GameScreen.ScreenWidth + this.displayScroll - num3 - 15;
					}
				}
				Fonts.FontRenderer.DrawText(a, command.Label, (float)num2, (float)(-Controller.FontHeight - 3), 2);
			}
			GameScreen.BeginCameraTransform(a);
		}

		public override void Update3()
		{
			if (this.tapDelay > 0)
			{
				this.tapDelay--;
				if (this.tapDelay == 0)
				{
					this.SelectAtPointer();
				}
			}
			if (this.slideOffset != 0)
			{
				// Halves the remaining slide: 480, 240, ..., 3, 1, 0. An arithmetic shift leaves
				// -1 stuck at -1, which the next check snaps to 0.
				this.slideOffset += -this.slideOffset >> 1;
			}
			if (this.slideOffset == -1)
			{
				this.slideOffset = 0;
			}
			// Vertical mode: currentOffset moves a third of the way to the target, and ScrollX
			// shifts the scene with it. Once that step rounds to zero while closing, the close
			// finishes and any deferred selection runs.
			if (TrigMath.Abs(TrigMath.Abs(this.currentOffset) - TrigMath.Abs(this.targetOffset)) > 0 && !this.isHorizontal)
			{
				this.currentOffset += (this.targetOffset - this.currentOffset) / 3;
				GameScreen.ScrollX = this.width + this.currentOffset;
				if (this.isClosing && (this.targetOffset - this.currentOffset) / 3 == 0)
				{
					this.dragging = false;
					this.isClosing = false;
					this.touchStarted = false;
					this.isActive = false;
					if (this.selectOnClose)
					{
						this.selectOnClose = false;
						this.ActivateSelection();
					}
					GameScreen.ScrollX = 0;
				}
			}
			else
			{
				this.currentOffset = this.targetOffset;
			}
			if (this.currentOffset == -1)
			{
				this.currentOffset = 0;
			}
			this.ApplyScrollMomentum();
			this.UpdateListTop();
		}

		/// <summary>
		/// While flinging in range, the list moves flingVelocity/10 and the velocity decays 10%
		/// each frame until under 10. Overscroll damps it faster and stops it at half
		/// overscrollLimit past either end.
		/// </summary>
		public void ApplyScrollMomentum()
		{
			if (this.flingVelocity != 0)
			{
				if (this.displayScroll < 0 || this.displayScroll > this.maxScroll)
				{
					this.flingVelocity -= this.flingVelocity / 4;
					this.displayScroll += this.flingVelocity / 20;
					if (this.flingVelocity / 10 <= 1)
					{
						this.flingVelocity = 0;
					}
				}
				if (this.displayScroll < 0)
				{
					if (this.displayScroll < -this.overscrollLimit / 2)
					{
						this.displayScroll = -this.overscrollLimit / 2;
						this.scrollPosition = 0;
						this.flingVelocity = 0;
					}
				}
				else if (this.displayScroll > this.maxScroll)
				{
					if (this.displayScroll > this.maxScroll + this.overscrollLimit / 2)
					{
						this.displayScroll = this.maxScroll + this.overscrollLimit / 2;
						this.scrollPosition = this.maxScroll;
						this.flingVelocity = 0;
					}
				}
				else
				{
					this.displayScroll += this.flingVelocity / 10;
				}
				this.scrollPosition = this.displayScroll;
				this.flingVelocity -= this.flingVelocity / 10;
				if (this.flingVelocity / 10 == 0)
				{
					this.flingVelocity = 0;
				}
			}
			else if (this.displayScroll < 0)
			{
				this.scrollPosition = 0;
			}
			else if (this.displayScroll > this.maxScroll)
			{
				this.scrollPosition = this.maxScroll;
			}
			if (this.displayScroll != this.scrollPosition)
			{
				// Eases a quarter of the gap per frame with a sixteenths remainder. For example,
				// target 100, shown 60: 160 added to the remainder moves 10 px, leaving 0.
				this.scrollDelta = this.scrollPosition - this.displayScroll << 2;
				this.scrollMomentum += this.scrollDelta;
				this.displayScroll += this.scrollMomentum >> 4;
				this.scrollMomentum &= 15;
			}
		}

		/// <summary>
		/// Steps toward top, but the final assignment leaves listTop equal to top after every call.
		/// </summary>
		private void UpdateListTop()
		{
			if (this.listTop > this.top)
			{
				int num = this.listTop - this.top >> 2;
				if (num < 1)
				{
					num = 1;
				}
				this.listTop -= num;
			}
			this.listTop = this.top;
		}
	}
}
