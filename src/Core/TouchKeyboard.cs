/*
 * Opens the on-screen keyboard and polls it each frame from Tick; once the user finishes, the text
 * goes to the IMessageSink given to Open. Tick may also replace a dismissed keyboard in portrait
 * and pass text that differs from a resource string to App.Core.EventBus.gio(). TickTimer checks
 * for completion once per delay, so Close and the sink run in that order.
 */
using System;
using App.Localization;
using UnityEngine;
namespace Core
{
	public class TouchKeyboard
	{
		public static void Open(string placeholder, int mode, string text, IMessageSink sink, bool hideInput)
		{
			TouchKeyboard.MessageSink = sink;
			TouchKeyboard.KeyboardMode = mode;
			TouchKeyboard.HideInput = hideInput;
			TouchScreenKeyboardType type;
			// Modes other than 0 and 2 get a number pad; mode 2 opens with the secure flag set,
			// which masks the typed text.
			if (mode != 0 && mode != 2)
			{
				type = TouchScreenKeyboardType.NumberPad;
			}
			else
			{
				type = TouchScreenKeyboardType.ASCIICapable;
			}
			// With a sink but no focused text field, the static hideInput setting is left as it
			// was.
			if (sink == null)
			{
				TouchScreenKeyboard.hideInput = false;
			}
			else if (Network.TextField.FocusedField != null)
			{
				if (Network.TextField.FocusedField.FieldId.Contains(Network.StringTable.Text129))
				{
					TouchScreenKeyboard.hideInput = true;
				}
				else
				{
					TouchScreenKeyboard.hideInput = hideInput;
				}
			}
			TouchKeyboard.Keyboard = TouchScreenKeyboard.Open(text, type, false, false, mode == 2, false, placeholder);
			TouchKeyboard.IsReady = true;
			TouchKeyboard.isClosed = false;
		}
		public static void Tick()
		{
			if (TouchKeyboard.Keyboard == null)
			{
				return;
			}
			if (GameScreen.CurrentScene != App.Dialogs.Hud.jug && !App.Core.EventBus.gie && GameScreen.CanOpenShop() && !TouchKeyboard.Keyboard.text.Equals(StringResources.GetString5()))
			{
				App.Core.EventBus.gio().Open(TouchKeyboard.Keyboard.text);
			}
			// In portrait, a keyboard that went inactive is replaced by a new empty ASCII one with
			// hidden input, and IsReady stays false until Open or Close.
			if (TouchKeyboard.Keyboard != null && !TouchKeyboard.Keyboard.active && Screen.orientation == ScreenOrientation.Portrait)
			{
				TouchKeyboard.IsReady = false;
				TouchKeyboard.Keyboard.active = true;
				TouchScreenKeyboard.hideInput = true;
				TouchScreenKeyboardType type = TouchScreenKeyboardType.ASCIICapable;
				TouchKeyboard.Keyboard = TouchScreenKeyboard.Open(StringResources.GetString5(), type, false, false, false, false, StringResources.GetString5());
			}
			TouchKeyboard.TickTimer(1f);
		}
		public static void TickTimer(float delay)
		{
			if (TouchKeyboard.isClosed)
			{
				TouchKeyboard.timer = 0f;
				TouchKeyboard.timerRunning = false;
				return;
			}
			// The countdown starts at delay seconds and restarts after each check. With delay 1 at
			// 60 frames per second, done is tested roughly every 60 frames.
			if (!TouchKeyboard.timerRunning)
			{
				TouchKeyboard.timerRunning = true;
				TouchKeyboard.timer = delay;
			}
			TouchKeyboard.timer -= Time.deltaTime;
			if (TouchKeyboard.timer <= 0f && TouchKeyboard.timerRunning)
			{
				TouchKeyboard.timerRunning = false;
				if (TouchKeyboard.Keyboard.done)
				{
					// the text typed goes to whoever opened the keyboard for it
					string text = TouchKeyboard.Keyboard.text;
					IMessageSink sink = TouchKeyboard.MessageSink;
					// The sink is cleared and the keyboard closed before invoking, so a sink that
					// reopens the keyboard keeps its new sink and open state.
					TouchKeyboard.MessageSink = null;
					TouchKeyboard.Close();
					if (sink != null)
					{
						sink.Invoke(text);
					}
				}
			}
		}
		public static void Close()
		{
			if (TouchKeyboard.Keyboard != null)
			{
				TouchKeyboard.Keyboard.active = false;
				TouchKeyboard.Keyboard = null;
			}
			TouchKeyboard.IsReady = true;
			GameScreen.IsDebugMode = false;
			TouchKeyboard.isClosed = true;
		}
		/// <summary>
		/// Android only: asks the Java side, through resource-named classes and methods, to fill a
		/// new object, then subtracts the integer it reports from Screen.height.
		/// </summary>
		public static int GetKeyboardHeight()
		{
			int height;
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(StringResources.GetString59()))
			{
				AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>(StringResources.GetString60()).Get<AndroidJavaObject>(StringResources.GetString61()).Call<AndroidJavaObject>(StringResources.GetString62(), new object[0]);
				using (AndroidJavaObject androidJavaObject2 = new AndroidJavaObject(StringResources.GetString63(), new object[0]))
				{
					androidJavaObject.Call(StringResources.GetString64(), new object[]
					{
						androidJavaObject2
					});
					height = Screen.height;
					height -= androidJavaObject2.Call<int>(StringResources.GetString65(), new object[0]);
				}
			}
			return height;
		}
		public static TouchScreenKeyboard Keyboard;
		public static IMessageSink MessageSink;
		public static int KeyboardMode;
		public static int SingleLineMode = 0;
		public static int NumericMode = 1;
		public static int MultilineMode = 2;
		public static bool IsReady = false;
		public static bool HideInput = false;
		private static bool isClosed = true;
		private static float timer = 0f;
		private static bool timerRunning = false;
	}
}
