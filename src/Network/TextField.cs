/*
 * Edits one string with a caret, a horizontal scroll and optional masking, kept in step with the
 * platform touch keyboard. The static FocusedField marks the single field that receives input
 * across all instances, and SetFocusAndShowKeyboard opens or rebinds TouchKeyboard for it. Text
 * changes arrive through HandleKey, Update's polling of the keyboard text, and KeyboardCallback.
 * HandleKey inserts characters, deletes, moves the caret or cycles keypad letters through the key
 * maps, and each edit refreshes maskedText and ScrollOffset. Update also runs per-frame timers and
 * touch handling: a tap focuses the field, and a tap on its right-hand button clears it.
 */
using App.Core;
using App.Localization;
using Core;

namespace Network
{
	public class TextField
	{
		public string FieldId;

		/// <summary>
		/// Shared by every instance; only the field stored here counts as focused.
		/// </summary>
		public static TextField FocusedField;
		/// <summary>
		/// Key codes that HandleKey compares for caret left, caret right and delete.
		/// </summary>
		public const sbyte KeyLeft = 14;

		public const sbyte KeyRight = 15;
		public const sbyte KeyDelete = 19;
		public bool AllowLowercase = true;

		public bool AllowUppercase = true;

		public bool AllowSymbols = true;

		public int PosX;

		public int PosY;

		public int ScreenY;
		public int SavedY;
		public int Width;
		public int Height;

		private bool focusPending;

		public bool MoveLocked;
		public static int CycleSpeedIndex = 1;
		/// <summary>
		/// Multi-tap delays in frames, chosen by CycleSpeedIndex; the default index 1 gives 14.
		/// </summary>
		public static int[] CycleDelays = new int[] { 18, 14, 11, 9, 6, 4, 2 };
		public static int LineHeight = 0;
		public const int FieldModeText = 1;
		public const int RepeatDelay = 5;
		public static int DefaultTick = 5;
		public const int DefaultSpacing = 10;
		public const int ModeNormal = 0;
		public const int ModeNumeric = 1;
		public const int ModeAlpha = 2;
		public const int ModeSymbol = 3;

		public bool ValidateChars;

		public bool ShowCaret;
		public static string[] Labels = new string[] { StringResources.owe(), StringResources.owf(), StringResources.owg(), StringResources.owh() };

		public IResettable OnChanged;
		/// <summary>
		/// Keypad letter groups indexed by key code minus 48, with twelve entries for codes 48 to
		/// 59. alphaKeyMap replaces this map in modes 2 and 3.
		/// </summary>
		private static string[] tapKeyMap = new string[] { StringResources.owi(), StringResources.owj(), StringResources.owk(), StringResources.owl(), StringResources.owm(), StringResources.own(), StringResources.owo(), StringResources.owp(), StringResources.owq(), StringResources.owr(), StringResources.GetString66(), StringResources.ovc() };
		private static string[] alphaKeyMap = new string[] { StringResources.GetString58(), StringResources.GetString281(), StringResources.ows(), StringResources.owt(), StringResources.owm(), StringResources.own(), StringResources.owu(), StringResources.owp(), StringResources.owv(), StringResources.owr(), StringResources.GetString58(), StringResources.GetString58() };
		private static string[] extendedKeyMap = new string[] { StringResources.owi(), StringResources.oww(), StringResources.owx(), StringResources.owy(), StringResources.owz(), StringResources.oxa(), StringResources.oxb(), StringResources.oxc(), StringResources.oxd(), StringResources.oxe(), StringResources.GetString58(), StringResources.GetString58(), StringResources.oxf(), StringResources.oxg(), StringResources.oxh(), StringResources.oxi(), StringResources.oxj() };
		private string text = StringResources.GetString5();

		private string maskedText = StringResources.GetString5();
		public string DisplayText = StringResources.GetString5();

		public int CaretIndex;

		public int FrameCounter;

		/// <summary>
		/// Limit checked by InsertCharacter, CycleKeyCharacter and Update's keyboard poll; SetText
		/// does not apply it.
		/// </summary>
		private int maxLength = 40;

