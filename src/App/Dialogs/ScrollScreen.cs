/*
 * Shows a centred, scrollable list built from GameBootstrap.ResourceTable at the slot picked by
 * OptionsScreen setting 4. Each group is drawn as a header row followed by its item rows, and
 * every row is BaseScreen.Padding pixels tall. Tick turns touches into drag scrolling, fling
 * velocity and tap selection, Update2 moves and eases the offsets each frame, and Draw paints rows
 * shifted by targetOffset. A flat row index under the pointer is mapped back to a group
 * (lineIndex) and an entry in it (charIndex). PlayCurrentLine and LoadLevelData try download
 * sources in turn, parse the first usable response into the shared tables and re-show the list.
 */
using App.Core;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;

namespace App.Dialogs
{
	using System;
	using UnityEngine;

	public class ScrollScreen : BaseScreen, GameScript
	{
		private string dragDebugText;
		public static ScrollScreen Instance;
		public static int lineIndex;
		public static int charIndex;
		public static int itemIndex;
		public TextureImage itemStyle;
		public TextureImage titleStyle;
		private bool selectionActive;
		public static int scrollOffset;
		public static int targetOffset;
		public static int scrollFraction;
		public static int scrollDelta;
		public static int maxScrollOffset;
		public static int viewWidth;
		public static int viewHeight;
		public static int contentHeight;
		public static int viewX;
		public static int viewY;
		private sbyte outsideTouchTimer;
		private int sourceIndex;
		private long dragStartTick;
		private int scrollVelocity;
		private bool isDragging;
		private int dragOffset;
		private long tickCount;
		private long sampleTick;
		private int sampleY;
		private int tapDelay;
		private int lastPointerY;
		private bool hitItem;
		private bool wasFlinging;
		private bool touchOutside;
		
		/// <summary>
		/// Creates the shared instance on the first call; every later call returns that same
		/// object.
		/// </summary>
		public static ScrollScreen GetInstance ()
		{
			if (Instance == null) {
				return Instance = new ScrollScreen ();
			}
			return Instance;
		}
		
		
		/// <summary>
		/// ComputeLayout zeroes both scroll offsets, and sourceIndex restarts so a later
		/// PlayCurrentLine begins with the first download source.
		/// </summary>
		public override void Show ()
		{
			Main.sessionGame.Disconnect ();
			Main.sessionData.Disconnect ();
			base.Show ();
			ComputeLayout ();
			sourceIndex = 0;
			if (ItemDown == null) {
				Prepare ();
			}
			ResetScroll ();
			if (LoginScreen.isLocalGame) {
				LoginScreen.isLocalGame = false;
			}
		}
		
		
		public ScrollScreen () : base ()
		{
			this.dragDebugText = StringResources.GetString5 ();
			titleStyle = TextureImage.LoadResource (StringTable.GetDefaultLabel () + StringResources.rrn ());
			itemStyle = TextureImage.FromAsset (StringTable.GetDefaultLabel () + StringResources.rro ());
			Prepare ();
			// The size is fixed here and only centred later by ComputeLayout; contentHeight keeps
			// 20 pixels less than the view for the top margin used in Draw and in hit-testing.
			viewWidth = 200;
			viewHeight = 240;
			contentHeight = viewHeight - 20;
		}
		
		
		public override void OnIndexReset ()
		{
			LoginScreen.GetInstance ().OnIndexReset ();
		}
		
		
		/// <summary>
		/// Codes 8 and any unlisted code do nothing; code 10 clears the selection through Update
		/// and returns to the login screen.
		/// </summary>
		public override void OnKeyUp (int a)
		{
			switch (a) {
				default:
					break;
				case 2:
					GameScreen.OpenDialogWithCode (StringTable.Text044, 54);
					break;
				case 3:
					GameScreen.ShowDialogCode (StringTable.Text342, 55);
					break;
				case 4:
					TouchKeyboard.Open (StringTable.Text164, TouchKeyboard.SingleLineMode, StringResources.GetString5 (), new SelectionHandler (), false);
					break;
				case 5:
					OptionsScreen.GetInstance ().Show ();
					break;
				case 6:
					GameBootstrap.OpenUrl (StringResources.rky () + GameBootstrap.DebugLevel);
					break;
				case 7:
					GameBootstrap.OpenUrl (StringResources.rkz () + GameBootstrap.AppVersion + StringResources.rla () + GameBootstrap.DebugLevel);
					break;
				case 9:
					ItemCatalog.gcy ();
					GameScreen.ShowDialog (StringTable.Text169 + StringTable.Text168, new LoginScreen.ResetSessionAction ());
					break;
				case 10:
					Update ();
					break;
				case 8:
					break;
			}
		}
		
