/*
 * Stores sbyte arrays in PlayerPrefs as hexadecimal strings. Callers on the main thread save or
 * load at once. Other threads post a request in the public Pending fields and poll, 500 times at 5
 * ms each, until ProcessPending on the main thread clears PendingOp. At most one request is
 * outstanding, and a competing one is logged and dropped.
 */
using System;
using System.Threading;
using App.Localization;
using UnityEngine;
namespace Core
{
	public class PrefsStorage
	{
		public static void Save(string key, sbyte[] data)
		{
			if (Thread.CurrentThread.Name == Main.mainThreadName)
			{
				PrefsStorage.SaveNow(key, data);
				return;
			}
			PrefsStorage.QueueSave(key, data);
		}
		public static sbyte[] Load(string key)
		{
			if (Thread.CurrentThread.Name == Main.mainThreadName)
			{
				return PrefsStorage.LoadNow(key);
			}
			return PrefsStorage.QueueLoad(key);
		}
		/// <summary>
		/// Falls back to Logger.Exists only when PlayerPrefs lacks the key.
		/// </summary>
		public static bool HasKey(string key)
		{
			bool flag = PlayerPrefs.HasKey(key);
			if (!flag)
			{
				flag = Logger.Exists(key, true);
			}
			return flag;
		}
		private static void QueueSave(string key, sbyte[] data)
		{
			if (PrefsStorage.PendingOp != 0)
			{
				Debug.LogError(StringResources.GetString43() + key + StringResources.GetString44() + PrefsStorage.PendingKey);
				return;
			}
			PrefsStorage.PendingKey = key;
			PrefsStorage.PendingData = data;
			PrefsStorage.PendingOp = 2;
			int i;
			for (i = 0; i < 500; i++)
			{
				Thread.Sleep(5);
				if (PrefsStorage.PendingOp == 0)
				{
					break;
				}
			}
			if (i == 500)
			{
				Debug.LogError(StringResources.GetString45() + key);
			}
		}
		private static sbyte[] QueueLoad(string key)
		{
			if (PrefsStorage.PendingOp != 0)
			{
				Debug.LogError(StringResources.GetString46() + key + StringResources.GetString47() + PrefsStorage.PendingKey);
				return null;
			}
			PrefsStorage.PendingKey = key;
			PrefsStorage.PendingData = null;
			PrefsStorage.PendingOp = 3;
			int i;
			for (i = 0; i < 500; i++)
			{
				Thread.Sleep(5);
				if (PrefsStorage.PendingOp == 0)
				{
					break;
				}
			}
			if (i == 500)
			{
				Debug.LogError(StringResources.GetString48() + key);
			}
			// Holds the data ProcessPending loaded; PendingData is cleared before posting, so a
			// load that never ran returns null.
			return PrefsStorage.PendingData;
		}
		/// <summary>
		/// Codes are 0 idle, 1 running, 2 save and 3 load. The save branch returns, so each call
		/// serves one request.
		/// </summary>
		public static void ProcessPending()
		{
			if (PrefsStorage.PendingOp == 2)
			{
				PrefsStorage.PendingOp = 1;
				PrefsStorage.SaveNow(PrefsStorage.PendingKey, PrefsStorage.PendingData);
				PrefsStorage.PendingOp = 0;
				return;
			}
			if (PrefsStorage.PendingOp == 3)
			{
				PrefsStorage.PendingOp = 1;
				PrefsStorage.PendingData = PrefsStorage.LoadNow(PrefsStorage.PendingKey);
				PrefsStorage.PendingOp = 0;
			}
		}
		private static void SaveNow(string key, sbyte[] data)
		{
			string str = PrefsStorage.ToHex(ByteConverter.ToBytes(data));
			PlayerPrefs.SetString(key, str);
			// While Game.GameBootstrap.IsBusy, the raw bytes are also written through Logger under
			// a key built around the given one.
			if (Game.GameBootstrap.IsBusy)
			{
				Logger.SaveBytes(StringResources.GetString49() + key + StringResources.GetString50(), ByteConverter.ToBytes(data));
			}
		}
		private static sbyte[] LoadNow(string key)
		{
			string @string = PlayerPrefs.GetString(key);
			byte[] array2;
			try
			{
				array2 = PrefsStorage.FromHex(@string);
			}
			catch (Exception ex)
			{
				Debug.LogError(StringResources.GetString51() + ex.StackTrace);
				return null;
			}
			// A missing key reads back from PlayerPrefs as an empty string, which becomes an empty
			// array and is reported as null, the same as a parse failure.
			if (array2.Length == 0)
			{
				return null;
			}
			return ByteConverter.ToSbytes(array2);
		}
		public static void DeleteAll()
		{
			Debug.LogWarning(StringResources.GetString52());
			PlayerPrefs.DeleteAll();
			Network.ItemCatalog.Reset();
		}
		public static string ToHex(byte[] data)
		{
			return BitConverter.ToString(data).Replace(StringResources.GetString53(), StringResources.GetString5());
		}
		/// <summary>
		/// Reads two hex digits per byte, so "0AFF" gives {0x0A, 0xFF}. An odd length or a non-hex
		/// digit throws, which LoadNow catches.
		/// </summary>
		public static byte[] FromHex(string hex)
		{
			int length = hex.Length;
			byte[] array = new byte[length / 2];
			for (int i = 0; i < length; i += 2)
			{
				array[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}
			return array;
		}
		public static int PendingOp;
		public static sbyte[] PendingData;
		public static string PendingKey;
		private const int SleepMillis = 5;
		private const int MaxTries = 500;
	}
}
