/*
 * Lays out a marked-up message as wrapped text lines and positioned images, sizes and centres a
 * panel around them, and then scrolls, closes and draws that panel. Open parses the text into
 * Lines (ItemRecord) and Entries (Region), then derives PanelWidth, PanelHeight and MaxScroll;
 * Tick and Draw rely on those values. Tick counts down shared timers, handles the close gesture,
 * and moves the scroll state through drag, keys, a spring and flick momentum. Draw renders only
 * the lines and images inside the scrolled window. Closing clears the lists and source and nulls
 * Instance, so the next GetInstance builds a new window; a reward-popup mode swaps in a fixed 250
 * by 250 centred layout with a blinking glow.
 */
namespace Gameplay
{
	using Game;
	using Core;
	using Network;
	using App.Dialogs;
	using App.Localization;

	public class MessageWindow : Overlay
	{
		public static MessageWindow Instance;

		/// <summary>
		/// This is static and is overwritten by the constructor and by every AddWrappedText call,
		/// so after layout it holds the spacing of the last font used.
		/// </summary>
		public static int LineSpacing = 14;

		/// <summary>
		/// ResetSize sets PanelWidth and PanelHeight to the screen size less 20; Open then shrinks
		/// or widens them and centres the panel with PanelX and PanelY.
		/// </summary>
		public int PanelX, TextOffset, PanelY, PanelWidth, PanelHeight;

		/// <summary>
		/// Images are looked up here by the decimal text of a Region's X; closing the window clears
		/// this store.
		/// </summary>
		public HashStore MessageSource;

		public int Spacing;

		/// <summary>
		/// A value of -1 means Open creates no confirm command.
		/// </summary>
		public sbyte SourceId;

		/// <summary>
		/// This is 5 while a close press is armed and 0 otherwise. Draw picks close sprite
		/// ButtonState / 3, so the armed state shows sprite 1 and the idle state shows sprite 0.
		/// </summary>
		public sbyte ButtonState;

		/// <summary>
		/// Environment.TickCount value, in milliseconds, at the last one-second timer step.
		/// </summary>
		private long lastTimerTick;

		/// <summary>
		/// Builds the window lazily on first use, and again after a close has nulled Instance.
		/// </summary>
		public static MessageWindow GetInstance ()
		{
			if (MessageWindow.Instance != null)
			{
				return MessageWindow.Instance;
			}
			return MessageWindow.Instance = new MessageWindow ();
		}

		/// <summary>
		/// Lines holds one ItemRecord per wrapped text line, and Entries holds one Region per
		/// image, in layout order.
		/// </summary>
		public ObjectList Lines = new ObjectList ();

		public ObjectList Entries = new ObjectList ();

		public string Title, Text;

		/// <summary>
		/// Shared countdowns in seconds. Tick lowers each positive entry once per second, and Draw
		/// shows them, in order, on lines that start with the GetString58 marker.
		/// </summary>
		public static int[] Timers;

		/// <summary>
		/// CurrentY is the layout cursor. AddWrappedText advances it before placing each line, and
		/// Open resets it to 0 and moves it past images.
		/// </summary>
		public int LeftMargin, CurrentY;

		private int titleWidth = 30;

		/// <summary>
		/// Scroll state is static, so it is shared by every instance. ScrollOffset is what Draw
		/// uses, ScrollTarget is where the spring pulls, and ScrollVelocity carries the sub-pixel
		/// remainder between ticks.
		/// </summary>
		public static int ScrollTarget, ScrollOffset, ScrollVelocity, ScrollForce, MaxScroll, Shake;