		/// <summary>
		/// Turns the flat itemIndex into a group and entry by adding up group sizes in table 0. For
		/// example, with group sizes 3 and 4 and itemIndex 5, the sum reaches 7 at group 1. That
		/// gives lineIndex 1 and num2 = 5 - 3 - 1 = 1, so charIndex becomes 1.
		/// </summary>
		public void StartLevel ()
		{
			GameBootstrap.Connection = new Actor ();
			LoginScreen.GetInstance ().lastTickTime = GameScreen.GetTicks ();
			int num = 0;
			for (int i = 0; i < GameBootstrap.ResourceTable[0].Length; i++) {
				num += GameBootstrap.ResourceTable[0][i].Length;
				if (num >= itemIndex) {
					lineIndex = i;
					int num2 = itemIndex - (num - GameBootstrap.ResourceTable[0][i].Length) - 1;
					// A negative num2 means the index fell on the group header row. In that case,
					// or when num2 is past the last item, charIndex keeps its old value.
					if (num2 < 0 || num2 >= GameBootstrap.ResourceTable[0][i].Length - 1) {
						break;
					}
					charIndex = num2;
					break;
				}
			}
			if (LoginScreen.isLocalGame) {
				LoginScreen.isLocalGame = false;
			}
			// A running countdown shows the remaining time instead of starting; otherwise the menu
			// opens and the login screen leaves its ready state.
			if (LoginScreen.GetInstance ().isCountingDown) {
				GameScreen.OpenMenu (StringTable.Text512 + LoginScreen.GetInstance ().GetRemainingTime () + StringTable.Text513);
				if (LoginScreen.GetInstance ().menuState == 0) {
					LoginScreen.isInLobby = true;
					return;
				}
				return;
			} else {
				GameScreen.OpenMenu (StringTable.Text041);
				LoginScreen.GetInstance ().ExitToMenu ();
				LoginScreen.GetInstance ().isReady = false;
				return;
			}
		}
		
		
		public override void OnCommand (int a)
		{
			switch (a) {
				default:
					break;
				case 0:
					StartLevel ();
					break;
				case 1:
					PlayCurrentLine ();
					break;
			}
		}
		
		public void Prepare ()
		{
			_ = StringTable.Text042;
		}
		
		/// <summary>
		/// Asks for the source at sourceIndex and passes this screen as the receiver, so the reply
		/// comes back through OnResponse. Once every source has been tried, a dialog is shown and
		/// the index rewinds to 0.
		/// </summary>
		public void PlayCurrentLine ()
		{
			GameScreen.OpenWaitBox ();
			MessageWindow.IsLayoutPending = false;
			if (sourceIndex < GameBootstrap.SegmentNames[OptionsScreen.GetInstance ().settings[4]].Length) {
				UnityEngine.Debug.LogError (GameBootstrap.SegmentNames[OptionsScreen.GetInstance ().settings[4]][sourceIndex]);
				WebDownloader.BeginDownload (GameBootstrap.SegmentNames[OptionsScreen.GetInstance ().settings[4]][sourceIndex], this);
				return;
			}
			GameScreen.OpenDialog (StringTable.Text321);
			sourceIndex = 0;
		}
		