		/// <summary>
		/// Pixel shift applied to the text. UpdateScrollOffset keeps it between 0 and minus the
		/// text's overflow.
		/// </summary>
		public int ScrollOffset;
		/// <summary>
		/// The sentinel -1984 means there is no previous keypad key, so the next press starts a new
		/// character instead of cycling the last one.
		/// </summary>
		private static int lastKey = -1984;
		public int CycleTimer;

		private int tapIndex;

		public int CaretBlink = 10;

		public int Mode = TouchKeyboard.SingleLineMode;
		public static bool KeyRepeatEnabled = true;

		public static int TapCounter;
		public const sbyte KindNone = 0;
		public const sbyte KindDigits = 1;
		public const sbyte KindLetters = 2;
		public const sbyte KindSymbols = 3;

		/// <summary>
		/// Case mode shared by all fields: 0 lower, 1 and 2 upper, 3 the last character of the
		/// key's group.
		/// </summary>
		public static int ShiftState = 0;

		public static int LastActivityTime;

		public static TileSheet PrimaryStyle;
		public static TileSheet BaseStyle;

		public string LabelText = StringResources.GetString5();

		public sbyte ButtonState;
		public static int KeyRepeatCode = 11;
		public static int SubmitKey;

		public static bool DebugMode = false;
		/// <summary>
		/// Position of the character CycleSpecialCharacter is cycling, or -1 when none. cycleBase
		/// and cycleStep locate its replacement in cycleChars.
		/// </summary>
		private int cyclePosition = -1;
		private int cycleBase;
		private int cycleStep;
		private long cycleTime;
		private static string cycleChars = StringResources.oxk();
		private string keyboardText = StringResources.GetString5();
		private bool reserved;

		public bool IsLocked;

		public bool IsEnabled = true;
		private bool touchStarted;

		public static int PendingEvent;

		public static int PendingCount;

		public Controller ActiveHandler;

		public static IResettable GlobalCallback;
		public DrawCommand Drawable;

		/// <summary>
		/// BaseStyle must be assigned before any field is built, because Height is twice its tile
		/// height. The field starts unfocused and refreshes the shared LineHeight.
		/// </summary>
		public TextField(string fieldId, BaseScreen handler, IResettable onChanged)
		{
			OnChanged = onChanged;
			FieldId = fieldId;
			ActiveHandler = handler;
			text = StringResources.GetString5();
			InitLineHeight();
			SetFocus(false);
			Height = BaseStyle.TileHeight * 2;
		}

		public static void ResetStaticState(int value)
		{
		}

		/// <summary>
		/// Clears the shift mode when the requested state differs from focusPending, resets the
		/// key-cycle sentinel, and takes or releases FocusedField. Releasing clears FocusedField
		/// only when this field holds it.
		/// </summary>
		public void SetFocus(bool focused)
		{
			if (focusPending != focused)
			{
				ShiftState = 0;
			}
			lastKey = -1984;
			LastActivityTime = (int)(System.DateTime.Now.Ticks / 1000);
			focusPending = false;
			if (focused)
			{
				FocusedField = this;
				return;
			}
			if (FocusedField == this)
			{
				FocusedField = null;
			}
		}

		/// <summary>
		/// Makes the same focus change as SetFocus. Then, on the main thread and only when the
		/// focused field's handler is the current scene, it opens a new keyboard for this field. In
		/// portrait with a keyboard already present, it reuses that keyboard instead, copying the
		/// text in and pointing MessageSink at this field.
		/// </summary>
		public void SetFocusAndShowKeyboard(bool focused)
		{
			if (focusPending != focused)
			{
				ShiftState = 0;
			}
			lastKey = -1984;
			LastActivityTime = (int)(System.DateTime.Now.Ticks / 1000);
			focusPending = false;
			if (focused)
			{
				FocusedField = this;
			}
			else if (FocusedField == this)
			{
				FocusedField = null;
			}
			if (System.Threading.Thread.CurrentThread.Name == Main.mainThreadName && FocusedField != null && GameScreen.CurrentScene == FocusedField.ActiveHandler)
			{
				if (UnityEngine.Screen.orientation != UnityEngine.ScreenOrientation.Portrait || TouchKeyboard.Keyboard == null)
				{
					bool isHud;
					if (!EventBus.gie)
					{
						isHud = ActiveHandler == App.Dialogs.Hud.jwj();
					}
					else
					{
						isHud = true;
					}
					TouchKeyboard.Open(FieldId, Mode, text, new TextField.KeyboardCallback(this), false);
					TouchKeyboard.Keyboard.text = text;
					return;
				}
				else
				{
					TouchKeyboard.Keyboard.text = text;
					TouchKeyboard.MessageSink = new TextField.KeyboardCallback(this);
				}
			}
		}

