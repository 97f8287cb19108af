/*
 * Shows a modal message dialog and runs its input each frame. The Open overloads, OpenLines and
 * OpenWithPortraits store the text, up to three DrawCommand buttons and the window size. They then
 * make the window GameScreen.ActiveModal. RebuildLayout or RebuildLinesLayout wraps the text,
 * sizes and centers the window and calls PositionButtons. Draw picks one of four modes: the
 * OptionPanel while IsChoosing is set, wrapped message lines, scrollable paragraphs when textLines
 * is set, or a two-actor result view. Tick handles button input, the speaking timeout, the
 * countdown on the right button, drag and fling scrolling, and taps on the option arrows.
 * ReelGame.isReady switches both layout and input to the bottom-anchored slot style.
 */
using App.Core;
using App.Localization;
using Core;
using Game.Screens;
using Gameplay;
using Network;

namespace App.Dialogs
{
	public class MessageWindow : PanelBase
	{
		/// <summary>
		/// Index of the option currently shown, looked up in HistoryList by ChangeOption; it wraps
		/// around at both ends.
		/// </summary>
		public int ScrollIndex;

		public int WindowWidth;

		public int WindowHeight;

		public int WindowX;

		public int WindowY;

		public int ExtraHeight;

		public bool IsSpeaking;

		private int speakFrame;

		/// <summary>
		/// ChangeOption and the arrow tap tests act only while this is above zero.
		/// </summary>
		private int optionCount;

		private int boxValue;

		private int openStep;

		/// <summary>
		/// Set to 5 when an arrow is tapped and counted down once per Tick; rightArrowTimer works
		/// the same way.
		/// </summary>
		private int leftArrowTimer;

		private int rightArrowTimer;

		/// <summary>
		/// Side length used for the arrow and center tap areas, each of which is ArrowSize*2 wide
		/// and ArrowSize tall.
		/// </summary>
		public static int ArrowSize;

		public static TileSheet CursorSprite;

		public static TextureImage PanelBackground;

		public static TextureImage[] PanelFrames;

		/// <summary>
		/// Countdown length in seconds; it is only used while timerStart is not -1.
		/// </summary>
		private long timeLimit;

		/// <summary>
		/// GameScreen.GetSeconds() value from SetSpeaking; Tick ends speaking once more than 30
		/// seconds have passed since then.
		/// </summary>
		private long speakStart;

		/// <summary>
		/// Shared by all instances and set true by every layout pass; while set, Draw dims the
		/// backdrop outside reel mode.
		/// </summary>
		public static bool IsLayoutPending;

		/// <summary>
		/// Shared flag: while true, Draw shows only optionPanel and Tick updates it; OptionPanel
		/// clears it after an answer or a timeout.
		/// </summary>
		public static bool IsChoosing;

		/// <summary>
		/// Stored as GetTicks()/100; Draw hides a speaking window until this value has advanced by
		/// 4.
		/// </summary>
		public long OpenTimeTicks;

		public static sbyte[] BlinkPattern;

		public int PageIndex;

		private int optionWidth;

		private string[] textLines;

		private OptionPanel optionPanel;

		private Actor leftActor;

		private Actor rightActor;

		private sbyte resultKind;

		private ScreenBase resultScreen;

		/// <summary>
		/// Scroll state for the paragraph view: scrollOffset is the current pixel shift,
		/// scrollTarget is where easing moves it, and scrollRemainder holds the fraction in
		/// sixteenths.
		/// </summary>
		private int scrollTarget;

		private int scrollOffset;

		private int scrollRemainder;

		private int scrollStep;

		/// <summary>
		/// Largest in-range offset. Draw raises it as it lays out lines, so Tick works with the
		/// value from the previous frame.
		/// </summary>
		private int scrollMax;

		/// <summary>
		/// Half of this is how far a fling may overshoot either end before it is clamped.
		/// </summary>
		private int scrollOverflow;

		private int dragStartScroll;

		private int lastPointerY;

		private int pressPointerY;

		private int scrollVelocity;

		private bool blinkOn;

		private int blinkCounter;

		private long dragStartTime;
		private long dragTime;

		/// <summary>
		/// Wrapped lines of the message; their count drives the window height and the vertical
		/// centering.
		/// </summary>
		protected ObjectList MessageList = new ObjectList();

		private string messageText = StringResources.GetString5();

		private string baseLabel = StringResources.GetString5();

		/// <summary>
		/// Read by ChangeOption as a list of DrawCommand options; it is cleared when a window opens
		/// with no modal active and no buttons.
		/// </summary>
		public ObjectList HistoryList = new ObjectList();

		/// <summary>
		/// -1 means no countdown; SetTimeLimit stores the start time in seconds.
		/// </summary>
		private long timerStart = -1L;

		public  MessageWindow()
		{
			this.boxValue = Controller.box;
		}

		public override void BuildLayout()
		{
		}

		/// <summary>
		/// Does nothing if Network2.mrc accepts the message. Otherwise the width is
		/// ScreenWidth-100, capped at 300: a 480-wide screen gives 300 and a 360-wide screen gives
		/// 260.
		/// </summary>
		public void Open(string message, DrawCommand leftButton, DrawCommand rightButton)
		{
			if (!Network2.mrc(message))
			{
				this.IsSpeaking = false;
				// The modal is cleared before RebuildLayout so that its checks see no active
				// modal; the window is registered again after layout.
				GameScreen.ActiveModal = null;
				this.WindowWidth = GameScreen.ScreenWidth - 100;
				if (this.WindowWidth > 300)
				{
					this.WindowWidth = 300;
				}
				this.messageText = message;
				this.textLines = null;
				this.ScrollIndex = 0;
				this.timerStart = -1L;
				// The slots map as follows: ItemUp is the left button, ItemLeft is the right
				// button and ItemDown is the center button. PositionButtons and ChangeOption rely
				// on this.
				this.ItemUp = leftButton;
				this.ItemLeft = rightButton;
				this.ItemDown = null;
				this.RebuildLayout();
				// Registered only after the layout, so RebuildLayout skips its keyboard branch;
				// the same steps are done right after this.
				GameScreen.ActiveModal = this;
				EventBus.gie = false;
				// Empties any text in the on-screen keyboard and closes the keyboard.
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
			}
		}

