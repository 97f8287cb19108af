/*
 * Calls functions of the native player linked through "__Internal" imports. Each wrapper skips the
 * native call in the macOS editor, or outside an iPhone player, and returns 0 or a resource string
 * instead. GetDeviceClass separately classifies the device from the platform and OS names.
 */
using System.Runtime.InteropServices;
using App.Localization;
using UnityEngine;
namespace Core
{
	public class NativePlatform
	{
		/// <summary>
		/// When the platform name's third character matches a resource string and the name is
		/// longer than six characters, returns 1 or 0 by the OS name's eleventh character, which
		/// must exist. Otherwise returns 0 only for one named platform whose ScreenScaler design
		/// area is under 786432, and -1 for all others. The design size stays 0 until
		/// ScreenScaler.Initialize runs.
		/// </summary>
		public static int GetDeviceClass()
		{
			string value = Application.platform.ToString();
			NativePlatform.PlatformName = value;
			if ((NativePlatform.PlatformName[2].ToString() ?? StringResources.GetString5()) == StringResources.GetString54() && NativePlatform.PlatformName.Length > 6)
			{
				NativePlatform.OsName = SystemInfo.operatingSystem.ToString();
				string text = NativePlatform.OsName[10].ToString() ?? StringResources.GetString5();
				if (text != StringResources.GetString55() && text != StringResources.GetString56())
				{
					return 0;
				}
				return 1;
			}
			else
			{
				if (!(NativePlatform.PlatformName == StringResources.GetString57()) || ScreenScaler.DesignWidth * ScreenScaler.DesignHeight >= 786432f)
				{
					return -1;
				}
				return 0;
			}
		}
		[DllImport("__Internal", EntryPoint = "_unpause")]
		private static extern int NativeUnpause();
		public static void NavigateBack()
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				NativePlatform.NativeBack();
			}
		}
		public static int QueryUnpause()
		{
			int num = 0;
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				num = NativePlatform.NativeUnpause();
			}
			return num;
		}
		public static int QueryRotation()
		{
			int result = 0;
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				result = NativePlatform.NativeCheckRotation();
			}
			return result;
		}
		public static int QueryProvider()
		{
			int result = 0;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				result = NativePlatform.NativeGetProvider();
			}
			return result;
		}
		public static string QueryAgent()
		{
			string result = StringResources.GetString58();
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				result = NativePlatform.NativeGetAgent();
			}
			return result;
		}
		public static string PlatformName;
		public static string OsName;
		[DllImport("__Internal", EntryPoint = "_checkRotation")]
		private static extern int NativeCheckRotation();
		[DllImport("__Internal", EntryPoint = "_back")]
		private static extern int NativeBack();
		/// <summary>
		/// The three strings pass unchanged to the native purchase call.
		/// </summary>
		public static void Purchase(string first, string second, string third)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				NativePlatform.NativePurchaseItem(first, second, third);
			}
		}
		[DllImport("__Internal", EntryPoint = "_purchaseItem")]
		private static extern void NativePurchaseItem(string p0, string p1, string p2);
		[DllImport("__Internal", EntryPoint = "_getProvider")]
		private static extern int NativeGetProvider();
		[DllImport("__Internal", EntryPoint = "_getAgent")]
		private static extern string NativeGetAgent();
	}
}