		private void InitLineHeight()
		{
			LineHeight = Fonts.BodyFont.GetLineHeight() + 1;
		}

		/// <summary>
		/// Acts only while the system keyboard is visible: it clears the touch flags and forgets
		/// the keyboard object.
		/// </summary>
		public static void HideKeyboardIfVisible()
		{
			if (UnityEngine.TouchScreenKeyboard.visible)
			{
				GameScreen.IsDragging = false;
				GameScreen.IsTitleShown = false;
				TouchKeyboard.Keyboard = null;
			}
		}

		/// <summary>
		/// Removes the character left of the caret, so "abc" with caret 2 becomes "ac" with caret
		/// 1; nothing happens at caret 0. The keyboard copy is updated so Update's poll finds no
		/// difference.
		/// </summary>
		public void DeleteCharacter()
		{
			if (CaretIndex > 0 && text.Length > 0)
			{
				text = text.Substring(0, CaretIndex - 1) + text.Substring(CaretIndex);
				CaretIndex--;
				UpdateScrollOffset(0);
				UpdateMaskedText();
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = text;
				}
			}
		}

		/// <summary>
		/// Direction -1 or 1 nudges the offset by one character width when the caret is within 15
		/// pixels of the left edge or past Width - 25. Direction 0 places the caret at Width - 32.
		/// The clamp then turns any positive offset into 0, so short text stays left-aligned, and
		/// limits a negative one to the text's overflow past Width - 32. With Width 200 and the
		/// caret at 250 pixels, direction 0 gives -82, drawing the caret at 168; a 300-pixel text
		/// allows at most -132.
		/// </summary>
		public void UpdateScrollOffset(int direction)
		{
			if (Mode == TouchKeyboard.MultilineMode)
			{
				DisplayText = maskedText;
			}
			else
			{
				DisplayText = text;
			}
			int caretX = Fonts.BodyFont.MeasureWidth(DisplayText.Substring(0, CaretIndex));
			if (direction == -1)
			{
				if (caretX + ScrollOffset < 15 && CaretIndex > 0 && CaretIndex < DisplayText.Length)
				{
					ScrollOffset += Fonts.BodyFont.MeasureWidth(DisplayText.Substring(CaretIndex, 1));
				}
			}
			else if (direction == 1)
			{
				if (caretX + ScrollOffset > Width - 25 && CaretIndex < DisplayText.Length && CaretIndex > 0)
				{
					ScrollOffset -= Fonts.BodyFont.MeasureWidth(DisplayText.Substring(CaretIndex - 1, 1));
				}
			}
			else
			{
				ScrollOffset = -(caretX - (Width - 12 - 20));
			}
			if (ScrollOffset > 0)
			{
				ScrollOffset = 0;
				return;
			}
			if (ScrollOffset < 0)
			{
				int overflow = Fonts.BodyFont.MeasureWidth(DisplayText) - (Width - 12 - 20);
				if (ScrollOffset < -overflow)
				{
					ScrollOffset = -overflow;
				}
			}
		}