		/// <summary>
		/// Centres the view, then counts all rows of the selected table. maxScrollOffset is that
		/// count times Padding minus contentHeight, floored at 0. For example, 12 rows with Padding
		/// 20 and contentHeight 220 give 240 - 220 = 20.
		/// </summary>
		public void ComputeLayout ()
		{
			viewX = (GameScreen.ScreenWidth - viewWidth) / 2;
			viewY = (GameScreen.ViewHeight - viewHeight) / 2;
			IsPaused = true;
			int num = 0;
			for (int i = 0; i < GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]].Length; i++) {
				num += GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i].Length;
			}
			maxScrollOffset = num * BaseScreen.Padding - contentHeight;
			targetOffset = (scrollOffset = 0);
			if (maxScrollOffset < 0) {
				maxScrollOffset = 0;
				return;
			}
		}
		
		/// <summary>
		/// Starts the level only when charIndex lies inside the current group, then hides the
		/// highlight again through IsPaused.
		/// </summary>
		private void SelectCurrent ()
		{
			_ = (scrollOffset + GameScreen.PointerY - (viewY + 10)) / BaseScreen.Padding;
			if (charIndex < GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][lineIndex].Length) {
				OnCommand (0);
			}
			IsPaused = true;
		}
		
		public override void Update2 ()
		{
			// tapDelay is set by a short tap in Tick, so the selection fires a few frames later,
			// after the highlight has been drawn.
			if (tapDelay > 0) {
				tapDelay--;
				if (tapDelay == 0) {
					SelectCurrent ();
				}
			}
			if (scrollVelocity != 0) {
				// While overscrolled, velocity is capped at ±500 and loses a fifth each frame. It
				// snaps to zero once v/10 is within ±10, that is when |v| < 110.
				if (targetOffset < 0 || targetOffset > maxScrollOffset) {
					if (scrollVelocity > 500) {
						scrollVelocity = 500;
					} else if (scrollVelocity < -500) {
						scrollVelocity = -500;
					}
					scrollVelocity -= scrollVelocity / 5;
					if (TrigMath.Abs (scrollVelocity / 10) <= 10) {
						scrollVelocity = 0;
					}
				}
				// A fling moves the offset by v/15 each frame and then loses a twentieth. For
				// example, v = 300 moves 20 pixels and leaves 285.
				targetOffset += scrollVelocity / 15;
				scrollOffset = targetOffset;
				scrollVelocity -= scrollVelocity / 20;
			} else if (targetOffset < 0) {
				scrollOffset = 0;
			} else if (targetOffset > maxScrollOffset) {
				scrollOffset = maxScrollOffset;
			}
			// Fixed-point easing in sixteenths that moves about a quarter of the gap per frame and
			// keeps the remainder in the low four bits. For example, scrollOffset 0 and
			// targetOffset -20 give a delta of 80 and a step of 80>>4 = 5, so targetOffset becomes
			// -15 with fraction 0.
			if (targetOffset != scrollOffset) {
				scrollDelta = scrollOffset - targetOffset << 2;
				scrollFraction += scrollDelta;
				targetOffset += scrollFraction >> 4;
				scrollFraction &= 15;
			}
			GameScreen.ScreenLimits.iqs ();
			// When the countdown expires while Audio.msc is set, it closes the modal and starts
			// the level directly.
			if (LoginScreen.GetInstance ().isCountingDown && Audio.msc != null && LoginScreen.GetInstance ().GetRemainingTime () <= 0) {
				LoginScreen.GetInstance ().isCountingDown = false;
				GameScreen.ActiveModal = null;
				StartLevel ();
			}
		}
		
		/// <summary>
		/// An index of zero or less, or one past the current group, resets to 0. When b is true it
		/// also clears the selection and re-runs the layout, which scrolls back to the top.
		/// </summary>
		public override void SetIndex (int a, bool b)
		{
			itemIndex = a;
			if (itemIndex >= GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][lineIndex].Length || itemIndex <= 0) {
				itemIndex = 0;
				if (b) {
					selectionActive = false;
					ComputeLayout ();
				}
			}
		}
		
		public override void Update ()
		{
			selectionActive = false;
			lineIndex = 0;
			itemIndex = 0;
			LoginScreen.GetInstance ().Show ();
		}
		
		public override void Tick ()
		{
			this.tickCount += 1L;
			if (GameScreen.IsTouchBegan) {
				// A touch that begins outside the view is consumed and arms outsideTouchTimer.
				// Draw also uses that timer, divided by 3, for the backdrop.
				if (!GameScreen.PointInRectInt (viewX, viewY, viewWidth, viewHeight)) {
					touchOutside = true;
					GameScreen.IsTouchBegan = false;
					this.outsideTouchTimer = 5;
				} else if (GameScreen.PointInRectInt (viewX, viewY, viewWidth, viewHeight)) {
					IsLocked = true;
					this.wasFlinging = false;
					if (scrollVelocity != 0) {
						wasFlinging = true;
					}
					this.lastPointerY = GameScreen.PointerStartY;
					GameScreen.IsTouchBegan = false;
					dragOffset = targetOffset;
					isDragging = true;
					this.dragStartTick = tickCount;
					this.hitItem = false;
					// The row under the pointer is found with the same viewY + 10 origin that Draw
					// translates to. For example, scrollOffset 40, pointer 150, viewY 100 and
					// Padding 20 give (40 + 150 - 110) / 20 = 4. The group walk below matches
					// StartLevel, and hitItem is set only for item rows, never for headers.
					itemIndex = (scrollOffset + GameScreen.PointerY - (viewY + 10)) / BaseScreen.Padding;
					int num = 0;
					for (int i = 0; i < GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]].Length; i++) {
						num += GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i].Length;
						if (num >= itemIndex) {
							lineIndex = i;
							int num2 = itemIndex - (num - GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i].Length) - 1;
							if (num2 < 0 || num2 >= GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i].Length - 1) {
								break;
							}
							charIndex = num2;
							this.hitItem = true;
							break;
						}
					}
				}
			}
			// Moving the active touch back into the view zeroes the timer. When
			// GameScreen.IsDragging follows, the flag is consumed, and the login screen opens only
			// if the timer is still positive.
			if (touchOutside) {
				if (GameScreen.IsTouchActive && GameScreen.PointInRectInt (viewX, viewY, viewWidth, viewHeight)) {
					this.outsideTouchTimer = 0;
				}
				if (GameScreen.IsDragging) {
					GameScreen.IsDragging = false;
					touchOutside = false;
					if (this.outsideTouchTimer > 0) {
						LoginScreen.GetInstance ().Show ();
					}
					this.outsideTouchTimer = 0;
				}
			}
			if (isDragging) {
				// num3 counts ticks since the touch began. num4 is the pointer movement since the
				// last tick, positive when the finger moves up.
				long num3 = this.tickCount - this.dragStartTick;
				int num4 = this.lastPointerY - GameScreen.PointerY;
				this.lastPointerY = GameScreen.PointerY;
				if (GameScreen.IsTouchActive) {
					// Pointer samples taken every second tick give the fling measurement a recent
					// start point.
					if (this.tickCount % 2L == 0L) {
						sampleY = GameScreen.PointerY;
						sampleTick = this.tickCount;
					}
					scrollVelocity = 0;
					// Moving 10 pixels or more hides the highlight. Holding for 4 to 7 ticks on an
					// item, without having stopped a fling, shows it.
					if (TrigMath.Abs (GameScreen.GetDragDeltaY ()) >= 10) {
						IsPaused = true;
					} else if (num3 > 3L && num3 < 8L && hitItem && !wasFlinging) {
						IsPaused = false;
					}
					dragDebugText = dragOffset + StringResources.ozg () + num4;
					scrollOffset = dragOffset + num4;
					// Past either bound, the drag only follows half the movement. For example,
					// dragOffset 0 and num4 -10 give -5 instead of -10.
					if (scrollOffset < 0 || scrollOffset > maxScrollOffset) {
						scrollOffset = dragOffset + num4 / 2;
					}
					dragOffset = scrollOffset;
					targetOffset = scrollOffset;
				}
				if (GameScreen.IsDragging && GameScreen.PointInRectInt (viewX, viewY, viewWidth, viewHeight)) {
					wasFlinging = false;
					int a = (int)(this.tickCount - sampleTick);
					int num5 = sampleY - GameScreen.PointerY;
					// A fling needs more than 40 pixels moved in under 10 ticks, with the list
					// inside its bounds. For example, 60 pixels over 3 ticks gives 60 / 3 * 10 =
					// 200.
					if (TrigMath.Abs (num5) > 40 && a < 10 && scrollOffset > 0 && scrollOffset < maxScrollOffset) {
						scrollVelocity = num5 / a * 10;
					}
					this.sampleTick = -1L;
					// A tap of 4 ticks or fewer lights the row and selects it 5 frames later
					// through tapDelay. A longer still press selects at once, but only if the
					// highlight is already showing.
					if (TrigMath.Abs(GameScreen.GetDragDeltaY ()) < 10 && hitItem) {
						if (num3 <= 4L) {
							if (hitItem) {
								IsPaused = false;
							}
							tapDelay = 5;
						} else if (!IsPaused) {
							SelectCurrent ();
						}
						this.hitItem = false;
					}
				}
			}
			if (GameScreen.IsDragging) {
				isDragging = false;
			}
			base.Tick ();
		}
		
		/// <summary>
		/// Puts the list back at the top, and the clamps keep scrollOffset within 0 to
		/// maxScrollOffset.
		/// </summary>
		private void ResetScroll ()
		{
			scrollOffset = 0;
			if (scrollOffset < 0) {
				scrollOffset = 0;
			}
			if (scrollOffset > maxScrollOffset) {
				scrollOffset = maxScrollOffset;
			}
		}
		
		public override void DrawContent (GuiPainter a)
		{
			// The scale is applied only around the two ScreenLimits calls and is undone with its
			// reciprocal, so the rest of Draw is unscaled.
			UnityEngine.GUIUtility.ScaleAroundPivot (new UnityEngine.Vector2 (Controller.Scale, Controller.Scale), UnityEngine.Vector2.zero);
			GameScreen.ScreenLimits.iqq (a);
			GameScreen.ScreenLimits.iqv (a);
			UnityEngine.GUIUtility.ScaleAroundPivot (new UnityEngine.Vector2 (1f / Controller.Scale, 1f / Controller.Scale), UnityEngine.Vector2.zero);
		}
		
		public override void Draw (GuiPainter a)
		{
			DrawContent (a);
			GameScreen.BeginCameraTransform (a);
			if (GameScreen.ActiveModal == null && GameScreen.OverlayScreen == null) {
				GameScreen.Backdrop.Draw (a, viewX, viewY, viewWidth, viewHeight, this.outsideTouchTimer / 3, false);
				// The list scrolls by translating by -targetOffset, the eased value, after moving
				// to the view origin plus the 10-pixel margin; the clip hides rows outside
				// contentHeight.
				a.Translate (viewX, viewY + 10);
				a.SetClip (0, 5, viewWidth, contentHeight - 10);
				a.Translate (0, -targetOffset);
				if (!IsPaused) {
					a.SetColor (16115642);
					// itemIndex is a flat row index that counts headers too, so multiplying it by
					// Padding gives the row's y position.
					a.DrawSolidRect (12f, (float)(itemIndex * BaseScreen.Padding), (float)(viewWidth - 24), (float)BaseScreen.Padding);
				}
				// Each group's element 0 is drawn as a header at x 24 with titleStyle. Its
				// remaining elements are drawn indented at x 36 with itemStyle, and every row
				// moves down by Padding.
				int num = (BaseScreen.Padding - Controller.boz) / 2;
				for (int i = 0; i < GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]].Length; i++) {
					Fonts.ValueFont.DrawText (a, GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i][0], 24f, (float)num, 0);
					a.DrawImageAt (titleStyle, (float)14, (float)(num + Controller.boz / 2), 3);
					num += BaseScreen.Padding;
					for (int j = 1; j < GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i].Length; j++) {
						Fonts.ValueFont.DrawText (a, GameBootstrap.ResourceTable[OptionsScreen.GetInstance ().settings[4]][i][j], (float)36, (float)num, 0);
						a.DrawImageAt (itemStyle, (float)24, (float)(num + Controller.boz / 2), 3);
						num += BaseScreen.Padding;
					}
				}
				base.Draw (a);
			} else {
				LoginScreen.GetInstance ().DrawTitle (a);
			}
			GameScreen.FlushCanvas (a);
		}
		
		public void OnResponse (string a) { LoadLevelData (a); }

		/// <summary>
		/// Any null or unusable reply moves on to the next source. Text before the first '*' is
		/// ignored, and each later part is one group split on newlines. The group's first line is
		/// its header, its last line is dropped, and each line between is "name:command:argument"
		/// with the argument's final character cut before int.Parse. For example, "Title\nA:x:5;\n"
		/// gives header "Title", name "A", command "x" and argument 5.
		/// </summary>
		public void LoadLevelData (string a)
		{
			if (a == null || a.Equals (StringResources.GetString5 ())) {
				this.sourceIndex++;
				PlayCurrentLine ();
				return;
			}
			bool flag = false;
			if (a == null || a == StringResources.GetString5 ()) {
				flag = true;
			}
			int[][][] array = null;
			string[][][] array2 = null;
			string[][][] array3 = null;
			try {
				string[] array4 = a.Split (new char[] {
					'*'
				});
				if (array4.Length == 0 || array4.Length == 1) {
					flag = true;
				}
				// Each outer array has two slots, but only the one at setting 4 is filled.
				array = new int[2][][];
				array2 = new string[2][][];
				array3 = new string[2][][];
				array[OptionsScreen.GetInstance ().settings[4]] = new int[array4.Length - 1][];
				array2[OptionsScreen.GetInstance ().settings[4]] = new string[array4.Length - 1][];
				array3[OptionsScreen.GetInstance ().settings[4]] = new string[array4.Length - 1][];
				for (int i = 1; i < array4.Length; i++) {
					string[] array5 = array4[i].Split (new char[] {
						'\n'
					});
					array3[OptionsScreen.GetInstance ().settings[4]][i - 1] = new string[array5.Length - 1];
					array2[OptionsScreen.GetInstance ().settings[4]][i - 1] = new string[array5.Length - 2];
					array[OptionsScreen.GetInstance ().settings[4]][i - 1] = new int[array5.Length - 2];
					array3[OptionsScreen.GetInstance ().settings[4]][i - 1][0] = array5[0];
					for (int j = 1; j < array5.Length - 1; j++) {
						string[] array6 = array5[j].Split (new char[] {
							':'
						});
						array3[OptionsScreen.GetInstance ().settings[4]][i - 1][j] = array6[0];
						array2[OptionsScreen.GetInstance ().settings[4]][i - 1][j - 1] = array6[1];
						array6[2] = array6[2].Substring (0, array6[2].Length - 1);
						array[OptionsScreen.GetInstance ().settings[4]][i - 1][j - 1] = int.Parse (array6[2]);
					}
				}
			} catch (Exception) {
				flag = true;
			}
			if (flag) {
				this.sourceIndex++;
				PlayCurrentLine ();
				return;
			}
			// Only a full parse replaces all three shared tables together. After that, the
			// name-input flow connects to the server instead of re-showing this list.
			GameBootstrap.CommandNames = array2;
			GameBootstrap.CommandArgs = array;
			GameBootstrap.ResourceTable = array3;
			ItemCatalog.gdr ();
			GameScreen.CloseOverlays ();
			if (LoginScreen.needsNameInput) {
				LoginScreen.needsNameInput = false;
				LoginScreen.GetInstance ().ConnectToServer ();
				return;
			}
			ComputeLayout ();
			Show ();
		}
		
		
		/// <summary>
		/// Receives the text typed in the touch keyboard opened by key code 4. Text equal to
		/// StringResources.GetString5() is ignored; anything else is shown as a notice on the login
		/// screen.
		/// </summary>
		private class SelectionHandler : IMessageSink
		{
			public void Invoke (string a)
			{
				GameScreen.ModalScreen.GetText ();
				if (a.Equals (StringResources.GetString5 ())) {
					return;
				}
				LoginScreen.GetInstance ().ShowNotice (a);
			}
		}
	}
}
