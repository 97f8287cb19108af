/*
 * Runs touch-driven menus and sprite drawing. ItemScroller is a single shared vertical list of
 * draw commands. Its Tick turns presses into dragging, a highlighted row, a fling or an invoked
 * command, and Update3 moves the list with a fling decay and an integer spring. ListMenu does
 * similar work for a horizontal strip of labelled slots: HandleInput returns how many slots a tap
 * moved the selection, and UpdateScroll scrolls the strip and a marquee for a long title.
 * DrawableElement and ItemRenderer draw catalogue sprites, with an animated placeholder until a
 * sprite's frame is loaded. NotificationService wraps AndroidNotifier, and the remaining classes
 * only hold data.
 */
using System;
using Gameplay;
using App.Core;
namespace Gameplay
{
	/// <summary>
	/// Offsets grow downward through the content. scrollOffset is what Draw uses, and targetOffset
	/// is where the spring in ApplyScrollPhysics pulls it. IsPaused works as a highlight switch,
	/// because the selected row is only drawn highlighted while it is false.
	/// </summary>
	public class ItemScroller : App.Core.ScreenBase
	{
		/// <summary>
		/// Per-frame update. A pending delayed release is counted down first, then the icons
		/// update, then the scroll moves. releaseDelay is set to 5 on a quick tap, so the command
		/// runs on the fifth call after that tap.
		/// </summary>
		public override void Update3()
		{
			if (releaseDelay > 0)
			{
				releaseDelay--;
				if (releaseDelay == 0)
				{
					ReleaseSelection();
				}
			}
			for (int i = 0; i < items.GetCount(); i++)
			{
				icons[i].dpm();
			}
			ApplyScrollPhysics();
		}
		/// <summary>
		/// Input step. A press inside the hit strip starts a drag, and while it is held the drag
		/// moves the list and may choose a row. When GameScreen.IsDragging is raised the press
		/// ends, which may start a fling, invoke the command now or later, or close the overlay.
		/// </summary>
		public override void Tick()
		{
			tickCount++;
			if (Core.GameScreen.IsTouchBegan)
			{
				touchStarted = true;
				Core.GameScreen.IsTouchBegan = false;
				// The hit strip is centred on originX and is three hitWidths wide. With hitWidth
				// 30 it spans originX-45 to originX+45, and it runs viewHeight down from
				// HintAlpha.
				if (Core.GameScreen.PointInRectInt(originX - hitWidth - hitWidth / 2, Core.GameScreen.HintAlpha, hitWidth * 3, viewHeight))
				{
					isPressed = true;
					lastPointerY = Core.GameScreen.PointerStartY;
					pressedWhileFlinging = false;
					// A press that lands while a fling is running is remembered, so that it stops
					// the fling without re-enabling the highlight.
					if (flingVelocity != 0)
					{
						pressedWhileFlinging = true;
					}
					dragStartOffset = targetOffset;
					pressTick = tickCount;
					isPressed = true;
				}
			}
			if (isPressed)
			{
				// A positive deltaY means the finger moved up since the last tick, which increases
				// the offset and scrolls the content up.
				int deltaY = lastPointerY - Core.GameScreen.PointerY;
				lastPointerY = Core.GameScreen.PointerY;
				long heldTicks = tickCount - pressTick;
				if (Core.GameScreen.IsTouchActive)
				{
					// The pointer is sampled every other tick, and the release code later measures
					// fling speed from this sample.
					if (tickCount % 2L == 0L)
					{
						sampleY = Core.GameScreen.PointerY;
						sampleTick = tickCount;
					}
					flingVelocity = 0;
					if (Core.TrigMath.Abs(deltaY) < 10)
					{
						int top = Core.GameScreen.HintAlpha;
						// The row is the pointer position in content space divided by rowHeight.
						// For example, with targetOffset 90, PointerY 150, top 60 and rowHeight
						// 45, the row is (90+150-60)/45 = 4.
						int row = (targetOffset + Core.GameScreen.PointerY - top) / rowHeight;
						if (row >= 0 && row < items.GetCount())
						{
							selectedIndex = row;
						}
					}
					// Moving 10 pixels or more hides the highlight. Holding still for 4 to 7 ticks
					// on a valid row shows it again, unless the press stopped a fling.
					if (Core.TrigMath.Abs(Core.GameScreen.GetDragDeltaY()) >= 10)
					{
						IsPaused = true;
					}
					else if (heldTicks > 3L && heldTicks < 8L)
					{
						int listTop = Core.GameScreen.HintAlpha;
						int pressedRow = (targetOffset + Core.GameScreen.PointerY - listTop) / rowHeight;
						if (pressedRow >= 0 && pressedRow < items.GetCount() && !pressedWhileFlinging)
						{
							IsPaused = false;
						}
					}
					if (targetOffset < 0 || targetOffset > maxScroll)
					{
						// The offset follows half of each tick's finger movement, so a 20-pixel
						// move scrolls 10 pixels. The result becomes the base for the next tick.
						targetOffset = dragStartOffset + deltaY / 2;
						dragStartOffset = targetOffset;
					}
					else
					{
						targetOffset = dragStartOffset + deltaY / 2;
						dragStartOffset = targetOffset;
					}
					// While the finger is down, the drawn offset snaps straight to the target with
					// no spring easing.
					scrollOffset = targetOffset;
				}
				if (Core.GameScreen.IsDragging)
				{
					isPressed = false;
					Core.GameScreen.IsTouchBegan = false;
					int handled = 0;
					pressedWhileFlinging = false;
					int sampleTicks = (int)(tickCount - sampleTick);
					int sampleDelta = sampleY - Core.GameScreen.PointerY;
					// A fling starts only when the last sample lies more than 40 pixels away and
					// fewer than 10 ticks ago, and the list is strictly inside its range. For
					// example, 60 pixels over 3 ticks gives 60/3*10 = 200, using integer division.
					if (Core.TrigMath.Abs(sampleDelta) > 40 && sampleTicks < 10 && targetOffset > 0 && targetOffset < maxScroll)
					{
						flingVelocity = sampleDelta / sampleTicks * 10;
					}
					if (Core.TrigMath.Abs(Core.GameScreen.GetDragDeltaY()) > 10)
					{
						handled = 1;
					}
					sampleTick = -1L;
					// Only a release that barely moved counts as a tap. A press held 4 ticks or
					// less shows the highlight and invokes the command 5 updates later, so the
					// highlight is visible first. A longer hold invokes it at once if the
					// highlight is showing.
					if (Core.TrigMath.Abs(deltaY) < 10)
					{
						if (heldTicks <= 4L)
						{
							IsPaused = false;
							releaseDelay = 5;
							handled = 1;
						}
						else if (!IsPaused)
						{
							ReleaseSelection();
							handled = 1;
						}
					}
					isPressed = false;
					touchStarted = false;
					Core.GameScreen.IsDragging = false;
					// If the release was neither a drag nor a tap, the overlay is closed and
					// base.Tick is skipped for this tick.
					if (handled == 0)
					{
						Core.GameScreen.OverlayScreen = null;
						return;
					}
				}
			}
			// A touch that started outside the hit strip and was then released also closes the
			// overlay.
			if (touchStarted && Core.GameScreen.IsDragging)
			{
				touchStarted = false;
				Core.GameScreen.IsDragging = false;
				Core.GameScreen.OverlayScreen = null;
			}
			base.Tick();
		}
		/// <summary>
		/// The whole list is drawn shifted up by scrollOffset. Each icon gets frame image 1 when it
		/// is the highlighted selection and image 0 otherwise. The label goes above the icon and
		/// the command draws itself at the icon's position.
		/// </summary>
		public override void Draw(Core.GuiPainter g)
		{
			Core.GameScreen.BeginFixedTransform(g);
			g.Translate(0, -scrollOffset);
			for (int i = 0; i < items.GetCount(); i++)
			{
				Core.DrawCommand item = (Core.DrawCommand)items.GetAt(i);
				if (!IsPaused && i == selectedIndex)
				{
					g.DrawImageAt(frameImages[1], (float)icons[i].dpe, (float)icons[i].dpf, 3);
				}
				else
				{
					g.DrawImageAt(frameImages[0], (float)icons[i].dpe, (float)icons[i].dpf, 3);
				}
				Core.Fonts.FontRenderer.DrawText(g, item.Label, (float)icons[i].dpe, (float)(icons[i].dpf - 20 - Core.Controller.bpa / 2), 2);
				item.Render(g, icons[i].dpe, icons[i].dpf);
			}
			base.Draw(g);
		}
		/// <summary>
		/// The instance is created lazily on first use and reused afterwards, so Initialize must be
		/// called again for each new list.
		/// </summary>
		public static ItemScroller GetInstance()
		{
			if (ItemScroller.Instance != null)
			{
				return ItemScroller.Instance;
			}
			return ItemScroller.Instance = new ItemScroller();
		}
		public ItemScroller()
		{
		}
		/// <summary>
		/// Sets the list up for a new command list anchored at (x, y). The frame images load only
		/// on the first call. Icons are rebuilt with one per item, placed 45 pixels apart. For
		/// example, with HintAlpha 60, row 2 gets dph 25+60+90 = 175.
		/// </summary>
		public void Initialize(Core.ObjectList list, int x, int y)
		{
			if (this.frameImages == null)
			{
				this.frameImages = new Core.TextureImage[2];
				for (int i = 0; i < 2; i++)
				{
					this.frameImages[i] = Core.TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.rdw() + i);
				}
			}
			this.items = list;
			this.icons = new Network.Icon[list.GetCount()];
			this.rowHeight = 45;
			this.originX = x;
			this.originY = y;
			for (int j = 0; j < list.GetCount(); j++)
			{
				this.icons[j] = new Network.Icon(this.originX, this.originY);
				this.icons[j].dpg = this.icons[j].dpe;
				this.icons[j].dph = 25 + Core.GameScreen.HintAlpha + j * this.rowHeight;
			}
			this.hitWidth = 30;
			this.viewHeight = Core.GameScreen.ViewHeight;
			// maxScroll is the content height minus the visible band, which excludes HintAlpha at
			// the top and bottom. For example, 10 rows with viewHeight 400 and HintAlpha 60 give
			// 450-280 = 170. A list that fits gets 0.
			this.maxScroll = list.GetCount() * this.rowHeight - (this.viewHeight - Core.GameScreen.HintAlpha * 2);
			if (this.maxScroll < 0)
			{
				this.maxScroll = 0;
			}
			this.scrollOffset = (this.targetOffset = 0);
			// Nothing is highlighted until the user presses a row.
			IsPaused = true;
			SetAsCurrent();
		}
		/// <summary>
		/// Moves scrollOffset one step. A fling moves it directly and decays. With no fling and no
		/// press, the target is put back inside the range. A fixed-point spring then pulls
		/// scrollOffset toward targetOffset.
		/// </summary>
		public void ApplyScrollPhysics()
		{
			if (flingVelocity != 0)
			{
				// Past either edge, a fling loses a quarter of its speed per tick, adds an extra
				// velocity/20, and stops once velocity/10 drops to 1.
				if (scrollOffset < 0 || scrollOffset > maxScroll)
				{
					flingVelocity -= flingVelocity / 4;
					scrollOffset += flingVelocity / 20;
					if (flingVelocity / 10 <= 1)
					{
						flingVelocity = 0;
					}
				}
				if (scrollOffset < 0)
				{
					// Overscroll is capped at half the view height beyond either edge. At the cap,
					// the fling ends and the target is set to the edge, so the spring pulls the
					// list back.
					if (scrollOffset < -viewHeight / 2)
					{
						scrollOffset = -viewHeight / 2;
						targetOffset = 0;
						flingVelocity = 0;
					}
				}
				else if (scrollOffset > maxScroll)
				{
					if (scrollOffset > maxScroll + viewHeight / 2)
					{
						scrollOffset = maxScroll + viewHeight / 2;
						targetOffset = maxScroll;
						flingVelocity = 0;
					}
				}
				else
				{
					scrollOffset += flingVelocity / 10;
				}
				targetOffset = scrollOffset;
				// Inside the range the fling loses a tenth per tick, for example 200, 180, 162 and
				// so on. It ends once velocity/10 truncates to 0, which means a magnitude below
				// 10.
				flingVelocity -= flingVelocity / 10;
				if (flingVelocity / 10 == 0)
				{
					flingVelocity = 0;
				}
			}
			else if (!isPressed)
			{
				if (scrollOffset < 0)
				{
					targetOffset = 0;
				}
				else if (scrollOffset > maxScroll)
				{
					targetOffset = maxScroll;
				}
			}
			if (scrollOffset != targetOffset)
			{
				// Spring step. The force is the gap times 4, the offset moves momentum/16, and the
				// low 4 bits stay as a remainder for the next tick. For example, a gap of 32 from
				// rest gives momentum 128, a move of 8 and a remainder of 0. For a negative
				// momentum of -20, the offset moves -2 and the remainder is 12.
				scrollForce = targetOffset - scrollOffset << 2;
				scrollMomentum += scrollForce;
				scrollOffset += scrollMomentum >> 4;
				scrollMomentum &= 15;
			}
		}
		/// <summary>
		/// Ends the press, runs the selected item's command and closes the overlay. selectedIndex
		/// must be a valid index into items.
		/// </summary>
		public void ReleaseSelection()
		{
			isPressed = false;
			((Core.DrawCommand)this.items.GetAt(selectedIndex)).Invoke();
			Core.GameScreen.OverlayScreen = null;
		}
		public static ItemScroller Instance;
		private Core.ObjectList items;
		private int originX;
		private int originY;
		private int hitWidth;
		private int rowHeight;
		/// <summary>
		/// The offset the spring aims for. Dragging, edge clamping and fling all write it.
		/// </summary>
		public int targetOffset;
		public int scrollOffset;
		public int scrollMomentum;
		public int scrollForce;
		public int maxScroll;
		public int viewHeight;
		public int selectedIndex;
		private Network.Icon[] icons;
		private Core.TextureImage[] frameImages;
		/// <summary>
		/// Counts the remaining updates until a tapped command runs, and 0 means nothing is
		/// pending.
		/// </summary>
		private int releaseDelay;
		private bool isPressed;
		private bool pressedWhileFlinging;
		private bool touchStarted;
		private int dragStartOffset;
		private int reserveA;
		private int reserveB;
		private int lastPointerY;
		private int sampleY;
		private long reserveTick;
		private long pressTick;
		private long tickCount;
		private long sampleTick;
		private int reserveC;
		/// <summary>
		/// The fling speed in tenths of a pixel per tick while inside the range, and 0 means no
		/// fling.
		/// </summary>
		private int flingVelocity;
	}
}
namespace Core
{
	/// <summary>
	/// Holds descriptive text for one resource, plus the kind constants 0 to 4.
	/// </summary>
	public class ResourceInfo
	{
		public ResourceInfo()
		{
		}
		public string Title;
		public string Artist;
		public string Source;
		public string Path;
		public string Description;
		public string[] Tags;
		public string Author;
		public string Url;
		public string Version;
		public sbyte Difficulty;
		public static short SelectedId;
		public const sbyte KindNone = 0;
		public const sbyte KindSingle = 1;
		public const sbyte KindDouble = 2;
		public const sbyte KindTriple = 3;
		public const sbyte KindQuad = 4;
	}
	public class NotificationService
	{
		public NotificationService()
		{
		}
		public static NotificationService GetInstance()
		{
			if (NotificationService.Instance != null)
			{
				return NotificationService.Instance;
			}
			return NotificationService.Instance = new NotificationService();
		}
		/// <summary>
		/// Schedules a notification through AndroidNotifier with the given id and delay. Any
		/// exception from scheduling is caught and ignored, so a failure is silent.
		/// </summary>
		public void Show(int id, TimeSpan delay, string title, string text)
		{
			try
			{
				AndroidNotifier.ScheduleWithId(id, delay, title, text, new UnityEngine.Color32(217, 78, 247, byte.MaxValue), true, true, true, App.Localization.StringResources.GetString5(), null, App.Localization.StringResources.GetString279(), Array.Empty<AndroidNotifier.NotificationAction>());
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Cancels only the notification with this id.
		/// </summary>
		public void Hide(int id)
		{
			AndroidNotifier.Cancel(id);
		}
		public void Dismiss()
		{
			CancelAllNotifications();
		}
		private void CancelAllNotifications()
		{
			AndroidNotifier.CancelAll();
		}
		public static NotificationService Instance;
	}
	public class ItemInfo2
	{
		public int Id;
		public int Rank;
		public string Name;
		public string Label;
		public string Text;
		public string Caption;
		public string Detail;
		public ObjectList Owner;
	}
}
namespace Gameplay
{
	public class VisibleSprite : Game.MapObject
	{
		/// <summary>
		/// PosY holds the sprite's tile width and serves as the width used for culling.
		/// </summary>
		public VisibleSprite(int x, int y, Core.TextureImage sprite)
		{
			this.X = x;
			this.Y = y;
			this.image = sprite;
			this.PosY = (short)sprite.TileWidth();
		}
		public override void Draw(Core.GuiPainter g)
		{
			// Skips drawing when the sprite lies wholly left or right of the camera view. For
			// example, with width 40 and ViewX 100, a sprite at X=79 ends at 99 and is skipped.
			if (this.X + this.PosY / 2 < Network.CameraViewport.GetShared().ViewX || this.X - this.PosY / 2 > Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth)
			{
				return;
			}
			// The image is anchored bottom-centre, so X and Y mark the sprite's base.
			g.DrawImageAt(this.image, (float)this.X, (float)this.Y, Core.GuiPainter.AlignBottom | Core.GuiPainter.AlignCenterX);
		}
		private Core.TextureImage image;
	}
}
namespace Network
{
	/// <summary>
	/// A horizontal option strip centred on screen. The scroll fields are static, so every ListMenu
	/// shares one scroll position.
	/// </summary>
	public class ListMenu
	{
		public static ListMenu GetInstance()
		{
			if (ListMenu.Instance == null)
			{
				ListMenu.Instance = new ListMenu();
			}
			return ListMenu.Instance;
		}
		public ListMenu()
		{
			this.animSpeed = 30;
			// The selected-frame sprite's tile height becomes the hit height of each slot and is
			// passed to the strip's drawing.
			ListMenu.defaultStyle = (sbyte)Game.HudRenderer.SelectedFrameSprite.TileHeight;
		}
		/// <summary>
		/// Resets the menu for a new set of options. It loads two images per icon id, sizes the
		/// slots from the labels or the title, lays out the strip and clears the scroll.
		/// </summary>
		public void Open(string title, int menuWidth, int menuHeight, int count, sbyte state, string[] names, sbyte[] iconIds)
		{
			this.selectedIndex = 0;
			ListData = null;
			this.useSecondaryBounds = false;
			this.iconsReady = false;
			this.itemIcons = null;
			if (iconIds != null)
			{
				this.itemIcons = new Core.TextureImage[iconIds.Length][];
				for (int i = 0; i < iconIds.Length; i++)
				{
					this.itemIcons[i] = new Core.TextureImage[]
					{
						Core.TextureImage.LoadResource(StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString280() + (int)iconIds[i] + App.Localization.StringResources.GetString58()),
						Core.TextureImage.LoadResource(StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString280() + (int)iconIds[i] + App.Localization.StringResources.GetString281())
					};
				}
			}
			this.animSpeed = 70;
			this.width = menuWidth;
			this.itemHeight = menuHeight;
			this.selectedHeight = this.itemHeight;
			this.itemCount = count;
			this.labels = null;
			this.labelWidth = 0;
			// With two or more names, each label is cut to 10 characters and trimmed. labelWidth
			// becomes the widest label plus 15, clamped to the range 63 to 100.
			if (names != null && names.Length > 1)
			{
				this.labels = new string[names.Length];
				for (int j = 0; j < names.Length; j++)
				{
					if (names[j].Length > 10)
					{
						this.labels[j] = names[j].Substring(0, 10).Trim();
					}
					else
					{
						this.labels[j] = names[j];
					}
					int textWidth = Core.Fonts.Bold.MeasureWidth(this.labels[j]) + 15;
					if (textWidth > this.labelWidth)
					{
						this.labelWidth = textWidth;
					}
					if (this.labelWidth < 63)
					{
						this.labelWidth = 63;
					}
					if (this.labelWidth > 100)
					{
						this.labelWidth = 100;
					}
				}
				if (names.Length > 3)
				{
					gap = 8;
					slotWidth = this.labelWidth + 2;
				}
				this.SetTitle(names[this.selectedIndex]);
			}
			else
			{
				this.SetTitle(title);
				this.labelWidth = Core.Fonts.Bold.MeasureWidth(title) + 15;
				// Without a list of names, the slot width ends up fixed at 120.
				this.labelWidth = 120;
			}
			if (iconIds != null)
			{
				this.labelWidth = 55;
			}
			// Slot spacing is set here for every case. slotWidth is labelWidth plus 2.
			gap = 14;
			slotWidth = this.labelWidth + 2;
			this.Reposition();
			this.itemOffsets = new int[this.itemCount];
			this.itemTimers = new int[this.itemCount];
			this.visibleCount = this.width / slotWidth;
			this.animState = state;
			maxScroll = 0f;
			// For example, with a width of 300 and labelWidth 80, the slot is 82 wide and 3 slots
			// are visible. With 6 items, maxScroll is 492-246 = 246, and a strip that fits gets 0.
			maxScroll = (float)(this.itemCount * slotWidth - this.visibleCount * slotWidth);
			if (maxScroll < 0f)
			{
				maxScroll = 0f;
			}
			scrollCurrent = (scrollPos = 0f);
			if (this.isPressed)
			{
				this.isPressed = false;
			}
		}
		/// <summary>
		/// Recomputes only the slot width from the given names with the same 63–100 clamp, and
		/// leaves the stored labels unchanged.
		/// </summary>
		public void SetLabels(string[] names)
		{
			if (names != null)
			{
				this.labelWidth = 0;
				for (int i = 0; i < names.Length; i++)
				{
					int textWidth = Core.Fonts.Bold.MeasureWidth(names[i]) + 15;
					if (textWidth > this.labelWidth)
					{
						this.labelWidth = textWidth;
					}
					if (this.labelWidth < 63)
					{
						this.labelWidth = 63;
					}
					if (this.labelWidth > 100)
					{
						this.labelWidth = 100;
					}
				}
				gap = 14;
				slotWidth = this.labelWidth + 2;
			}
		}
		public void SetStyles(sbyte[] styles)
		{
		}
		/// <summary>
		/// Scrolls so the chosen slot is visible. If the slot starts in the left half of the view,
		/// the previous slot is put at the left edge, or the strip scrolls to 0 for slots 0 and 1.
		/// Otherwise the slot is moved to just past the centre. For example, with slot 82, width
		/// 300 and 8 items, index 5 from 0 gives 410-150+14 = 274.
		/// </summary>
		public void SelectIndex(int index)
		{
			this.selectedIndex = index;
			if ((float)(this.selectedIndex * slotWidth) - scrollPos <= (float)(this.width / 2))
			{
				if (this.selectedIndex == 0 || this.selectedIndex - 1 == 0)
				{
					scrollPos = 0f;
					return;
				}
				scrollPos = this.selectedIndex * slotWidth - slotWidth;
				return;
			}
			else if ((float)(this.selectedIndex * slotWidth) - scrollPos > (float)(this.width / 2) && (this.selectedIndex < this.itemCount - 1 || scrollPos == 0f))
			{
				scrollPos = (float)(this.selectedIndex * slotWidth - this.width / 2 + gap);
			}
		}
		public void SetTitle(string title)
		{
			this.selectedLabel = title;
			this.titleWidth = Core.Fonts.Bold.MeasureWidth(this.selectedLabel);
		}
		public void Reposition()
		{
			this.originX = Core.GameScreen.CenterX - this.width / 2;
			// The menu is centred vertically, and it is lifted 5 pixels while the on-screen
			// keyboard is visible.
			this.originY = (Core.GameScreen.ViewHeight - (UnityEngine.TouchScreenKeyboard.visible ? 10 : 0)) / 2 - this.itemHeight / 2;
		}
		/// <summary>
		/// Only non-selected slots get an offset, each with a random timer from
		/// TrigMath.RandomUpTo(20).
		/// </summary>
		public void SetItemOffset(int offset, int index)
		{
			if (index != this.selectedIndex)
			{
				this.itemOffsets[index] = offset;
				this.itemTimers[index] = Core.TrigMath.RandomUpTo(20);
			}
		}
		public void SelectLabel(string label, int index)
		{
			if (this.itemOffsets != null && index < this.itemOffsets.Length)
			{
				this.itemOffsets[index] = 0;
			}
			this.selectedLabel = label;
			this.titleWidth = Core.Fonts.Bold.MeasureWidth(this.selectedLabel);
			this.SelectIndex(index);
		}
		/// <summary>
		/// Replaces both per-slot arrays, so any earlier offsets and timers are lost.
		/// </summary>
		public void SetItemCount(int count)
		{
			this.itemOffsets = new int[count];
			this.itemTimers = new int[count];
			this.itemCount = count;
		}
		public void UpdateScroll()
		{
			// Marquee for a title wider than the slot. While marqueeTimer holds 40, blinkStep
			// moves the title left one step per tick. Once blinkStep + titleWidth/2 no longer
			// exceeds half the free width, the timer counts down and flips blinkStep's sign at 20.
			// At 0 the leftward stepping starts again.
			if (this.titleWidth > this.labelWidth - 15)
			{
				if ((int)this.blinkStep + this.titleWidth / 2 <= (this.labelWidth - 15) / 2)
				{
					if (this.marqueeTimer == 20)
					{
						this.blinkStep *= -1;
					}
					this.marqueeTimer--;
				}
				else if (this.marqueeTimer == 0 || this.marqueeTimer == 40)
				{
					this.marqueeTimer = 40;
					this.blinkStep -= 1;
				}
				else
				{
					this.marqueeTimer--;
				}
			}
			if (this.flingVelocity != 0f)
			{
				// Past an edge, the fling speed is capped at 500 and loses a fifth per tick. It
				// stops once |velocity/10|, truncated, is 10 or less.
				if (scrollCurrent < 0f || scrollCurrent > maxScroll)
				{
					if (this.flingVelocity > 500f)
					{
						this.flingVelocity = 500f;
					}
					else if (this.flingVelocity < -500f)
					{
						this.flingVelocity = -500f;
					}
					this.flingVelocity -= this.flingVelocity / 5f;
					if (Core.TrigMath.Abs((int)(this.flingVelocity / 10f)) <= 10)
					{
						this.flingVelocity = 0f;
					}
				}
				// The fling moves the strip velocity/15 per tick, with the target following, and
				// then loses a twentieth.
				scrollCurrent += this.flingVelocity / 15f;
				scrollPos = scrollCurrent;
				this.flingVelocity -= this.flingVelocity / 20f;
			}
			else if (scrollCurrent < 0f)
			{
				scrollPos = 0f;
			}
			else if (scrollCurrent > maxScroll)
			{
				scrollPos = maxScroll;
			}
			if (scrollCurrent != scrollPos)
			{
				// The same fixed-point spring as ItemScroller, with the float gap truncated to an
				// int before scaling.
				scrollDeltaInt = (int)(scrollPos - scrollCurrent) << 2;
				scrollMomentum += scrollDeltaInt;
				scrollCurrent += (float)(scrollMomentum >> 4);
				scrollMomentum &= 15;
			}
		}
		/// <summary>
		/// Returns the number of slots a tap moved the selection, for example +3 from slot 2 to
		/// slot 5 or -2 from slot 2 to slot 0. It returns 0 for anything else, including drags and
		/// closing.
		/// </summary>
		public int HandleInput()
		{
			int result = 0;
			int hudX = Core.GameScreen.ScreenWidth / 2 - Gameplay.Hud.dma.TileWidth / 2;
			int hudY = 0;
			int hudWidth = Gameplay.Hud.dma.TileWidth;
			int hudHeight = Gameplay.Hud.dma.TileHeight;
			this.tickCount++;
			if (Core.GameScreen.IsTouchBegan)
			{
				// A press outside both the menu and the HUD tile, or inside the 40×40 corner box
				// in the secondary-bounds mode, starts a close with animState 5. Otherwise the
				// press is tested against each scrolled slot.
				if (this.animState != -1 && ((!Core.GameScreen.PointInRectInt(this.originX, this.originY, this.width, this.itemHeight) && !Core.GameScreen.PointInRectInt(hudX, hudY, hudWidth, hudHeight) && !this.useSecondaryBounds) || (this.useSecondaryBounds && Core.GameScreen.PointInRectInt(Core.GameScreen.ScreenWidth - 45, 0, 40, 40))))
				{
					this.isPressed = true;
					Core.GameScreen.IsTouchBegan = false;
					this.animState = 5;
				}
				else
				{
					for (int i = 0; i < this.itemCount; i++)
					{
						// Slot i starts at gap + originX + i*slotWidth - scrollCurrent. With gap
						// 14, originX 10, slot 82 and scroll 100, slot 3 starts at 170.
						if (Core.GameScreen.PointInRectInt(gap + this.originX + i * slotWidth - (int)scrollCurrent, this.originY, slotWidth, (int)ListMenu.defaultStyle))
						{
							Core.GameScreen.IsTouchBegan = false;
							this.lastPointerX = Core.GameScreen.PointerStartX;
							this.pressedWhileFlinging = false;
							if (this.flingState != 0)
							{
								this.pressedWhileFlinging = true;
							}
							this.dragStartScroll = scrollPos;
							this.pressTick = this.tickCount;
							this.isPressed = true;
							this.pressedIndex = i;
							break;
						}
					}
				}
			}
			if (this.isPressed)
			{
				int deltaX = this.lastPointerX - Core.GameScreen.PointerX;
				this.lastPointerX = Core.GameScreen.PointerX;
				long heldTicks = this.tickCount - this.pressTick;
				if (Core.GameScreen.IsTouchActive)
				{
					// Moving back over the menu during a closing press cancels the close by
					// setting animState to 0.
					if (this.animState != 0 && this.animState != -1 && ((Core.GameScreen.PointInRectInt(this.originX, this.originY, this.width, this.itemHeight) && !this.useSecondaryBounds) || (this.useSecondaryBounds && !Core.GameScreen.PointInRectInt(Core.GameScreen.ScreenWidth - 45, 0, 40, 40))))
					{
						this.animState = 0;
					}
					else if (this.pressedIndex != -1 && Core.GameScreen.PointInRectInt(this.originX, this.originY, this.width, this.itemHeight))
					{
						if (this.tickCount % 2 == 0)
						{
							this.lastSampleX = Core.GameScreen.PointerX;
							this.lastSampleTick = this.tickCount;
						}
						this.flingState = 0;
						if (Core.TrigMath.Abs(Core.GameScreen.GetDragDeltaY()) >= 10)
						{
							this.dragMoved = true;
						}
						else if (heldTicks > 3L && heldTicks < 8L)
						{
							int top = Core.GameScreen.HintAlpha;
							int index = (int)((scrollPos + Core.GameScreen.PointerX - top) / this.labelWidth);
							if (index >= 0 && index < this.itemCount && !this.pressedWhileFlinging)
							{
								this.dragMoved = false;
							}
						}
						if (scrollPos < 0f || scrollPos > maxScroll)
						{
							// The strip follows half of each tick's horizontal finger movement.
							scrollPos = this.dragStartScroll + (float)(deltaX / 2);
							this.dragStartScroll = scrollPos;
						}
						else
						{
							scrollPos = this.dragStartScroll + (float)(deltaX / 2);
							this.dragStartScroll = scrollPos;
						}
						scrollCurrent = scrollPos;
					}
				}
				if (Core.GameScreen.IsDragging)
				{
					this.isPressed = false;
					this.pressedWhileFlinging = false;
					// Releasing a closing press updates the current scene and resets animState.
					if (this.animState == 5)
					{
						Core.GameScreen.CurrentScene.Update();
						this.animState = 0;
					}
					else if (this.pressedIndex != -1)
					{
						int sampleTicks = this.tickCount - this.lastSampleTick;
						int sampleDelta = this.lastSampleX - Core.GameScreen.PointerX;
						// The fling is computed as in ItemScroller: more than 40 pixels within 10
						// ticks, only inside the range, using integer division before the float
						// cast.
						if (Core.TrigMath.Abs(sampleDelta) > 40 && sampleTicks < 10 && scrollPos > 0f && scrollPos < maxScroll)
						{
							this.flingVelocity = (float)(sampleDelta / sampleTicks * 10);
						}
						this.lastSampleTick = -1;
						if (Core.TrigMath.Abs(Core.GameScreen.GetDragDeltaX()) < 10)
						{
							int step = this.pressedIndex - this.selectedIndex;
							if (this.pressedIndex > this.selectedIndex || this.pressedIndex < this.selectedIndex)
							{
								this.selectedIndex = this.pressedIndex;
								// A slot whose label equals StringTable.Text571 gets two thirds of
								// the item height.
								this.selectedHeight = ((this.labels != null && this.labels[this.selectedIndex] == StringTable.Text571) ? (this.itemHeight * 2 / 3) : this.itemHeight);
								this.Reposition();
								return step;
							}
						}
						this.pressedIndex = -1;
					}
					Core.GameScreen.IsDragging = false;
				}
			}
			return result;
		}
		public void Draw(Core.GuiPainter g)
		{
			if (this.isVisible)
			{
				// Drawing is delegated to the backdrop. animState is passed divided by 3, so
				// closing state 5 becomes 1, and -1 is passed unchanged. The camera transform is
				// restored whether or not the menu is visible.
				Core.GameScreen.Backdrop.DrawOptionList(g, this.originX, this.originY, this.selectedHeight, this.width, this.selectedIndex, this.animSpeed, this.labelWidth, (int)ListMenu.defaultStyle, this.itemCount, this.visibleCount, this.itemTimers, this.itemOffsets, this.selectedLabel, (sbyte)((this.animState == -1) ? this.animState : (this.animState / 3)), this.blinkStep, this.iconsReady, this.useSecondaryBounds, this.labels, scrollCurrent, this.itemIcons);
				Core.GameScreen.BeginCameraTransform(g);
				return;
			}
			Core.GameScreen.BeginCameraTransform(g);
		}
		/// <summary>
		/// Fills the box with BorderColors[0], outlines it with BorderColors[2], and then draws two
		/// more outlines inset by 1 and 2 pixels.
		/// </summary>
		public static void DrawFrame(Core.GuiPainter g, int x, int y, int w, int h)
		{
			ListMenu.DrawRect(x, y, w, h, ListMenu.BorderColors[0], g);
			g.SetColor(ListMenu.BorderColors[2]);
			g.DrawOutline((float)x, (float)y, (float)w, (float)h);
			g.SetColor(12450472);
			g.DrawOutline((float)(x + 1), (float)(y + 1), (float)(w - 2), (float)(h - 2));
			g.SetColor(5738823);
			g.DrawOutline((float)(x + 2), (float)(y + 2), (float)(w - 4), (float)(h - 4));
		}
		public static void DrawRect(int x, int y, int w, int h, int color, Core.GuiPainter g)
		{
			g.SetColor(color);
			g.DrawSolidRect((float)x, (float)y, (float)w, (float)h);
		}
		static ListMenu()
		{
		}
		public static Core.TileSheet DefaultTheme;
		public static ListMenu Instance = null;
		public int itemHeight;
		public int selectedHeight;
		public int width;
		public int originX;
		public int originY;
		public int itemCount;
		public int labelWidth;
		public int animSpeed;
		public int selectedIndex;
		public int visibleCount;
		public int[] itemOffsets;
		public int[] itemTimers;
		public string selectedLabel;
		public string[] labels;
		public static sbyte defaultStyle;
		public sbyte animState;
		public sbyte blinkStep;
		private int titleWidth;
		public static int[] BorderColors;
		public static Core.TextureImage[][] Icons;
		public bool iconsReady;
		public bool useSecondaryBounds;
		public static float scrollPos;
		public static float scrollCurrent;
		public static float maxScroll;
		public static int scrollMomentum;
		public static int scrollDeltaInt;
		public static App.Core.BaseScreen ListData;
		public static int reserveA;
		public static int reserveB;
		public static int gap;
		public static int slotWidth;
		private Core.TextureImage[][] itemIcons;
		private int marqueeTimer;
		private int lastPointerX;
		private int flingState;
		private int lastSampleTick;
		private int tickCount;
		private int pressTick;
		private int lastSampleX;
		private int reserveC;
		private float dragStartScroll;
		private float flingVelocity;
		private int pressedIndex = -1;
		private bool pressedWhileFlinging;
		private bool isPressed;
		private bool dragMoved;
		public bool isVisible = true;
	}
	public abstract class DrawableElement
	{
		protected DrawableElement()
		{
		}
		/// <summary>
		/// A spriteId of -1 draws nothing. Sprites from 2000 on take the downloaded-frame path:
		/// tileIndex is a short, so the call resolves to the short-tile overload with transform 0.
		/// </summary>
		public virtual void Draw(Core.GuiPainter g, int x, int y, int anchor)
		{
			if (this.spriteId != -1)
			{
				if ((int)this.spriteId >= 2000)
				{
					this.Draw(g, this.tileIndex, x, y, 0, anchor);
					return;
				}
				ItemCatalog.gbs[(int)this.tileIndex].ctc(g, x, y, anchor);
			}
		}
		public virtual void Draw(Core.GuiPainter g, float x, float y, int anchor)
		{
			if (this.spriteId != -1)
			{
				if ((int)this.spriteId >= 2000)
				{
					this.Draw(g, this.tileIndex, x, y, 0, anchor);
					return;
				}
				ItemCatalog.gbs[(int)this.tileIndex].ctb(g, x, y, anchor);
			}
		}
		public virtual void Draw(Core.GuiPainter g, int x, int y, int transform, int anchor)
		{
			this.Draw(g, x, y, anchor);
		}
		public virtual void Draw(Core.GuiPainter g, int index, int x, int y, int layer, int extra)
		{
		}
		/// <summary>
		/// Draws the whole frame image once its frame is loaded or the element has no sprite.
		/// Otherwise it sends spriteId and the tile through PacketSender4 once every 200 frames,
		/// and meanwhile draws a looping placeholder.
		/// </summary>
		public void Draw(Core.GuiPainter g, short tile, int x, int y, int transform, int anchor)
		{
			Core.SpriteFrame frame = ItemCatalog.gdd((int)tile);
			if (frame.LastUsed != -1 || this.spriteId == -1)
			{
				g.DrawImageAligned(frame.Image, 0, 0, frame.Image.TileWidth(), frame.Image.TileHeight(), transform, x, y, anchor);
				return;
			}
			if (Core.GameScreen.FrameCounter % 200 == 10)
			{
				PacketSender4.GetInstance().SendShortQ(this.spriteId);
				PacketSender4.GetInstance().SendShortR(tile);
			}
			if (frame.LastUsed == -1)
			{
				// The placeholder shows tile animFrame/2, so 16 calls cycle through tiles 0 to 7.
				App.Dialogs.MessageWindow.CursorSprite.DrawTile(this.animFrame / 2, x, y, 3, g);
				this.animFrame++;
				if (this.animFrame >= 16)
				{
					this.animFrame = 0;
					return;
				}
			}
			else
			{
				g.DrawImageAt(Game.HudRenderer.BackgroundTexture, (float)x, (float)y, 3);
			}
		}
		/// <summary>
		/// The float-position version of the short-tile Draw, with the same loading behaviour.
		/// </summary>
		public void Draw(Core.GuiPainter g, short tile, float x, float y, int transform, int anchor)
		{
			Core.SpriteFrame frame = ItemCatalog.gdd((int)tile);
			if (frame.LastUsed != -1 || this.spriteId == -1)
			{
				g.aoq(frame.Image, 0f, 0f, (float)frame.Image.TileWidth(), (float)frame.Image.TileHeight(), transform, x, y, anchor, 0);
				return;
			}
			if (Core.GameScreen.FrameCounter % 200 == 10)
			{
				PacketSender4.GetInstance().SendShortQ(this.spriteId);
				PacketSender4.GetInstance().SendShortR(tile);
			}
			if (frame.LastUsed == -1)
			{
				App.Dialogs.MessageWindow.CursorSprite.DrawTile(this.animFrame / 2, (int)x, (int)y, 3, g);
				this.animFrame++;
				if (this.animFrame >= 16)
				{
					this.animFrame = 0;
					return;
				}
			}
			else
			{
				g.DrawImageAt(Game.HudRenderer.BackgroundTexture, x, y, 3);
			}
		}
		public virtual void DrawOverlay(Core.GuiPainter g, int x, int y, int transform, int anchor, int extra)
		{
		}
		// the element's picture: its downloaded frame (sprites from 2000 on), else its frame of the sheets
		public Core.TextureImage Icon
		{
			get
			{
				if ((int)this.spriteId >= 2000)
				{
					return ItemCatalog.GetIcon(this.tileIndex).Image;
				}
				return ItemCatalog.SpriteFrames[(int)this.tileIndex].GetImage(-1);
			}
		}
		public string Name { get { return this.name; } }
		public string dip { get { return this.name; } }
		public short IconId { get { return this.tileIndex; } }
		public int[] frameOffsets = new int[2];
		public short tileId;
		public short spriteId;
		public short tileIndex;
		public sbyte scale;
		public sbyte layer;
		public string name;
		public int zOrder;
		private int animFrame;
	}
}
namespace Game
{
	public class ItemRenderer : Network.DrawableElement
	{
		/// <summary>
		/// When tileIndex is the renderer's first tile, overlayTile's image is drawn cropped to
		/// that tile's card rectangle. Otherwise the renderer draws itself.
		/// </summary>
		public override void Draw(Core.GuiPainter g, int x, int y, int transform, int anchor)
		{
			TileRenderer tileRenderer = (TileRenderer)(object)Network.ItemCatalog.gdb(this.tileId);
			if ((int)this.tileIndex == (int)tileRenderer.TileIds[0])
			{
				Core.CardInfo info = Network.ItemCatalog.gbs[(int)tileRenderer.TileIds[0]];
				g.DrawImageAligned(Network.ItemCatalog.gdb((int)this.overlayTile).Image, (int)info.X, (int)info.Y, (int)info.FrameWidth, (int)info.FrameHeight, transform, x, y, anchor);
				return;
			}
			tileRenderer.Draw(g, x, y, anchor);
		}
		/// <summary>
		/// Draws part index of the composite using overlayTile. It uses the card rectangle for ids
		/// inside the gbs table and otherwise the loaded frame's full size. On Walker.BaseLayer the
		/// x offset is mirrored to -(offset + width): offset 5 and width 20 put the part at x-25.
		/// </summary>
		public override void Draw(Core.GuiPainter g, int index, int x, int y, int layer, int extra)
		{
			TileRenderer tileRenderer = (TileRenderer)(object)Network.ItemCatalog.gdb(this.tileId);
			if (tileRenderer.TileIds[index] < Network.ItemCatalog.gbs.Length)
			{
				Core.CardInfo info = Network.ItemCatalog.gbs[(int)tileRenderer.TileIds[index]];
				Network.ItemCatalog.gcy(g, (int)this.overlayTile, (int)info.X, (int)info.Y, (int)info.FrameWidth, (int)info.FrameHeight, (float)(x + (int)(tileRenderer.TileOffsetsX[index] - ((layer == App.Core.Walker.BaseLayer) ? (tileRenderer.TileOffsetsX[index] * 2 + info.FrameWidth) : 0))), (float)(y + (int)tileRenderer.TileOffsetsY[index]), layer, 0);
				return;
			}
			Core.SpriteFrame frame = Network.ItemCatalog.gdd((int)tileRenderer.TileIds[index]);
			if (frame.LastUsed != -1)
			{
				Network.ItemCatalog.gcy(g, (int)this.overlayTile, 0, 0, frame.Image.TileWidth(), frame.Image.TileHeight(), layer, (float)(x + (int)(tileRenderer.TileOffsetsX[index] - ((layer == App.Core.Walker.BaseLayer) ? (tileRenderer.TileOffsetsX[index] * 2 + frame.Image.TileWidth()) : 0))), y + (int)tileRenderer.TileOffsetsY[index], 0);
			}
		}
		public short overlayTile;
	}
	public class PlaceholderElement : Network.DrawableElement
	{
	}
}