		/// <summary>
		/// Same as the two-button overload, but the width is ScreenWidth-60 capped at 350, to make
		/// room for the center button.
		/// </summary>
		public void Open(string message, DrawCommand leftButton, DrawCommand centerButton, DrawCommand rightButton)
		{
			if (!Network2.mrc(message))
			{
				GameScreen.ActiveModal = null;
				this.IsSpeaking = false;
				this.WindowWidth = GameScreen.ScreenWidth - 60;
				if (this.WindowWidth > 350)
				{
					this.WindowWidth = 350;
				}
				this.messageText = message;
				this.textLines = null;
				this.ScrollIndex = 0;
				this.timerStart = -1L;
				this.ItemUp = leftButton;
				this.ItemLeft = rightButton;
				this.ItemDown = centerButton;
				this.RebuildLayout();
				GameScreen.ActiveModal = this;
				EventBus.gie = false;
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
			}
		}

		/// <summary>
		/// Single-button form: only ItemDown is set, and the width follows the two-button rule.
		/// </summary>
		public void Open(string message, DrawCommand centerButton)
		{
			if (!Network2.mrc(message))
			{
				this.IsSpeaking = false;
				GameScreen.ActiveModal = null;
				this.WindowWidth = GameScreen.ScreenWidth - 100;
				if (this.WindowWidth > 300)
				{
					this.WindowWidth = 300;
				}
				if (centerButton == null && this.WindowWidth > 500)
				{
					this.WindowWidth = 500;
				}
				this.messageText = message;
				this.textLines = null;
				this.ScrollIndex = 0;
				this.timerStart = -1L;
				this.ItemUp = null;
				this.ItemLeft = null;
				this.ItemDown = null;
				this.ItemDown = centerButton;
				this.RebuildLayout();
				GameScreen.ActiveModal = this;
				EventBus.gie = false;
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
			}
		}

		public void Show(string message, DrawCommand centerButton) { Open(message, centerButton); }

		public void Show(string message, DrawCommand leftButton, DrawCommand rightButton) { Open(message, leftButton, rightButton); }

		public void ShowConfirm(string message, DrawCommand leftButton, DrawCommand rightButton) { Open(message, leftButton, rightButton); }

		/// <summary>
		/// True only while this window is the active modal.
		/// </summary>
		public bool IsOpen { get { return GameScreen.ActiveModal == this; } }

		/// <summary>
		/// Shows several paragraphs instead of one message. Setting textLines makes Draw use the
		/// clipped, scrollable path. Unlike Open, this skips the Network2.mrc check.
		/// </summary>
		public void OpenLines(string[] lines, DrawCommand centerButton)
		{
			this.IsSpeaking = false;
			GameScreen.ActiveModal = null;
			this.WindowWidth = GameScreen.ScreenWidth - 100;
			if (this.WindowWidth > 300)
			{
				this.WindowWidth = 300;
			}
			if (centerButton == null && this.WindowWidth > 500)
			{
				this.WindowWidth = 500;
			}
			this.textLines = lines;
			this.ScrollIndex = 0;
			this.timerStart = -1L;
			this.ItemUp = null;
			this.ItemLeft = null;
			this.ItemDown = null;
			this.ItemDown = centerButton;
			this.RebuildLinesLayout();
			GameScreen.ActiveModal = this;
			EventBus.gie = false;
			if (TouchKeyboard.Keyboard != null)
			{
				TouchKeyboard.Keyboard.text = StringResources.GetString5();
			}
			TouchKeyboard.Close();
		}

		/// <summary>
		/// Clears all four slots and sets the shared IsChoosing flag so that the given panel takes
		/// over drawing and input. No layout pass is run.
		/// </summary>
		public void OpenChoice(OptionPanel panel)
		{
			this.ItemRight = null;
			this.ItemDown = (this.ItemLeft = (this.ItemUp = null));
			GameScreen.ActiveModal = null;
			IsChoosing = true;
			this.optionPanel = null;
			this.optionPanel = panel;
			GameScreen.ActiveModal = this;
		}

		/// <summary>
		/// Result view with two actor portraits and fixed sizes: width ScreenWidth-60 capped at
		/// 320, height 120. It does not call RebuildLayout, which would null both actors. SetText
		/// after this call therefore removes the portraits.
		/// </summary>
		public void OpenWithPortraits(Actor left, Actor right, DrawCommand leftButton, DrawCommand rightButton, sbyte kind, ScreenBase screen)
		{
			this.ItemUp = leftButton;
			this.ItemLeft = rightButton;
			this.ItemDown = null;
			this.leftActor = Actor.CopyActor(left);
			this.rightActor = Actor.CopyActor(right);
			this.resultKind = kind;
			this.resultScreen = screen;
			this.WindowWidth = GameScreen.ScreenWidth - 60;
			if (this.WindowWidth > 320)
			{
				this.WindowWidth = 320;
			}
			this.messageText = StringResources.GetString5();
			this.textLines = null;
			this.MessageList.Clear();
			// The buttons are already assigned here, so this reset runs only when both given
			// buttons are null and no modal is active.
			if (GameScreen.ActiveModal == null && this.ItemUp == null && this.ItemDown == null && this.ItemLeft == null)
			{
				this.OpenTimeTicks = GameScreen.GetTicks() / 100L;
				this.HistoryList.Clear();
			}
			if (GameScreen.InputMode == 0 && ReelGame.isReady)
			{
				GameScreen.InputMode = -1;
			}
			IsLayoutPending = true;
			this.openStep = 0;
			this.WindowHeight = 120;
			this.WindowX = GameScreen.CenterX - this.WindowWidth / 2;
			this.WindowY = GameScreen.ViewHeight / 2 - this.WindowHeight / 2;
			this.PositionButtons();
			GameScreen.ActiveModal = this;
		}

