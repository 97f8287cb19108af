namespace Network
{
	using System;
	using System.Text;
	using Core;

	public class Network2
	{
		private static long timerStart;

		public static long mre()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static long CurrentTime()
		{
			return mre();
		}

		public static bool IsConnected()
		{
			return Main.sessionGame.IsConnected() && Main.sessionData.IsConnected();
		}

		public static void mrb(GuiPainter canvas)
		{
			if (Main.listOutStr == null || Fonts.Default == null)
			{
				return;
			}
			for (int i = 0; i < Main.listOutStr.GetCount(); i++)
			{
				Fonts.Default.DrawText(canvas, ((ChatLine)Main.listOutStr.GetAt(i)).Text, 5f, (float)(5 + i * Fonts.Default.GetLineHeight()), 0);
			}
		}

		public static bool mrc(string message)
		{
			return GameScreen.ActiveModal != null && GameScreen.ActiveModal == GameScreen.MessageBox && GameScreen.MessageBox.ContainsText(message);
		}

		public static string mrg(string key)
		{
			sbyte[] data = PrefsStorage.Load(key);
			if (data == null)
			{
				return null;
			}
			return Encoding.UTF8.GetString(ByteConverter.ToBytes(data));
		}

		public static void EndRequest()
		{
			GameScreen.CloseOverlays();
		}

		public static void EndUpdate()
		{
			GameScreen.CloseWaitBox();
		}

		public static void ResetTimer()
		{
			timerStart = mre();
		}

		public static void DrawStatus(GuiPainter painter)
		{
			if (timerStart <= 0L || Fonts.Default == null)
			{
				return;
			}
			long seconds = (mre() - timerStart) / 1000L;
			Fonts.Default.DrawText(painter, seconds / 60L + ":" + (seconds % 60L).ToString("00"), (float)(GameScreen.ScreenWidth - 5), 5f, 1);
		}
	}
}