		public MessageWindow ()
		{
			Title = StringResources.GetString5();
			Text = StringResources.GetString5();
			LeftMargin = 5;
			CurrentY = 5;
			ResetSize();
			LineSpacing = Fonts.EmphasisFont.GetHeight() + 5;
			this.popupFrame = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetPopupFrameName());
			this.popupIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetPopupIconName());
		}

		private void ResetSize ()
		{
			PanelWidth = GameScreen.ScreenWidth - 20;
			PanelHeight = GameScreen.ViewHeight - 20;
		}

		/// <summary>
		/// The size must be reset first, because Open shrinks the panel from its current size and
		/// wraps text to the current PanelWidth. Without the reset, an earlier smaller layout would
		/// persist. The reward-popup flag falls back to false.
		/// </summary>
		public void Refresh ()
		{
			this.ResetSize();
			this.Open(MessageSource, Title, Text, SourceId, false);
		}

		/// <summary>
		/// Splits at the first highlight marker. Text before it is added plain; text up to the next
		/// GetString81 string gets the highlight marker as its prefix, and the rest recurses. For
		/// example, "ab", marker, "cd", end, "ef" yields plain "ab", highlighted "cd", then plain
		/// "ef". The +1 steps assume one-character markers.
		/// </summary>
		private void AddText (string text)
		{
			int markerIndex;
			markerIndex = text.IndexOf(StringResources.GetHighlightMarker());
			if (markerIndex != -1)
			{
				string before;
				before = text.Substring(0, markerIndex);
				this.AddAlignedText(before, StringResources.GetString5());
				text = text.Substring(markerIndex + 1);
				int endIndex;
				endIndex = text.IndexOf(StringResources.GetString81());
				if (endIndex != -1)
				{
					string highlighted;
					highlighted = text.Substring(0, endIndex);
					this.AddAlignedText(highlighted, StringResources.GetHighlightMarker());
					text = text.Substring(endIndex + 1);
					this.AddText(text);
					return;
				}
				else
				{
					this.AddAlignedText(text, StringResources.GetHighlightMarker());
					return;
				}
			}
			this.AddAlignedText(text, StringResources.GetString5());
		}

		/// <summary>
		/// After the align marker, the next single character is parsed as the alignment digit;
		/// int.Parse throws if that character is not a digit. For example, "x", marker, "2hi", end,
		/// "rest" gives "x" at alignment 0 and "hi" at 2, then recurses on "rest".
		/// </summary>
		private void AddAlignedText (string text, string prefix)
		{
			if (text.Equals(StringResources.GetString5()))
				return;
				int alignIndex, endIndex;
			alignIndex = text.IndexOf(StringResources.GetAlignMarker());
			if (alignIndex != -1)
			{
				string before;
				before = text.Substring(0, alignIndex);
				if (!before.Equals(StringResources.GetString5()))
				{
					this.AddWrappedText(before, prefix, 0);
				}
				int alignment;
				alignment = int.Parse(text.Substring(alignIndex + 1, 1));
				text = text.Substring(alignIndex + 2, text.Length - (alignIndex + 2));
				endIndex = text.IndexOf(StringResources.GetString81());
				if (endIndex != -1)
				{
					this.AddWrappedText(text.Substring(0, endIndex), prefix, alignment);
					this.AddAlignedText(text.Substring(endIndex + 1), prefix);
				}
				else
				{
					this.AddWrappedText(text, prefix, alignment);
				}
			}
			else
			{
				this.AddWrappedText(text, prefix, 0);
			}
		}

		/// <summary>
		/// Text containing the large-text marker is wrapped with EmphasisFont; other text is
		/// wrapped with BodyFont but spaced by BodyFontAlt's height. Each line moves CurrentY down
		/// by LineSpacing + 5 before it is placed. For example, with spacing 12 from CurrentY 0,
		/// lines land at 17, 34 and so on.
		/// </summary>
		private void AddWrappedText (string text, string prefix, int alignment)
		{
			string[] wrapped = null;
			if (text.IndexOf(StringResources.GetLargeTextMarker()) != -1)
			{
				wrapped = Fonts.EmphasisFont.SplitLines(text, PanelWidth);
				LineSpacing = Fonts.EmphasisFont.GetHeight();
			}
			else
			{
				wrapped = Fonts.BodyFont.SplitLines(text, PanelWidth);
				LineSpacing = Fonts.BodyFontAlt.GetHeight();
			}
			for (int n = 0; n < wrapped.Length; n++)
			{
				ItemRecord entry = new ItemRecord(LeftMargin, CurrentY += LineSpacing + 5, prefix + wrapped[n]);
				entry.Alignment = alignment;
				Lines.Add(entry);
			}
		}

		/// <summary>
		/// Resets the per-open state, then parses the text, then sizes the panel. The sizing reads
		/// CurrentY and Lines, so it must follow the parsing.
		/// </summary>
		public void Open (HashStore source, string title, string text, sbyte sourceId, bool rewardPopup = false)
		{
            this.isRewardPopup = rewardPopup;
			this.tickCount = 0L;
			this.pendingCount = 0;
			this.ItemDown = null;
			// The confirm command's callback only sends sourceId through CloseAction; it does not
			// close this window.
			if (sourceId != -1)
			{
				this.ItemDown = new DrawCommand(StringTable.ConfirmLabel, new CloseAction(sourceId));
			}
			this.SourceId = sourceId;
			this.pendingCount = 0;
			this.titleWidth = Fonts.BodyFont.MeasureWidth(title) + 80;
			if (this.titleWidth < 80)
			{
				this.titleWidth = 80;
			}
            MessageSource = source;
            Title = title;
            Text = text;
			this.Lines.Clear ();
			this.Entries.Clear ();
			bool isImage = false;
			this.LeftMargin = 0;
			this.CurrentY = 0;
			// Each image marker toggles isImage. The segment before a marker is therefore
			// alternately message text and an image spec of the form key, separator, kind,
			// separator, attached-flag, where the separator comes from GetString250. The key must
			// be a decimal integer because it is parsed with int.Parse.
			while (true)
			{
				int markerIndex;
				markerIndex = text.IndexOf(StringResources.GetImageMarker());
				if (markerIndex != -1)
				{
					string segment;
					segment = text.Substring(0, markerIndex);
					text = text.Substring(markerIndex + 1, text.Length - (markerIndex + 1));
					if (isImage)
					{
						int separator;
						separator = segment.IndexOf(StringResources.GetString250());
						string key;
						key = segment.Substring(0, separator);
						segment = segment.Substring(separator + 1, segment.Length - (separator + 1));
						int secondSeparator;
						secondSeparator = segment.IndexOf(StringResources.GetString250());
						int kind;
						kind = int.Parse(segment.Substring(0, secondSeparator));
						segment = segment.Substring(secondSeparator + 1, segment.Length - (secondSeparator + 1));
						bool attached;
						attached = int.Parse(segment) != 0;
						TextureImage image;
						image = (TextureImage) MessageSource.Find(key ?? StringResources.GetString5() );
						int column;
						column = 0;
						// Kind 17 maps to column 1 and kind 24 to column 2; every other kind maps
						// to column 0. Draw multiplies the column by half the text width, so a
						// 300-wide panel with TextOffset 10 puts the columns at x 0, 140 and 280.
						if (kind == 17)
						{
							column = 1;
						}
						else if (kind == 24)
						{
							column = 2;
						}
						Region region;
						region = new Region(int.Parse(key), column, CurrentY + LineSpacing + 5, kind, attached);
						region.Layer = image.TileWidth ();
						region.Depth = image.TileHeight ();
						// An attached image shares a row with the previous region, which must
						// exist. If the new image is taller, the previous one moves down, and the
						// new y aligns both bottoms. For example, previous y 100 and height 20
						// with new height 30 gives previous y 110 and new y 100, both ending at
						// 130.
						if (attached)
						{
							Region previous;
							previous = (Region) Entries.GetAt(Entries.GetCount() - 1);
							int previousHeight;
							previousHeight = ((TextureImage) MessageSource.Find("" + previous.X)).TileHeight ();
							if (image.TileHeight () > previousHeight)
							{
								previous.Width += image.TileHeight() - previousHeight;
							}
							region.Width = previous.Width + previousHeight - image.TileHeight() ;
						}
						// Width is used as the image's y throughout this class. The text cursor
						// moves to the image's vertical middle.
						CurrentY = region.Width + image.TileHeight() / 2;
						image = null;
						Entries.Add(region);
                        // Emptying the spec keeps the separator loop below from adding it as text.
                        segment = StringResources.GetString5();
                    }	
					isImage = !isImage;
					// Each part before a separator marker is added with that marker as its prefix
					// and pulls CurrentY up half a line. Draw turns such a line into a one-pixel
					// rule and reads the rest of its text as a hexadecimal colour. If the add
					// throws, the part is added without the prefix instead.
					while (true)
					{
						int separatorIndex;
						separatorIndex = segment.IndexOf(StringResources.GetSeparatorMarker());
						if (separatorIndex != -1)
						{
							string part;
							part = segment.Substring(0, separatorIndex);
							segment = segment.Substring(separatorIndex + 1, segment.Length - (separatorIndex + 1));
							try
							{
								this.AddText(StringResources.GetSeparatorMarker() + part);
								this.CurrentY -= LineSpacing / 2;
							}
							catch (System.Exception)
							{
								this.AddText(part);
							}
						}
						else
						{
							// The last remaining piece is added without its final character. If no
							// image marker follows and separators remain, the rest of the text is
							// pulled into this loop, so separators after the final image are
							// handled here.
							if (!segment.Equals(StringResources.GetString5()))
							{
								this.AddText(segment.Substring(0, segment.Length - 1));
							}
							if (text.IndexOf(StringResources.GetImageMarker()) != -1 || text.IndexOf(StringResources.GetSeparatorMarker()) == -1)
							{
								break;
							}
							segment = text;
							text = StringResources.GetString5();
						}
					}
				}
				else
				{
					break;
				}
			}
			// Any text after the last image marker is added as ordinary text.
			this.AddText(text);
			
            this.TextOffset = 9;
			int maxWidth;
			maxWidth = 0;
			// The target width is the widest measured line plus 100 pixels of padding. That width
			// only replaces PanelWidth when it is smaller, so this step never widens the panel.
			for (int n = 0; n < this.Lines.GetCount(); n++)
			{
				ItemRecord line = (ItemRecord) this.Lines.GetAt(n);
				Fonts font;
				font = null;
				if (line.Text.IndexOf(StringResources.GetLargeTextMarker()) != -1)
				{
					font = Fonts.EmphasisFont;
				}
				else
				{
					font = Fonts.BodyFontAlt;
				}
				int width;
				width = font.MeasureWidth(line.Text);
				if (width + 100 > maxWidth)
				{
					maxWidth = width + 100;
				}
			}
			if (maxWidth < this.PanelWidth)
			{
				this.PanelWidth = maxWidth;
				this.TextOffset = 10;
			}
			// The height shrinks to fit the content, plus two lines, plus one more line when
			// Controller.Difficulty is 2. This happens only if the result is at least 30 pixels
			// short of the current height. For example, CurrentY 200 and spacing 15 against height
			// 400 gives 240.
			if (this.CurrentY + 10 + LineSpacing * 2 < this.PanelHeight - 30)
			{
                this.PanelHeight = this.CurrentY + 10 + LineSpacing * 2 + (Controller.Difficulty == 2 ? LineSpacing : 0);
			}
			// A panel wider than the screen less 100 becomes full-screen. Tick and Draw test
			// PanelWidth == ScreenWidth to choose the close button rules.
			if (this.PanelWidth > GameScreen.ScreenWidth - 100)
			{
				this.PanelWidth = GameScreen.ScreenWidth;
				this.PanelHeight = GameScreen.ViewHeight;
			}
			if (this.PanelWidth < this.titleWidth * 2)
			{
				this.PanelWidth = this.titleWidth * 2;
			}
			if (this.PanelWidth > GameScreen.ScreenWidth)
			{
				this.PanelWidth = GameScreen.ScreenWidth;
			}
			// MaxScroll is the content height beyond the visible text area (the panel less the
			// header style, twice Controller.Lives and two lines), floored at 0. It is computed
			// before the reward-popup size override.
			MaxScroll = this.CurrentY - (this.PanelHeight - ListMenu.defaultStyle - 2 * Controller.Lives - LineSpacing * 2);
			if (MaxScroll < 0)
			{
				MaxScroll = 0;
			}
			ScrollOffset = ScrollTarget = 0;
			if (this.isRewardPopup)
			{
				this.PanelWidth = 250;
				this.PanelHeight = 250;
			}
			this.PanelX = (GameScreen.ScreenWidth - this.PanelWidth) / 2;
			this.PanelY = (GameScreen.ViewHeight - this.PanelHeight) / 2;
			// Starting the clock here means the first timer step comes one second after opening.
			this.lastTimerTick = System.Environment.TickCount;
		}

		public override void Tick ()
		{
			// Timers take at most one step per Tick, however much time has passed, because the
			// clock resets to now. A timer that reaches exactly 0 sends SendCode95 once; timers
			// already at 0 or below are left alone.
			if (System.Environment.TickCount - lastTimerTick >= 1000)
			{
				if (Timers != null)
				{
					for (int n = 0; n < Timers.Length; n++)
					{
						if (Timers[n] > 0)
						{
							Timers[n]--;
							if (Timers[n] == 0)
							{
								PacketSender3.GetInstance().SendCode95();
							}

						}

					}
				}
                lastTimerTick = System.Environment.TickCount;
            }
			this.tickCount++;
			bool scrolled;
			scrolled = false;
			// This halves the value toward zero with an arithmetic shift: 10 goes 5, 2, 1, 0. A
			// negative value stalls at -1 (-3 goes -2, -1, -1), which the next check resets to 0.
			if (Shake != 0)
			{
				Shake += -Shake >> 1;
			}
			if (Shake == -1)
			{
				Shake = 0;
			}
			int closeX, closeY;
			closeX = GameScreen.ScreenWidth - 45;
			closeY = 10;
			if (this.PanelWidth != GameScreen.ScreenWidth)
			{
				closeX = this.PanelX + this.PanelWidth-40;
				closeY = PanelY;
			}
			// A full-screen panel arms the close when a touch begins in its 40-pixel close box; a
			// smaller panel arms it when the touch begins outside the panel. Consuming
			// IsTouchBegan keeps the drag-scroll start below from also firing.
			if (GameScreen.IsTouchBegan)
			{
				if (GameScreen.IsPointInRectInt(closeX, closeY, 40, 40) && this.PanelWidth == GameScreen.ScreenWidth || !GameScreen.IsPointInRectInt(this.PanelX, this.PanelY, this.PanelWidth, this.PanelHeight) && this.PanelWidth != GameScreen.ScreenWidth)
				{
					ButtonState = 5;
					this.isClosePressed = true;
					GameScreen.IsTouchBegan = false;
				}
			}
			// While armed, sliding off the target sets ButtonState to 0. When IsDragging is seen,
			// it is consumed, and the window closes only if ButtonState is still 5.
			if (this.isClosePressed)
			{
				if (GameScreen.IsTouchActive)
				{
					if (!GameScreen.IsPointInRectInt(closeX, closeY, 40, 40) && this.PanelWidth == GameScreen.ScreenWidth || GameScreen.IsPointInRectInt(this.PanelX, this.PanelY, this.PanelWidth, this.PanelHeight) && this.PanelWidth != GameScreen.ScreenWidth)
					{
						ButtonState = 0;
					}
				}
				if (GameScreen.IsDragging)
				{
					GameScreen.IsDragging = false;
					this.isClosePressed = false;
					if (ButtonState == 5)
					{
                        this.ButtonState = 0;
						this.Lines.Clear ();
						this.Entries.Clear ();
						this.MessageSource.Clear ();
						this.Hide ();
						GameScreen.CloseOverlays ();
						MessageWindow.Instance = null;
					}
				}
			}
			if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt(this.PanelX, this.PanelY, this.PanelWidth, this.PanelHeight) && !this.isDragScrolling)
			{
				this.DragStartOffset = ScrollOffset;
				this.isDragScrolling = true;
				this.Momentum = 0;
			}
			if (this.isDragScrolling)
			{
				// Past either end, only half the drag distance applies, which gives a rubber-band
				// feel. For example, start 0 with delta -40 becomes -20. Every third frame the
				// pointer position and tick are sampled for flick detection.
				if (GameScreen.IsTouchActive)
				{
					int delta;
					delta = GameScreen.GetDragDeltaY();
					if (GameScreen.FrameCounter % 3 == 0)
					{
						this.DragStartY = GameScreen.PointerY;
						this.dragStartTick = this.tickCount;
					}
					this.Momentum = 0;
					ScrollTarget = this.DragStartOffset + delta;
					if (ScrollTarget < 0 || ScrollTarget > MaxScroll)
					{
						ScrollTarget = this.DragStartOffset + delta / 2;
					}
					ScrollOffset = ScrollTarget;
				}
				// A flick needs more than 40 pixels since the last sample, fewer than 10 ticks,
				// and a target strictly inside the range. Integer division gives Momentum =
				// distance / elapsed * 10; for example, 60 pixels over 3 ticks gives 200.
				if (GameScreen.IsDragging)
				{
					int elapsed;
					elapsed = (int) (this.tickCount - this.dragStartTick);
					int distance;
					distance = this.DragStartY - GameScreen.PointerY;
					if (TrigMath.Abs(distance) > 40 && elapsed < 10 && ScrollTarget > 0 && ScrollTarget < MaxScroll)
					{
						this.Momentum = distance / elapsed * 10;
					}
					this.dragStartTick = -1;
					this.isDragScrolling = false;
				}
			}
			// Held keys in slots 2 and 8 move the target 14 pixels per tick, clamped to 0 through
			// MaxScroll.
			if (GameScreen.KeyHeld[2])
			{
				ScrollTarget -= 14;
				scrolled = true;
			}
			else if (GameScreen.KeyHeld[8])
			{
				scrolled = true;
				ScrollTarget += 14;
			}
			if (scrolled)
			{
				if (ScrollTarget < 0)
				{
					ScrollTarget = 0;
				}
				if (ScrollTarget > MaxScroll)
				{
					ScrollTarget = MaxScroll;
				}
			}
			// The spring force is four times the gap, and the offset moves velocity / 16, so it
			// closes about a quarter of the gap each tick. For example, 0 toward 100 goes to 25,
			// then 43. Only the low four bits of velocity carry over.
			if (ScrollOffset != ScrollTarget)
			{
				ScrollForce = ScrollTarget - ScrollOffset << 2;
				ScrollVelocity += ScrollForce;
				ScrollOffset += ScrollVelocity >> 4;
				ScrollVelocity &= 15;
			}
			if (TrigMath.Abs(ScrollTarget - ScrollOffset) < 15 && ScrollOffset < 0)
			{
				ScrollTarget = 0;
			}
			if (TrigMath.Abs(ScrollTarget - ScrollOffset) < 10 && ScrollOffset > MaxScroll)
			{
				ScrollTarget = MaxScroll;
			}
			// Inside the range, the offset moves Momentum / 10 per tick and momentum decays by a
			// tenth; for example, 200 moves 20 pixels and leaves 180. Out of range, momentum drops
			// by a quarter and overshoot is capped at half the visible range. The target tracks
			// the offset so the spring does not fight it.
			if (this.Momentum != 0)
			{
				int range;
				range = this.PanelHeight - ListMenu.defaultStyle - 8;
				if (ScrollOffset < 0 || ScrollOffset > MaxScroll)
				{
					this.Momentum -= this.Momentum / 4;
					ScrollOffset += this.Momentum / 20;
					if (this.Momentum / 10 <= 1)
					{
						this.Momentum = 0;
					}
				}
				if (ScrollOffset < 0)
				{
					if (ScrollOffset < -range / 2)
					{
						ScrollOffset = -range / 2;
						ScrollTarget = 0;
						this.Momentum = 0;
					}
				}
				else if (ScrollOffset > MaxScroll)
				{
					if (ScrollOffset > MaxScroll + range / 2)
					{
						ScrollOffset = MaxScroll + range / 2;
						ScrollTarget = MaxScroll;
						this.Momentum = 0;
					}
				}
				else
				{
					ScrollOffset += this.Momentum / 10;
				}
				ScrollTarget = ScrollOffset;
				this.Momentum -= this.Momentum / 10;
				if (this.Momentum / 10 == 0)
				{
					this.Momentum = 0;
				}
			}
			else
			{
				// With no momentum, an out-of-range offset gets the nearest end as its target, so
				// the spring pulls it back.
				if (ScrollOffset < 0)
				{
					ScrollTarget = 0;
				}
				else if (ScrollOffset > MaxScroll)
				{
					ScrollTarget = MaxScroll;
				}
			}
			base.Tick ();
			// The reward glow flips every 6 ticks, and its counter wraps after 1000.
			if (this.isRewardPopup)
			{
				this.glowTimer++;
				if (this.glowTimer % 6 == 0)
				{
					this.glowFrame = !this.glowFrame;
				}
				if (this.glowTimer > 1000)
				{
					this.glowTimer = 0;
				}
			}
		}

		private TextureImage popupFrame, popupIcon;

		private int pendingCount;

		private bool isDragScrolling;

		private bool isClosePressed;

		private bool isRewardPopup;

		private bool isLocked;

		public int DragStartOffset, PreviousValue, Momentum, DragStartY;

		public bool IsScrollable;

		/// <summary>
		/// Tick count at the last pointer sample, set to -1 after release.
		/// </summary>
		private long dragStartTick;

		private long tickCount;

		private bool glowFrame;

		private int glowTimer;

		/// <summary>
		/// Callback for the confirm command: it sends the stored source id through PacketSender4.
		/// </summary>
		private class CloseAction : IResettable
		{
			public CloseAction (sbyte id)
			{
				this.sourceId = id;
			}

			public void Execute ()
			{
				PacketSender4.GetInstance().SendSbyteP(sourceId);
			}

			private readonly sbyte sourceId;
		}

		/// <summary>
		/// Draws in screen space and switches back to the camera transform at the end. The normal
		/// mode clips to the text area under the header and shifts by TextOffset and -ScrollOffset,
		/// so line and region coordinates are in content space.
		/// </summary>
		public override void Draw (GuiPainter painter)
		{
			GameScreen.BeginFixedTransform(painter);
			GameScreen.Backdrop.DrawFullBackdrop(painter);
			if (!this.isRewardPopup)
			{
				GameScreen.Backdrop.DrawOptionList(painter, PanelX, PanelY, PanelHeight, PanelWidth, 0, ListMenu.GetInstance().animSpeed, this.titleWidth, 40, 1, 1, ListMenu.GetInstance().itemTimers, ListMenu.GetInstance().itemOffsets, Title, -1, -1, false, this.PanelWidth == GameScreen.ScreenWidth, null, 0f, null);
				painter.SetClip(PanelX + 4, PanelY + ListMenu.defaultStyle + 20, PanelWidth - 8, PanelHeight - ListMenu.defaultStyle - 30);
				painter.Translate(PanelX + TextOffset, PanelY + ListMenu.defaultStyle + 2);
				painter.Translate(0, -ScrollOffset);
				painter.SetColor(0);
				int timerIndex;
				timerIndex = 0;
				for (int n = 0; n < Lines.GetCount(); n++)
				{
					ItemRecord line;
					line = (ItemRecord) Lines.GetAt(n);
					// Lines are drawn only when their y is between ScrollOffset - 10 and
					// ScrollOffset + PanelHeight.
					if (line.Y > ScrollOffset - 10 && line.Y < ScrollOffset + PanelHeight)
					{
						if (line.Text.Length > 2 && line.Text.Substring(0, 1).Equals(StringResources.GetSeparatorMarker()))
						{
							int color;
							color = int.Parse(line.Text.Substring(1, line.Text.Length - 1), System.Globalization.NumberStyles.HexNumber);
							ListMenu.DrawRect(line.X, line.Y, GameScreen.ScreenWidth - line.X * 2, 1, color, painter);
						}
						else
						{
							int x;
							x = line.X;
							// Alignment 2 moves x to the middle and alignment 1 to the right edge;
							// a 300-wide panel adds 139 or 280. The alignment is also passed on to
							// DrawString.
							if (line.Alignment == 2)
							{
								x += (this.PanelWidth - 30) / 2 + 4;
							}
							else if (line.Alignment == 1)
							{
								x += this.PanelWidth - 30 + 10;
							}
							if (line.Text.Length > 2 && line.Text.Substring(0, 1).Equals(StringResources.GetHighlightMarker()))
							{
								Fonts.EmphasisFont.DrawString(painter, line.Text.Substring(1, line.Text.Length - 1), x, line.Y, line.Alignment);
							}
							else if (line.Text.Length > 1 && line.Text.Substring(0, 1).Equals(StringResources.GetString58()))
							{
								// A timer line appends minutes and seconds from the next Timers
								// entry when that entry is non-negative; for example, 125 shows 2
								// and 5.
								Fonts.FontRenderer.DrawString(painter, line.Text.Substring(1) + (MessageWindow.Timers != null && MessageWindow.Timers[timerIndex] >= 0 ? StringResources.GetString78() + (MessageWindow.Timers[timerIndex] / 60) + StringResources.GetString224() + (MessageWindow.Timers[timerIndex] - MessageWindow.Timers[timerIndex] / 60 * 60) : StringResources.GetString5()), x, line.Y + Controller.RowHeight / 2 - Controller.TextHeight / 2 + 4, line.Alignment);
								timerIndex++;
							}
							else
							{
								Fonts.BodyFont.DrawString(painter, line.Text, x, line.Y, line.Alignment);
							}
						}
					}
				}
				for (int n = 0; n < Entries.GetCount(); n++)
				{
					Region region;
					region = (Region) Entries.GetAt(n);
					// An image is drawn when its vertical span, from Width to Width + Depth (tile
					// height), overlaps the visible window.
					if (region.Width + region.Depth > ScrollOffset && region.Width < ScrollOffset + PanelHeight)
					{
						painter.DrawImageAt((TextureImage) this.MessageSource.Find("" + region.X), region.Y * ((PanelWidth - TextOffset * 2) / 2), region.Width, region.Height);
					}
				}
			}
			else
			{
				GameScreen.Backdrop.DrawTitleBar(painter, this.PanelX, this.PanelY, this.PanelWidth, this.PanelHeight, -1, false);
                painter.DrawImageAt(this.popupFrame, this.PanelX + this.PanelWidth / 2, this.PanelY + 25 + this.popupFrame.TileHeight() / 2, 3);
                GameScreen.Backdrop.DrawGreenFrame(painter, this.PanelX + this.PanelWidth / 2 - this.PanelWidth / 4, this.PanelY + this.PanelHeight / 2 - this.PanelHeight / 4, this.PanelWidth / 2, this.PanelHeight / 2);
				// In reward mode every entry is drawn at the panel centre over a glow tile chosen
				// by glowFrame. Highlighted lines are drawn in TitleFont in the lower quarter,
				// followed by the weapon icon; other lines stack below by index.
				for (int n = 0; n < Entries.GetCount(); n++)
				{
					Region region;
					region = (Region) Entries.GetAt(n);
					Resources2.GlowSheets[0].DrawTile(this.glowFrame ? 0 : 1, this.PanelX + this.PanelWidth / 2, this.PanelY + this.PanelHeight / 2, 3, painter);
					painter.DrawImageAt((TextureImage) this.MessageSource.Find("" + region.X), this.PanelX + this.PanelWidth / 2, this.PanelY + this.PanelHeight / 2, 3);
				}
				for (int n = 0; n < Lines.GetCount(); n++)
				{
					ItemRecord line;
					line = (ItemRecord) Lines.GetAt(n);
					if (line.Text.Length > 2 && line.Text.Substring(0, 1).Equals(StringResources.GetHighlightMarker()))
					{
						Fonts.TitleFont.DrawString(painter, line.Text.Substring(1, line.Text.Length - 1), this.PanelX + this.PanelWidth / 2, this.PanelY + this.PanelHeight / 2 + this.PanelHeight / 4 - 15 - Fonts.TitleFont.GetHeight() / 2, 2);
						painter.DrawImageAt(ShopScreen.weaponIconImage, this.PanelX + this.PanelWidth / 2 + Fonts.TitleFont.MeasureWidth(line.Text.Substring(1, line.Text.Length - 1)) / 2 + 5, this.PanelY + this.PanelHeight / 2 + this.PanelHeight / 4 - 17 - Fonts.TitleFont.GetHeight() / 2, 0);
					}
					else if (line.Text.Length > 1 && !line.Text.Substring(0, 1).Equals(StringResources.GetString58()))
					{
						Fonts.CaptionFont.DrawString(painter, line.Text, this.PanelX + this.PanelWidth / 2, this.PanelY + this.PanelHeight / 2 + this.PanelHeight / 4 + 10 + n * Fonts.CaptionFont.GetHeight(), 2);
					}
					else
					{
						Fonts.CaptionFontAlt.DrawString(painter, line.Text.Substring(1), this.PanelX + this.PanelWidth / 2, this.PanelY + this.PanelHeight / 2 + this.PanelHeight / 4 + 10 + n * Fonts.CaptionFontAlt.GetHeight(), 2);
					}
				}
			}
			base.Draw(painter);
			if (this.PanelWidth == GameScreen.ScreenWidth)
			{
				// The close sprite is drawn only in full-screen mode, where the close box is the
				// touch target.
				painter.DrawImageAt(Resources2.CloseButtonSprites[this.ButtonState / 3], GameScreen.ScreenWidth - 25, 25, 3);
			}
			GameScreen.BeginCameraTransform(painter);
		}
		}
}