		/// <summary>
		/// ItemLeft must be set. Call this after Open, because Open puts timerStart back to -1;
		/// Tick then appends the remaining seconds to the stored label.
		/// </summary>
		public void SetTimeLimit(int seconds)
		{
			this.timeLimit = (long)seconds;
			this.timerStart = GameScreen.GetTicks() / 1000L;
			this.baseLabel = this.ItemLeft.Label;
		}

		public void SetText(string message)
		{
			this.messageText = message;
			this.RebuildLayout();
		}

		/// <summary>
		/// Uses string.IndexOf(string), which compares with the current culture's rules.
		/// </summary>
		public bool ContainsText(string value)
		{
			return this.messageText.IndexOf(value) != -1;
		}

		public string GetText()
		{
			return this.messageText;
		}

		/// <summary>
		/// Wraps messageText to three quarters of the width, so a width of 300 gives 225. Height is
		/// Stage/2 + 10 + lines*lineHeight + 30; with Stage 40, 3 lines and a line height of 16,
		/// that is 20+10+48+30 = 108. The window is then centered on the view.
		/// </summary>
		public void RebuildLayout()
		{
			if (GameScreen.ActiveModal == null && this.ItemUp == null && this.ItemDown == null && this.ItemLeft == null)
			{
				this.OpenTimeTicks = GameScreen.GetTicks() / 100L;
				this.HistoryList.Clear();
			}
			if (GameScreen.InputMode == 0 && ReelGame.isReady)
			{
				GameScreen.InputMode = -1;
			}
			IsLayoutPending = true;
			if (this.messageText.Equals(StringTable.Text001))
			{
				this.WindowWidth = GameScreen.CenterX;
			}
			this.MessageList = Fonts.TitleFont.WrapToList(this.messageText, this.WindowWidth - this.WindowWidth / 4);
			this.WindowHeight = Controller.Stage / 2 + 10 + this.MessageList.GetCount() * Fonts.TitleFont.GetLineHeight() + 30;
			// Only a height above ViewHeight is cut, and then to ViewHeight-30.
			if (this.WindowHeight > GameScreen.ViewHeight)
			{
				this.WindowHeight = GameScreen.ViewHeight - 30;
			}
			this.openStep = 0;
			this.WindowX = GameScreen.CenterX - this.WindowWidth / 2;
			this.WindowY = GameScreen.ViewHeight / 2 - this.WindowHeight / 2;
			// Any portraits from OpenWithPortraits are dropped on every rebuild.
			this.leftActor = null;
			this.rightActor = null;
			this.PositionButtons();
			// Keyboard cleanup is done here only when a modal is already active, as it is for
			// SetText on an open window.
			if (GameScreen.ActiveModal != null)
			{
				EventBus.gie = false;
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
			}
		}

		/// <summary>
		/// Each paragraph is wrapped at WindowWidth-40 and appended to MessageList, which is used
		/// only to size the window; Draw wraps the paragraphs again each frame.
		/// </summary>
		public void RebuildLinesLayout()
		{
			if (GameScreen.ActiveModal == null && this.ItemUp == null && this.ItemDown == null && this.ItemLeft == null)
			{
				this.OpenTimeTicks = GameScreen.GetTicks() / 100L;
				this.HistoryList.Clear();
			}
			if (GameScreen.InputMode == 0 && ReelGame.isReady)
			{
				GameScreen.InputMode = -1;
			}
            IsLayoutPending = true ;
			if (this.textLines.Equals(StringTable.Text001))
			{
				this.WindowWidth = GameScreen.CenterX;
			}
			this.MessageList = new ObjectList();
			for (int i = 0; i < this.textLines.Length; i++)
			{
				ObjectList lines = Fonts.TitleFont.WrapToList(this.textLines[i], this.WindowWidth - 40);
				for (int k = 0; k < lines.GetCount(); k++)
				{
					this.MessageList.Add(lines.GetAt(k));
				}
			}
			this.WindowHeight = Controller.Stage / 2 + 10 + this.MessageList.GetCount() * Fonts.TitleFont.GetLineHeight() + 30;
			if (this.WindowHeight > GameScreen.ViewHeight)
			{
				this.WindowHeight = GameScreen.ViewHeight - 30;
			}
			this.openStep = 0;
			this.WindowX = GameScreen.CenterX - this.WindowWidth / 2;
			this.WindowY = GameScreen.ViewHeight / 2 - this.WindowHeight / 2;
			this.leftActor = null;
			this.rightActor = null;
			this.PositionButtons();
			if (GameScreen.ActiveModal != null)
			{
				EventBus.gie = false;
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
			}
		}

