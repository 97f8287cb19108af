/*
 * Wraps Unity console logging with a GameBootstrap.IsEnabled gate and a GameScreen.FrameCounter
 * prefix. It also reads and writes byte files in the persistent data folder, falling back to
 * Resources assets, and wraps text into Main.listOutStr as chat lines. Calls to methods marked
 * Conditional are removed unless UNITY_EDITOR or DEVELOPMENT_BUILD is defined. In other builds
 * LogDebug, LogInfo, LogError, LogException and both Forward methods therefore do nothing, while
 * LogWarning and the file helpers still run.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using Core;
using App.Localization;
using Game;
namespace Core
{
	public class Logger
	{
		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void LogDebug(string message)
		{
			if (GameBootstrap.IsEnabled)
			{
				Debug.Log(string.Concat(GameScreen.FrameCounter, StringResources.GetString86(), message));
			}
		}

		public static void Log(string message)
		{
			// Log is not conditional, but its call to LogDebug is removed in builds without either
			// symbol, so Log then prints nothing.
			LogDebug(message);
		}

		public static void LogWarning(string message)
		{
			if (GameBootstrap.IsEnabled)
			{
				// Not marked Conditional, so warnings reach the console in every build whenever
				// GameBootstrap.IsEnabled is true.
				Debug.LogWarning(string.Concat(GameScreen.FrameCounter, StringResources.GetString86(), message));
			}
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void LogInfo(string message)
		{
			if (GameBootstrap.IsEnabled)
			{
				Debug.Log(string.Concat(GameScreen.FrameCounter, StringResources.GetString86(), message));
			}
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(string message)
		{
			if (GameBootstrap.IsEnabled)
			{
				Debug.LogError(message);
			}
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void LogException(Exception exception)
		{
			if (GameBootstrap.IsEnabled)
			{
				Debug.LogError(exception.Message + StringResources.GetString81() + exception.StackTrace);
			}
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void LogExceptionContext(Exception exception, string context)
		{
		}

		public static void SaveBytes(string fileName, byte[] bytes)
		{
			string text = Path.Combine(Application.persistentDataPath, fileName);
			if (GameBootstrap.IsBusy)
			{
				// While GameBootstrap.IsBusy, the name gets one of two suffixes, chosen by whether
				// it contains StringResources.GetString87(), so the save goes to a different file;
				// File.WriteAllBytes overwrites any existing one.
				text = Path.Combine(Application.persistentDataPath, fileName + ((fileName.IndexOf(StringResources.GetString87()) != -1) ? StringResources.GetString5() : StringResources.GetString50()));
			}
			File.WriteAllBytes(text, bytes);
		}

		public static byte[] LoadBytes(string fileName, bool alternate = false)
		{
			string path = Path.Combine(Application.persistentDataPath, fileName);
			if (File.Exists(path))
			{
				// A file in persistentDataPath takes precedence over any bundled Resources asset.
				return File.ReadAllBytes(path);
			}
			string text = StringResources.GetString88() + ((!alternate) ? StringResources.GetString5() : StringResources.GetString49()) + fileName;
			TextAsset textAsset = (TextAsset)Resources.Load(text, typeof(TextAsset));
			// The second Resources path is tried only when the first asset is missing; if the
			// first asset exists but has no bytes, the method returns null without trying the
			// second.
			if (textAsset != null)
			{
				byte[] bytes = textAsset.bytes;
				if (bytes != null && bytes.Length != 0)
				{
					return bytes;
				}
			}
			else
			{
				text = StringResources.GetString88() + fileName;
				textAsset = (TextAsset)Resources.Load(text, typeof(TextAsset));
				if (textAsset != null)
				{
					byte[] bytes2 = textAsset.bytes;
					if (bytes2 != null && bytes2.Length != 0)
					{
						return bytes2;
					}
				}
			}
			return null;
		}

		public static bool Exists(string fileName, bool alternate = false)
		{
			if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
			{
				return true;
			}
			// Checks the persistent file and the first Resources path only, not the second path
			// that LoadBytes falls back to, so Exists can be false for a name LoadBytes can still
			// load.
			if (Resources.Load(StringResources.GetString88() + ((!alternate) ? StringResources.GetString5() : StringResources.GetString49()) + fileName, typeof(TextAsset)) != null)
			{
				return true;
			}
			return false;
		}

		public static void DeleteFile(string fileName)
		{
			string text = Path.Combine(Application.persistentDataPath, fileName);
			if (File.Exists(text))
			{
				File.Delete(text);
			}
		}

		public static ObjectList ReadLines(string resourcePath)
		{
			// Resources.Load returns null for a missing asset, so reading .bytes here throws
			// NullReferenceException instead of returning an empty list.
			StreamReader streamReader = new StreamReader(new MemoryStream(((TextAsset)Resources.Load(resourcePath)).bytes));
			ObjectList lines = new ObjectList();
			if (streamReader != null)
			{
				while (!streamReader.EndOfStream)
				{
					lines.Add(streamReader.ReadLine());
				}
			}
			return lines;
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void ForwardLog(string message)
		{
			// Nothing is added when Fonts.Default is unset or the message equals
			// StringResources.GetString5().
			if (Fonts.Default != null && !message.Equals(StringResources.GetString5()))
			{
				// The wrap width is two-thirds of ScreenWidth, and the integer division happens
				// first: a width of 1000 gives 333 * 2 = 666.
				ArrayList arrayList = new ArrayList(Fonts.Default.SplitLines(message, GameScreen.ScreenWidth / 3 * 2));
				String[] array = new String[arrayList.Count];
				for (int i = 0; i < arrayList.Count; i++)
				{
					array[i] = arrayList[i].ToString();
				}
				for (int j = 0; j < array.Length; j++)
				{
					Main.listOutStr.Add(new ChatLine(StringResources.GetString5(), array[j]));
				}
				// Only the oldest entry is removed per call, so a message that wraps into several
				// lines can leave the list above 20 entries.
				if (Main.listOutStr.GetCount() > 20)
				{
					Main.listOutStr.RemoveAt(0);
				}
			}
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		public static void ForwardException(Exception exception)
		{
			// The message and stack trace are joined with StringResources.GetString78() and
			// wrapped to the same width as in ForwardLog.
			ArrayList arrayList = new ArrayList(Fonts.Default.SplitLines(exception.Message + StringResources.GetString78() + exception.StackTrace, GameScreen.ScreenWidth / 3 * 2));
			String[] array = new String[arrayList.Count];
			for (int i = 0; i < arrayList.Count; i++)
			{
				array[i] = arrayList[i].ToString();
			}
			for (int j = 0; j < array.Length; j++)
			{
				Main.listOutStr.Add(new ChatLine(StringResources.GetString5(), array[j]));
			}
			if (Main.listOutStr.GetCount() > 20)
			{
				Main.listOutStr.RemoveAt(0);
			}
		}
	}
}