		/// <summary>
		/// Repeating the previous key advances through that key's group and overwrites the
		/// character left of the caret. A different key inserts its group's first character at the
		/// caret and moves the caret right, as long as the text is below maxLength. Both paths
		/// reset CycleTimer, and UpdateMaskedText shows the new character unmasked while that timer
		/// is above zero.
		/// </summary>
		private void CycleKeyCharacter(int key)
		{
			string[] keyMap = null;
			if (Mode == 2 || Mode == 3)
			{
				keyMap = alphaKeyMap;
			}
			else
			{
				keyMap = tapKeyMap;
			}
			if (key == lastKey)
			{
				// Key 50 indexes group 2; pressing it repeatedly steps tapIndex 1, 2 and so on,
				// wrapping at the group's length.
				tapIndex = (tapIndex + 1) % keyMap[key - 48].Length;
				char cycled = keyMap[key - 48][tapIndex];
				if (ShiftState == 0)
				{
					cycled = char.ToLower(cycled);
				}
				else if (ShiftState == 1)
				{
					cycled = char.ToUpper(cycled);
				}
				else if (ShiftState == 2)
				{
					cycled = char.ToUpper(cycled);
				}
				else
				{
					cycled = keyMap[key - 48][keyMap[key - 48].Length - 1];
				}
				string replaced = text.Substring(0, CaretIndex - 1) + cycled;
				if (CaretIndex < text.Length)
				{
					replaced += text.Substring(CaretIndex, text.Length - CaretIndex);
				}
				text = replaced;
				CycleTimer = CycleDelays[CycleSpeedIndex];
				UpdateMaskedText();
			}
			else if (text.Length < maxLength)
			{
				// A shift mode of 1 reverts to 0 when a new key starts after an earlier one.
				if (ShiftState == 1 && lastKey != -1984)
				{
					ShiftState = 0;
				}
				tapIndex = 0;
				char first = keyMap[key - 48][tapIndex];
				if (ShiftState == 0)
				{
					first = char.ToLower(first);
				}
				else if (ShiftState == 1)
				{
					first = char.ToUpper(first);
				}
				else if (ShiftState == 2)
				{
					first = char.ToUpper(first);
				}
				else
				{
					first = keyMap[key - 48][keyMap[key - 48].Length - 1];
				}
				string inserted = text.Substring(0, CaretIndex) + first;
				if (CaretIndex < text.Length)
				{
					inserted += text.Substring(CaretIndex, text.Length - CaretIndex);
				}
				text = inserted;
				CycleTimer = CycleDelays[CycleSpeedIndex];
				CaretIndex++;
				UpdateMaskedText();
				UpdateScrollOffset(0);
			}
			lastKey = key;
		}

		private void InsertCharacter(int key)
		{
			// In modes 2 and 3 only ASCII digits and letters (48-57, 65-90, 97-122) are accepted,
			// and other codes are dropped silently. The character goes at the caret, not at the
			// end.
			if (Mode == 2 || Mode == 3)
			{
				if (key < 48 || key > 57)
				{
					if (key < 65 || key > 90)
					{
						if (key < 97 || key > 122)
						{
							return;
						}
					}
				}
			}
			if (text.Length < maxLength)
			{
				string inserted = text.Substring(0, CaretIndex) + (char)key;
				if (CaretIndex < text.Length)
				{
					inserted += text.Substring(CaretIndex, text.Length - CaretIndex);
				}
				text = inserted;
				CaretIndex++;
				UpdateMaskedText();
				UpdateScrollOffset(0);
			}
		}

		/// <summary>
		/// Cycles ShiftState 0, 1, 2, 3, 0 and sets lastKey to KeyRepeatCode, so the next keypad
		/// press is not treated as a repeat.
		/// </summary>
		public static void AdvanceCaseMode()
		{
			ShiftState++;
			if (ShiftState > 3)
			{
				ShiftState = 0;
			}
			lastKey = KeyRepeatCode;
			LastActivityTime = System.Environment.TickCount / 1000;
		}