		/// <summary>
		/// In reel mode the three slots get OffsetX -1 and the window moves to the bottom of the
		/// view. Otherwise the buttons sit on one row at WindowY+WindowHeight-Stage/2. For two
		/// buttons with WindowX 90, width 300 and SlotSize 60, the center is 240, so left X =
		/// 240-30-10 = 200 and right X = 280. Combinations not listed keep their old offsets.
		/// </summary>
		private void PositionButtons()
		{
			if (ReelGame.isReady)
			{
				if (this.ItemDown != null)
				{
					this.ItemDown.OffsetX = -1;
				}
				if (this.ItemUp != null)
				{
					this.ItemUp.OffsetX = -1;
				}
				if (this.ItemLeft != null)
				{
					this.ItemLeft.OffsetX = -1;
				}
			}
			else
			{
				if (this.ItemDown == null && this.ItemUp != null && this.ItemLeft != null)
				{
					this.ItemUp.OffsetX = this.WindowX + this.WindowWidth / 2 - BaseScreen.SlotSize / 2 - 10;
					this.ItemUp.OffsetY = (this.ItemLeft.OffsetY = this.WindowY + this.WindowHeight - Controller.Stage / 2);
					this.ItemLeft.OffsetX = this.WindowX + this.WindowWidth / 2 + BaseScreen.SlotSize / 2 + 10;
				}
				if (this.ItemUp != null && this.ItemDown != null && this.ItemLeft != null)
				{
					this.ItemUp.OffsetX = this.WindowX + this.WindowWidth / 2 - BaseScreen.SlotSize - 20;
					this.ItemUp.OffsetY = this.WindowY + this.WindowHeight - Controller.Stage / 2;
					this.ItemLeft.OffsetX = this.WindowX + this.WindowWidth / 2 + BaseScreen.SlotSize + 20;
					this.ItemLeft.OffsetY = this.WindowY + this.WindowHeight - Controller.Stage / 2;
					this.ItemDown.OffsetX = GameScreen.CenterX;
					this.ItemDown.OffsetY = this.WindowY + this.WindowHeight - Controller.Stage / 2;
				}
				if (this.ItemUp == null && this.ItemLeft == null && this.ItemDown != null)
				{
					this.ItemDown.OffsetY = this.WindowY + this.WindowHeight - Controller.Stage / 2;
					this.ItemDown.OffsetX = GameScreen.CenterX;
				}
			}
			// This runs after the button math, so in reel mode only the window moves; the bottom
			// edge ends 46 px above ViewHeight.
			if (ReelGame.isReady)
			{
				this.WindowY = GameScreen.ViewHeight - 36 - this.WindowHeight - 10;
			}
		}

		/// <summary>
		/// Also restarts the 30-second speaking timeout checked in Tick.
		/// </summary>
		public void SetSpeaking(bool speaking)
		{
			this.IsSpeaking = speaking;
			this.speakStart = GameScreen.GetSeconds();
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			// A speaking window stays blank for its first 4 units of GetTicks()/100 after opening.
			if (this.IsSpeaking && GameScreen.GetTicks() / 100L - this.OpenTimeTicks < 4L)
			{
				return;
			}
			// Choice mode draws only the panel, so the frame and buttons are skipped.
			if (IsChoosing)
			{
				this.optionPanel.Draw(painter);
				return;
			}
			if (IsLayoutPending && !ReelGame.isReady)
			{
				GameScreen.Backdrop.DrawDim(painter);
			}
			if (ReelGame.isReady)
			{
				painter.DrawTextureFlippedInt(PanelBackground, this.WindowX, this.WindowY, this.WindowWidth, this.WindowHeight, 0);
			}
			else
			{
				GameScreen.Backdrop.DrawTitleBar(painter, this.WindowX, this.WindowY, this.WindowWidth, this.WindowHeight, -1, false);
			}
			// Top of the centered text block. With WindowY 100, height 108, 3 lines and a line
			// height of 16: 100+4+52-24-2 = 130. When buttons exist, Stage/2 is taken off the
			// usable height first; with Stage 40 that gives 100+4+42-24-2 = 120.
			int num = this.WindowY + 4 + (this.WindowHeight - 4) / 2 - Fonts.TitleFont.GetLineHeight() * this.MessageList.GetCount() / 2 - 2;
			if (this.ItemUp != null || this.ItemDown != null || this.ItemLeft != null)
			{
				num = this.WindowY + 4 + (this.WindowHeight - 4 - Controller.Stage / 2) / 2 - Fonts.TitleFont.GetLineHeight() * this.MessageList.GetCount() / 2 - 2;
			}
			if (this.IsSpeaking)
			{
				// Tick wraps speakFrame at 16, so the tile index runs from 0 to 7. The icon sits
				// 30 px left of the first line, so MessageList must not be empty.
				CursorSprite.DrawTileScaled(this.speakFrame / 2, (float)(this.WindowX + this.WindowWidth / 2 - Fonts.TitleFont.MeasureWidth((string)this.MessageList.GetAt(0)) / 2 - 30), (float)(this.WindowY + this.WindowHeight / 2), 0, 3, painter);
			}
			if (this.textLines == null)
			{
				for (int i = 0; i < this.MessageList.GetCount(); i++)
				{
					if (ReelGame.isReady)
					{
						// Reel mode centers the block on the window middle and ignores the button
						// offset computed above.
						Fonts.HighlightFont.DrawText(painter, (string)this.MessageList.GetAt(i), (float)GameScreen.CenterX, (float)(this.WindowY + this.WindowHeight / 2 - Fonts.HighlightFont.GetLineHeight() * this.MessageList.GetCount() / 2 + i * Fonts.TitleFont.GetLineHeight()), 2);
					}
					else
					{
						Fonts.TitleFont.DrawText(painter, (string)this.MessageList.GetAt(i), (float)GameScreen.CenterX, (float)(num + i * Fonts.TitleFont.GetLineHeight()), 2);
					}
				}
			}
			else
			{
				// Clip to the area above the button row and shift by -scrollOffset; the shift is
				// undone after the loop.
				int num2 = this.WindowY + 7;
				painter.SetClip(this.WindowX, this.WindowY + 7, this.WindowWidth, this.WindowHeight - Controller.Stage / 2 - 6);
				painter.Translate(0, -this.scrollOffset);
				for (int j = 0; j < this.textLines.Length; j++)
				{
					// Paragraphs are wrapped again every frame. The first one is drawn centered at
					// CenterX; the others start at CenterX-(WindowWidth/2-20), which equals
					// WindowX+20.
					string[] array = Fonts.TitleFont.WrapText(this.textLines[j], this.WindowWidth - 40);
					int num3 = (j == 0) ? 2 : 0;
					for (int k = 0; k < array.Length; k++)
					{
						Fonts.TitleFont.DrawText(painter, array[k], (float)(GameScreen.CenterX - ((j == 0) ? 0 : (this.WindowWidth / 2 - 20))), (float)num2, num3);
						num2 += Fonts.TitleFont.GetLineHeight();
						// Extends scrollMax to how far the content runs past the window. For
						// example, if the last line ends 400 px below WindowY+10 in a 200-px
						// window with a line height of 16, scrollMax becomes 216.
						if (num2 - (this.WindowY + 10) - this.WindowHeight + Fonts.TitleFont.GetLineHeight() > this.scrollMax)
						{
							this.scrollMax = num2 - (this.WindowY + 10) - this.WindowHeight + Fonts.TitleFont.GetLineHeight();
						}
					}
				}
				painter.Translate(0, this.scrollOffset);
			}
			// Portrait mode picks the art by resultKind. Kind 0 draws footerImage. Kinds 1 and 2
			// mirror each other: one actor gets form and mode 10, and the other saves FormId into
			// SavedForm and gets form 9 and mode 4.
			if (this.leftActor != null)
			{
				sbyte kind = this.resultKind;
				switch (kind)
				{
				case 0:
					painter.DrawImageAt(this.resultScreen.footerImage, (float)(this.WindowX + this.WindowWidth / 2), (float)(this.WindowY + this.WindowHeight / 2), 3);
					break;
				case 1:
					if (this.leftActor != null && this.leftActor.State != 10)
					{
						this.leftActor.SetForm(10);
						this.leftActor.SetMode(10);
					}
					if (this.rightActor != null && this.rightActor.FlashCounter == 0)
					{
						this.rightActor.SavedForm = this.rightActor.FormId;
						this.rightActor.SetForm(9);
						this.rightActor.FlashCounter = 0;
						if (this.rightActor.State != 4)
						{
							this.rightActor.SetMode(4);
						}
					}
					int num4 = 0;
					if (this.resultScreen.paused)
					{
						num4 = 20;
						// The igm[1] tile is drawn at 75% size, so an 80-px tile becomes 60 px,
						// centered. blinkOn chooses tile 0 or 1.
						int num5 = Resources2.igm[1].TileWidth * 25 / 100;
						int num6 = Resources2.igm[1].TileHeight * 25 / 100;
						painter.DrawTextureFlippedInt(Resources2.igm[1].Tiles[this.blinkOn ? 0 : 1], this.WindowX + this.WindowWidth / 2 - (Resources2.igm[1].TileWidth - num5) / 2, this.WindowY + this.WindowHeight / 2 + num4 - (Resources2.igm[1].TileHeight - num6) / 2, Resources2.igm[1].TileWidth - num5, Resources2.igm[1].TileHeight - num6, 0);
						ItemCatalog.gdb(this.resultScreen.speed).Draw(painter, this.WindowX + this.WindowWidth / 2, this.WindowY + this.WindowHeight / 2 + num4, 3);
					}
					painter.DrawImageAt(this.resultScreen.titleImage, (float)(this.WindowX + this.WindowWidth / 2), (float)(this.WindowY + this.WindowHeight / 2 - num4), 3);
					// blinkOn flips every 6 frames; the counter is reset after 1000 so it stays
					// small.
					this.blinkCounter++;
					if (this.blinkCounter % 6 == 0)
					{
						this.blinkOn = !this.blinkOn;
					}
					if (this.blinkCounter > 1000)
					{
						this.blinkCounter = 0;
					}
					break;
				case 2:
					if (this.rightActor != null && this.rightActor.State != 10)
					{
						this.rightActor.SetForm(10);
						this.rightActor.SetMode(10);
					}
					if (this.leftActor != null && this.leftActor.FlashCounter == 0)
					{
						this.leftActor.SavedForm = this.leftActor.FormId;
						this.leftActor.SetForm(9);
						this.leftActor.FlashCounter = 0;
						if (this.leftActor.State != 4)
						{
							this.leftActor.SetMode(4);
						}
					}
					painter.DrawImageAt(this.resultScreen.subtitleImage, (float)(this.WindowX + this.WindowWidth / 2), (float)(this.WindowY + this.WindowHeight / 2), 3);
					break;
				}
				// Portraits are drawn 60 px in from each side and 15 px below the middle.
				if (this.leftActor != null)
				{
					this.leftActor.DrawOverlay(painter, this.WindowX + 60, this.WindowY + this.WindowHeight / 2 + 15, false);
				}
				if (this.rightActor != null)
				{
					this.rightActor.DrawOverlay(painter, this.WindowX + this.WindowWidth - 60, this.WindowY + this.WindowHeight / 2 + 15, false);
				}
			}
			// Reel mode draws its own status bar and slot labels; otherwise PanelBase.Draw is
			// used.
			if (ReelGame.isReady)
			{
				GameScreen.Backdrop.DrawStatusBar(painter);
				GameScreen.Backdrop.DrawSlotLabels(painter, this.ItemUp, this.ItemDown, this.ItemLeft, this.ItemRight);
			}
			else
			{
				base.Draw(painter);
			}
		}
        /// <summary>
        /// -2 shows the exit prompt. -1 closes the window, and if the battle screen is current it
        /// also gives that screen a new ItemLeft command with code 2. Any other code is passed to
        /// the current scene.
        /// </summary>
        public override void OnCommand(int command)
		{
            if (command != -2)
            {
                if (command == -1)
                {
                    this.IsSpeaking = false;
                    GameScreen.ActiveModal = null;
                    if (GameScreen.CurrentScene == BattleScreen.GetInstance())
                    {
                        BattleScreen.GetInstance().ItemLeft = new DrawCommand(StringTable.Text003,  2,(Controller)BattleScreen.GetInstance());
                    }
                    return;
                }
                GameScreen.CurrentScene.OnCommand(command);
            }
            else MainScene.jaw().ShowExitPrompt();
		}