		public bool HandleKey(int key)
		{
			// Codes 8, -8 and 204 delete and return true.
			if (key == 8 || key == -8 || key == 204)
			{
				DeleteCharacter();
				return true;
			}
			// While KeyRepeatEnabled (true by default), any code of 32 or above is inserted
			// literally and returns false, so the keypad logic below only sees lower codes.
			if (KeyRepeatEnabled && key >= 32)
			{
				InsertCharacter(key);
				return false;
			}
			if (key == SubmitKey && Mode == 0)
			{
				CycleSpecialCharacter();
				return false;
			}
			// * and # map to 58 and 59, the last two key-map groups.
			if (key == 42)
			{
				key = 58;
			}
			if (key == 35)
			{
				key = 59;
			}
			if (key >= 48 && key <= 59)
			{
				// Mode 1 inserts the digit itself; modes 0, 2 and 3 use multi-tap.
				if (Mode == 0 || Mode == 2 || Mode == 3)
				{
					CycleKeyCharacter(key);
				}
				else if (Mode == 1)
				{
					InsertCharacter(key);
					CycleTimer = 1;
				}
			}
			else
			{
				// Any other key ends a multi-tap sequence. Caret moves return false only when the
				// caret actually moved, and unrecognised keys are stored in lastKey and return
				// true.
				tapIndex = 0;
				lastKey = -1984;
				if (key == 14 && !MoveLocked)
				{
					if (CaretIndex > 0)
					{
						CaretIndex--;
						UpdateScrollOffset(0);
						CaretBlink = 10;
						return false;
					}
				}
				else if (key == 15 && !MoveLocked)
				{
					if (CaretIndex < text.Length)
					{
						CaretIndex++;
						UpdateScrollOffset(0);
						CaretBlink = 10;
						return false;
					}
				}
				else
				{
					if (key == 19)
					{
						DeleteCharacter();
						return false;
					}
					lastKey = key;
				}
			}
			return true;
		}

		/// <summary>
		/// The first call finds the nearest character before the caret that appears in cycleChars
		/// and remembers it without changing the text. Later calls step through the six-character
		/// group containing it: with cycleBase 8 the group starts at 6, steps 1 to 5 give indexes
		/// 9, 10, 11, 6 and 7, and step 0 gives 8 again. Update ends the sequence once more than 5
		/// tenths of a second pass after the last call.
		/// </summary>
		private void CycleSpecialCharacter()
		{
			cycleTime = System.Environment.TickCount / 100;
			int position;
			char current;
			int index;
			char candidate;
			if (cyclePosition == -1)
			{
				for (position = CaretIndex; position > 0; position--)
				{
					current = text[position - 1];
					for (index = 0; index < cycleChars.Length; index++)
					{
						candidate = cycleChars[index];
						if (current == candidate)
						{
							cycleBase = index;
							cycleStep = 0;
							cyclePosition = position - 1;
							return;
						}
					}
				}
				cyclePosition = -1;
				return;
			}
			cycleStep++;
			if (cycleStep >= 6)
			{
				cycleStep = 0;
			}
			string head = text.Substring(0, cyclePosition);
			string tail = text.Substring(cyclePosition + 1);
			string replacement = cycleChars.Substring(cycleBase - cycleBase % 6 + (cycleBase % 6 + cycleStep) % 6, 1);
			text = head + replacement + tail;
		}

		public void Draw(GuiPainter painter)
		{
			bool focused = IsFocused();
			if (Mode == TouchKeyboard.MultilineMode)
			{
				DisplayText = maskedText;
			}
			else
			{
				if (!AllowLowercase)
				{
					text = text.ToLower();
				}
				DisplayText = text;
			}
			// The clip covers the full view plus 20 pixels, so the card may extend to the right.
			painter.SetClip(0, 0, GameScreen.ScreenWidth + 20, GameScreen.ViewHeight);
			if (FocusedField != null)
			{
				// While the focused field has id Text129, the field is lifted to sit just above
				// the keyboard at nearly full width, with the keyboard's pixel height converted
				// into screen units. If that position falls within gio().gid.Height of the bottom,
				// PosY and SavedY are used as position and width instead.
				if (FocusedField.FieldId == StringTable.Text129)
				{
					ScreenY = GameScreen.ScreenHeight - TouchKeyboard.GetKeyboardHeight() / (UnityEngine.Screen.height / GameScreen.ScreenHeight) - Height / 2;
					Width = GameScreen.ScreenWidth - 10;
					if (ScreenY >= GameScreen.ScreenHeight - EventBus.gio().gid.Height)
					{
						ScreenY = PosY;
						Width = SavedY;
						TouchKeyboard.TickTimer(1f);
					}
					GameScreen.Backdrop.DrawPlayerCard(painter, PosX, FocusedField.ScreenY, Width, Height, this, focused, ButtonState, ShowCaret);
					return;
				}
				GameScreen.Backdrop.DrawPlayerCard(painter, PosX, PosY, Width, Height, this, focused, ButtonState, ShowCaret);
			}
			else
			{
				GameScreen.Backdrop.DrawPlayerCard(painter, PosX, PosY, Width, Height, this, focused, ButtonState, ShowCaret);
			}
		}