		/// <summary>
		/// Moves the selection with wrap-around: with 3 options, index 2 plus 1 gives 0, and index
		/// 0 minus 1 gives 2. The chosen HistoryList entry's Callback and Code are then copied into
		/// ItemDown, so the center button runs that option. ItemDown must be set, and HistoryList
		/// must hold at least optionCount DrawCommands.
		/// </summary>
		private void ChangeOption(int delta)
		{
			if (this.optionCount > 0)
			{
				this.ScrollIndex += delta;
				if (this.ScrollIndex < 0)
				{
					this.ScrollIndex = this.optionCount - 1;
				}
				if (this.ScrollIndex >= this.optionCount)
				{
					this.ScrollIndex = 0;
				}
				DrawCommand option = (DrawCommand) this.HistoryList.GetAt(this.ScrollIndex);
				this.ItemDown.Callback = option.Callback;
				this.ItemDown.Code = option.Code;
			}
		}

		/// <summary>
		/// Outside reel mode, PanelBase.Tick runs first; in reel mode, slot input is handled here
		/// and base.Tick runs at the end.
		/// </summary>
		public override void Tick()
		{
			if (ReelGame.isReady)
			{
				GameScreen.Backdrop.HandleSlotInput(this.ItemUp, this.ItemDown, this.ItemLeft, this.ItemRight);
			}
			else
			{
				base.Tick();
			}
			if (IsChoosing)
			{
				this.optionPanel.Update();
			}
			if (this.leftActor != null)
			{
				this.leftActor.AdvanceAnimation();
			}
			if (this.rightActor != null)
			{
				this.rightActor.AdvanceAnimation();
			}
			// Animates the speaking icon. After more than 30 seconds, speaking ends and a dialog
			// opens with a callback that returns to the main scene.
			if (this.IsSpeaking)
			{
				this.speakFrame++;
				if (this.speakFrame >= 16)
				{
					this.speakFrame = 0;
				}
				if (GameScreen.GetSeconds() - this.speakStart > 30L)
				{
					this.IsSpeaking = false;
					GameScreen.OpenDialogWith(StringTable.Text044, new SceneController.ReturnToMainCallback());
				}
			}
			// The label becomes baseLabel plus the seconds left: a limit of 10 with 3 seconds
			// elapsed shows 7. Once the elapsed whole seconds exceed the limit (11 for a limit of
			// 10), the right button is invoked.
			if (this.timerStart != -1L)
			{
				this.ItemLeft.Label = string.Concat(new object[]
				{
					this.baseLabel,
					StringResources.ovt(),
					this.timeLimit - (GameScreen.GetTicks() / 1000L - this.timerStart),
					StringResources.ovu()
				});
				if (GameScreen.GetTicks() / 1000L - this.timerStart > this.timeLimit)
				{
					this.ItemLeft.Invoke();
				}
			}
			if (this.leftArrowTimer > 0)
			{
				this.leftArrowTimer--;
			}
			if (this.rightArrowTimer > 0)
			{
				this.rightArrowTimer--;
			}
			// Fling motion. Past either end, velocity loses a quarter per step and moves the
			// offset by velocity/20. Overshoot is clamped at scrollOverflow/2 past the end, and
			// there the target is set to the bound and velocity to zero. In range, the offset
			// moves by velocity/10. In both cases velocity then loses a tenth per tick and stops
			// once its magnitude falls below 10.
			if (this.scrollVelocity != 0)
			{
				if (this.scrollOffset < 0 || this.scrollOffset > this.scrollMax)
				{
					this.scrollVelocity -= this.scrollVelocity / 4;
					this.scrollOffset += this.scrollVelocity / 20;
					if (this.scrollVelocity / 10 <= 1)
					{
						this.scrollVelocity = 0;
					}
				}
				if (this.scrollOffset < 0)
				{
					if (this.scrollOffset < -this.scrollOverflow / 2)
					{
						this.scrollOffset = -this.scrollOverflow / 2;
						this.scrollTarget = 0;
						this.scrollVelocity = 0;
					}
				}
				else if (this.scrollOffset > this.scrollMax)
				{
					if (this.scrollOffset > this.scrollMax + this.scrollOverflow / 2)
					{
						this.scrollOffset = this.scrollMax + this.scrollOverflow / 2;
						this.scrollTarget = this.scrollMax;
						this.scrollVelocity = 0;
					}
				}
				else
				{
					this.scrollOffset += this.scrollVelocity / 10;
				}
				this.scrollTarget = this.scrollOffset;
				this.scrollVelocity -= this.scrollVelocity / 10;
				if (this.scrollVelocity / 10 == 0)
				{
					this.scrollVelocity = 0;
				}
			}
			else if (!this.IsLocked)
			{
				if (this.scrollOffset < 0)
				{
					this.scrollTarget = -3;
				}
				else if (this.scrollOffset > this.scrollMax)
				{
					this.scrollTarget = this.scrollMax;
				}
			}
			// Eases about a quarter of the gap per tick in sixteenths. Target 100 from offset 0
			// gives step 400, so the offset moves 400>>4 = 25 and the remainder keeps 400&15 = 0.
			// Negative gaps work the same way, because >> is an arithmetic shift.
			if (this.scrollOffset != this.scrollTarget)
			{
				this.scrollStep = this.scrollTarget - this.scrollOffset << 2;
				this.scrollRemainder += this.scrollStep;
				this.scrollOffset += this.scrollRemainder >> 4;
				this.scrollRemainder &= 15;
			}
			// A touch inside the text area above the button row starts a drag. It consumes
			// IsTouchActive so other handlers do not see the touch.
			if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(this.WindowX, this.WindowY, this.WindowWidth, this.WindowHeight - Controller.Stage / 2 - 7))
			{
				this.lastPointerY = GameScreen.PointerY;
				this.dragStartScroll = this.scrollTarget;
				this.dragStartTime = this.dragTime;
				this.IsLocked = true;
				GameScreen.IsTouchActive = false;
			}
			// The offset follows half of the pointer movement: moving the finger up 10 px scrolls
			// the content 5 px down. The offset is set directly, with no easing, and only while
			// the pointer stays inside the area.
			if (this.IsLocked)
			{
				int num = this.lastPointerY - GameScreen.PointerY;
				this.lastPointerY = GameScreen.PointerY;
				if (GameScreen.PointInRectInt(this.WindowX, this.WindowY, this.WindowWidth, this.WindowHeight - Controller.Stage / 2 - 7))
				{
					if ((this.dragTime & 1L) == 0L)
					{
						this.pressPointerY = GameScreen.PointerY;
					}
					this.scrollVelocity = 0;
					if (this.scrollTarget < 0 || this.scrollTarget > this.scrollMax)
					{
						this.scrollTarget = this.dragStartScroll + num / 2;
						this.dragStartScroll = this.scrollTarget;
					}
					else
					{
						this.scrollTarget = this.dragStartScroll + num / 2;
						this.dragStartScroll = this.scrollTarget;
					}
					this.scrollOffset = this.scrollTarget;
				}
			}
			if (GameScreen.IsDragging)
			{
				this.IsLocked = false;
			}
			// The tap rectangles sit near the window bottom and are shifted by half a ValueFont
			// line unless Difficulty is 2. They move a further -7 when Difficulty is 1 and -3 when
			// it is 0. The left arrow starts at CenterX-optionWidth/2-11-ArrowSize; the right
			// arrow is optionWidth+20 further right.
			if (GameScreen.IsTouchBegan)
			{
				if (!this.IsSpeaking && this.optionCount > 0)
				{
					if (GameScreen.IsPointInRectInt(GameScreen.CenterX - this.optionWidth / 2 - 11 - ArrowSize, ((Controller.Difficulty != 2) ? (Fonts.ValueFont.GetLineHeight() / 2) : 0) + this.WindowY + this.WindowHeight - (ArrowSize + 15 - 4) + ArrowSize / 2 + 1 + ((Controller.Difficulty == 1) ? -7 : 0) + ((Controller.Difficulty != 0) ? 0 : -3) - ArrowSize / 2, ArrowSize * 2, ArrowSize))
					{
						this.ChangeOption(-1);
						this.leftArrowTimer = 5;
						GameScreen.IsDragging = false;
					}
					else if (GameScreen.IsPointInRectInt(GameScreen.CenterX - this.optionWidth / 2 - 11 - ArrowSize + this.optionWidth + 20, ((Controller.Difficulty != 2) ? (Fonts.ValueFont.GetLineHeight() / 2) : 0) + this.WindowY + this.WindowHeight - (ArrowSize + 15 - 4) + ArrowSize / 2 + 1 + ((Controller.Difficulty == 1) ? -7 : 0) + ((Controller.Difficulty != 0) ? 0 : -3) - ArrowSize / 2, ArrowSize * 2, ArrowSize))
					{
						this.ChangeOption(1);
						this.rightArrowTimer = 5;
						GameScreen.IsDragging = false;
					}
				}
				// The centered rectangle runs the center button whether or not there are options;
				// overlays are closed first.
				if (!this.IsSpeaking && GameScreen.IsPointInRectInt(GameScreen.CenterX - ArrowSize, ((Controller.Difficulty != 2) ? (Fonts.ValueFont.GetLineHeight() / 2) : 0) + this.WindowY + this.WindowHeight - (ArrowSize + 15 - 4) + ArrowSize / 2 + 1 + ((Controller.Difficulty == 1) ? -7 : 0) + ((Controller.Difficulty != 0) ? 0 : -3) - ArrowSize / 2, ArrowSize * 2, ArrowSize))
				{
					GameScreen.CloseOverlays();
					this.Activate(this.ItemDown);
					GameScreen.IsDragging = false;
					GameScreen.Backdrop.OnLoaded();
				}
			}
			if (ReelGame.isReady)
			{
				base.Tick();
			}
		}

		static  MessageWindow()
		{
			IsLayoutPending = true;
			BlinkPattern = new sbyte[]
			{
				0,
				0,
				0,
				0,
				0,
				1,
				1,
				1,
				1,
				1
			};
		}

		/// <summary>
		/// Panel of four answers in a 2×2 grid under a header with a seconds counter and a value.
		/// The index of the chosen answer is sent through PacketSender4 with ChoiceId.
		/// </summary>
		public class OptionPanel
		{
			public string Text;

			public string[] Lines;

			public int Seconds;

			public int Value;

			public int ChoiceId;

			public static TextureImage HeaderSprite;

			public static TextureImage ValueSprite;

			public static TextureImage[] OptionSprites;

			private int panelX;

			private int panelY;

			private int panelWidth;

			private int panelHeight;

			private bool isPressed;

			/// <summary>
			/// -1 means no answer box is highlighted.
			/// </summary>
			private int hoverIndex = -1;

			/// <summary>
			/// Last GetSeconds() value seen by Update, used to count Seconds down once per second.
			/// </summary>
			private int lastSecond;

			/// <summary>
			/// Answer texts for the four boxes; Labels holds the four matching prefixes drawn at
			/// the left of each box.
			/// </summary>
			public string[] Answers = new string[4];

			public string[] Labels = new string[]
			{
				StringResources.GetString68(),
				StringResources.rgq(),
				StringResources.rvc(),
				StringResources.rvd()
			};

			/// <summary>
			/// The panel takes the middle two thirds of the screen: on 480×320 it is at (80,53) and
			/// measures 320×213.
			/// </summary>
			public  OptionPanel()
			{
				this.panelX = GameScreen.ScreenWidth / 6;
				this.panelY = GameScreen.ViewHeight / 6;
				this.panelWidth = GameScreen.ScreenWidth * 2 / 3;
				this.panelHeight = GameScreen.ViewHeight * 2 / 3;
			}