		public bool IsFocused()
		{
			if (FocusedField == this)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// In MultilineMode the masked copy has one GetString66 per character. While CycleTimer is
		/// above zero, the character left of the caret is shown as typed. Other modes leave
		/// maskedText untouched.
		/// </summary>
		private void UpdateMaskedText()
		{
			if (Mode == TouchKeyboard.MultilineMode)
			{
				maskedText = StringResources.GetString5();
				for (int i = 0; i < text.Length; i++)
				{
					maskedText += StringResources.GetString66();
				}
				if (CycleTimer > 0 && CaretIndex > 0)
				{
					maskedText = maskedText.Substring(0, CaretIndex - 1) + text[CaretIndex - 1] + maskedText.Substring(CaretIndex, maskedText.Length - CaretIndex);
				}
			}
		}

		public void Update()
		{
			// A longer keyboard text is rejected, by writing the field's text back, when
			// ValidateChars is set and its last character is not an ASCII letter or digit, or when
			// it exceeds maxLength. Shorter or equal-length text is taken as is, and only the
			// final character is checked.
			if (TouchKeyboard.Keyboard != null && TouchKeyboard.Keyboard.active && FocusedField == this && TouchKeyboard.Keyboard.text != text)
			{
				keyboardText = TouchKeyboard.Keyboard.text;
				if (keyboardText.Length > text.Length)
				{
					int lastChar = keyboardText.Substring(keyboardText.Length - 1).ToCharArray()[0];
					if (ValidateChars && (lastChar < 48 || lastChar > 57) && (lastChar < 65 || lastChar > 90) && (lastChar < 97 || lastChar > 122))
					{
						TouchKeyboard.Keyboard.text = text;
					}
					else if (keyboardText.Length > maxLength)
					{
						TouchKeyboard.Keyboard.text = text;
					}
					else
					{
						SetText(TouchKeyboard.Keyboard.text);
					}
				}
				else
				{
					SetText(TouchKeyboard.Keyboard.text);
				}
			}
			FrameCounter++;
			if (CaretBlink > 0)
			{
				CaretBlink--;
			}
			// Touches are handled only when there is no modal and no overlay, or when the modal is
			// GameScreen.ModalScreen.
			if (GameScreen.ActiveModal == null && GameScreen.OverlayScreen == null)
			{
				HandleTouch();
			}
			else if (GameScreen.ActiveModal == GameScreen.ModalScreen)
			{
				HandleTouch();
			}
			if (cyclePosition != -1 && System.Environment.TickCount / 100 - cycleTime > 5L)
			{
				cyclePosition = -1;
			}
		}

		public void HandleTouch()
		{
			// A touch that starts inside the field is claimed. If this field is focused and the
			// touch is on the 24-pixel strip at its right end, ButtonState marks that button as
			// pressed, and leaving the strip while holding unpresses it.
			if (GameScreen.IsTouchBegan)
			{
				if (GameScreen.PointInRectInt(PosX, PosY + 1, Width, Height - 2))
				{
					touchStarted = true;
					GameScreen.IsTouchBegan = false;
				}
				if (FocusedField == this && GameScreen.PointInRectInt(PosX + Width - 22, PosY + 1, 24, Height - 2))
				{
					ButtonState = 1;
					touchStarted = true;
					GameScreen.IsTouchBegan = false;
				}
			}
			if (touchStarted)
			{
				if (GameScreen.IsTouchActive)
				{
					if (!GameScreen.PointInRectInt(PosX + Width - 22, PosY + 1, 24, Height - 2))
					{
						ButtonState = 0;
					}
				}
				// On IsDragging, a pressed button clears the text. Otherwise, a release inside the
				// field focuses it and opens the keyboard if the field is unfocused or has no
				// active keyboard, and closes the keyboard if one is already open.
				if (GameScreen.IsDragging)
				{
					touchStarted = false;
					if (ButtonState == 1)
					{
						GameScreen.IsDragging = false;
						ButtonState = 0;
						SetText(StringResources.GetString5());
						if (FocusedField == this && TouchKeyboard.Keyboard != null)
						{
							TouchKeyboard.Keyboard.text = StringResources.GetString5();
							return;
						}
					}
					else
					{
						if (GameScreen.PointInRectInt(PosX, PosY + 1, Width, Height - 2))
						{
							GameScreen.IsDragging = false;
							if (FocusedField != this || TouchKeyboard.Keyboard == null)
							{
								this.SetFocusAndShowKeyboard(true);
								return;
							}
							else if (TouchKeyboard.Keyboard != null && !TouchKeyboard.Keyboard.active)
							{
								SetFocusAndShowKeyboard(true);
								return;
							}
							TouchKeyboard.Close();
						}
					}
				}
			}
		}

		public string GetText()
		{
			return text;
		}

		/// <summary>
		/// Null is ignored. The method resets multi-tap state, filters the value through
		/// StripInvalidCharacters, copies the result to the keyboard only on the main thread, and
		/// puts the caret at the end.
		/// </summary>
		public void SetText(string value)
		{
			if (value == null)
			{
				return;
			}
			lastKey = -1984;
			CycleTimer = 0;
			tapIndex = 0;
			value = StripInvalidCharacters(value);
			text = value;
			if (System.Threading.Thread.CurrentThread.Name == Main.mainThreadName && TouchKeyboard.Keyboard != null)
			{
				TouchKeyboard.Keyboard.text = value;
			}
			DisplayText = value;
			UpdateMaskedText();
			CaretIndex = value.Length;
			UpdateScrollOffset(0);
		}

		private string StripInvalidCharacters(string value)
		{
			// Replaces every match of the pattern from StringResources.owd with
			// StringResources.GetString5().
			string pattern = StringResources.owd();
			System.Text.StringBuilder builder = new System.Text.StringBuilder(value);
			return new System.Text.RegularExpressions.Regex(pattern).Replace(builder.ToString(), StringResources.GetString5());
		}

		/// <summary>
		/// Splits a code point of 65536 or more into UTF-16 high and low surrogates, returned as
		/// lowercase hex. For example, 0x1F600 gives offset 0xF600, high 0xD800 + 0x3D = "d83d" and
		/// low 0xDC00 + 0x200 = "de00".
		/// </summary>
		private string[] ToSurrogatePair(int codePoint)
		{
			int offset = codePoint - 65536;
			int high = 55296 + (offset >> 10);
			int low = 56320 + (offset & 1023);
			return new string[] { System.Convert.ToString(high, 16), System.Convert.ToString(low, 16) };
		}

		public void SetMaxLength(int length)
		{
			maxLength = length;
		}

		public void SetMode(int mode)
		{
			Mode = mode;
		}

		public void ResetFocusFlag(bool focused)
		{
			focusPending = false;
		}

		private class KeyboardCallback : IMessageSink
		{
			private TextField owner;

			public KeyboardCallback(TextField field)
			{
				owner = field;
			}

			/// <summary>
			/// Pushes keyboard text into the owner field, then runs OnChanged unless the current
			/// scene is Hud.jwj() or EventBus.gie is set.
			/// </summary>
			public void Invoke(string value)
			{
				owner.SetText(value);
				if (owner.OnChanged != null && GameScreen.CurrentScene != App.Dialogs.Hud.jwj() && !EventBus.gie)
				{
					owner.OnChanged.Execute();
				}
			}
		}
	}
}