			public void Draw(GuiPainter painter)
			{
				// Text is wrapped on the first draw at panelWidth-45 and then kept; setting Lines
				// directly skips the wrap.
				if (this.Lines == null && this.Text != null)
				{
					this.Lines = Fonts.BodyFont.WrapText(this.Text, this.panelWidth - 45);
				}
				GameScreen.Backdrop.DrawTitleBar(painter, this.panelX, this.panelY, this.panelWidth, this.panelHeight, -1, false);
				painter.DrawImageAt(HeaderSprite, (float)(this.panelX + 15 + HeaderSprite.TileWidth() / 2), (float)(this.panelY + 10 + HeaderSprite.TileHeight() / 2), 3);
				if (this.Seconds >= 0)
				{
					Fonts.SmallFont.DrawText(painter, this.Seconds % 60 +"", (float)(this.panelX + 15 + HeaderSprite.TileWidth() / 2), (float)(this.panelY + 12.5), 2);
				}
				// The value sprite is placed to the left of the value text; when Value is 0, the
				// width of "1" is used for the spacing.
				painter.DrawImageAt(ValueSprite, (float)(this.panelX + this.panelWidth - ValueSprite.TileWidth() - Fonts.aud.MeasureWidth((this.Value == 0) ? (1 + "") : (this.Value + ""))-17), (float)(this.panelY + 15 + ValueSprite.TileHeight() / 2), 3);
				Fonts.aud.DrawText(painter, this.Value + "", (float)(this.panelX + this.panelWidth - ValueSprite.TileWidth() - 10), (float)(this.panelY + 12.5), 1);
				for (int i = 0; i < this.Lines.Length; i++)
				{
					Fonts.BodyFont.DrawText(painter, this.Lines[i], (float)(this.panelX + this.panelWidth / 2), (float)(this.panelY + 30 + Fonts.BodyFont.GetLineHeight() * i), 2);
				}
				// Boxes are panelWidth/2-20 by panelHeight/4-10, and x steps by panelWidth/2-10.
				// With panelX 80 and width 320, x goes 95, then 245, then 395, which is past 390,
				// so the third box wraps to the next row panelHeight/4 lower.
				int num = this.panelX + 15;
				int num2 = this.panelY + this.panelHeight / 2 - 5;
				for (int j = 0; j < 4; j++)
				{
					painter.DrawTextureFlippedInt(OptionSprites[0], num, num2, this.panelWidth / 2 - 20, this.panelHeight / 4 - 10, 0);
					Fonts.Bold.DrawText(painter, this.Answers[j], (float)(num + 40), (float)(num2 + (this.panelHeight / 4 - 10) / 2 - Fonts.Bold.GetLineHeight() / 2), 0);
					// The highlighted box gets an overlay sprite and its answer is drawn again in
					// ValueFont; the label prefix is drawn last, on top.
					if (j == this.hoverIndex)
					{
						painter.DrawTextureFlippedInt(OptionSprites[1], num, num2, this.panelWidth / 2 - 20, this.panelHeight / 4 - 10, 0);
						Fonts.ValueFont.DrawText(painter, this.Answers[j], (float)(num + 40), (float)(num2 + (this.panelHeight / 4 - 10) / 2 - Fonts.ValueFont.GetLineHeight() / 2), 0);
					}
					Fonts.Bold.DrawText(painter, this.Labels[j], (float)(num + 17), (float)(num2 + (this.panelHeight / 4 - 10) / 2 - Fonts.Bold.GetLineHeight() / 2), 0);
					num += this.panelWidth / 2 - 10;
					if (num > this.panelX + this.panelWidth - 10)
					{
						num = this.panelX + 15;
						num2 += this.panelHeight / 4;
					}
					if (num2 > this.panelY + this.panelHeight - 5)
					{
						num2 = this.panelY + this.panelHeight / 2 - 5;
					}
				}
			}

			/// <summary>
			/// Uses the same grid walk as Draw, so box sizes must stay matched. A touch inside the
			/// panel sets isPressed, and the box under the pointer is highlighted. IsDragging over
			/// a box sends that index and closes the panel; IsDragging anywhere else cancels the
			/// press.
			/// </summary>
			public void Update()
			{
				int num = this.panelX + 15;
				int num2 = this.panelY + this.panelHeight / 2 - 5;
				if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt(this.panelX, this.panelY, this.panelWidth, this.panelHeight))
				{
					this.isPressed = true;
					GameScreen.IsTouchBegan = false;
				}
				if (this.isPressed)
				{
					for (int i = 0; i < 4; i++)
					{
						if (GameScreen.IsPointInRectInt(num, num2, this.panelWidth / 2 - 20, this.panelHeight / 4 - 10))
						{
							this.hoverIndex = i;
							if (GameScreen.IsDragging)
							{
								this.hoverIndex = -1;
								GameScreen.IsDragging = false;
								this.isPressed = false;
								PacketSender4.GetInstance().SendIntByte(this.ChoiceId, (byte)i);
								GameScreen.CloseOverlays();
								MessageWindow.IsChoosing = false;
							}
						}
						num += this.panelWidth / 2 - 10;
						if (num > this.panelX + this.panelWidth - 10)
						{
							num = this.panelX + 15;
							num2 += this.panelHeight / 4;
						}
						if (num2 > this.panelY + this.panelHeight - 5)
						{
							num2 = this.panelY + this.panelHeight / 2 - 5;
						}
					}
					if (GameScreen.IsDragging)
					{
						this.hoverIndex = -1;
						this.isPressed = false;
						GameScreen.IsDragging = false;
					}
				}
				// Counts down once per second. lastSecond starts at 0, so the first Update already
				// counts down if GetSeconds() is above 0. Below zero, Seconds is held at 0 and the
				// panel closes without sending an answer.
				if (this.lastSecond < GameScreen.GetSeconds())
				{
					this.lastSecond = GameScreen.GetSeconds();
					this.Seconds--;
					if (this.Seconds < 0)
					{
						this.Seconds = 0;
						GameScreen.CloseOverlays();
						MessageWindow.IsChoosing = false;
					}
				}
			}
		}
	}
}
