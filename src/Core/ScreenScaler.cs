/*
 * Derives a GUI scale from screen height and a virtual design resolution. It pushes and pops
 * scaled GUI matrices around drawing and maps screen coordinates into design coordinates once
 * Initialize has set Active.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Core
{
	public class ScreenScaler
	{
		public static void Initialize()
		{
			ScreenScaler.DesignWidth = (float)Screen.width;
			ScreenScaler.DesignHeight = (float)Screen.height;
			ScreenScaler.Active = false;
			// Scale is height/600 cut down to a multiple of 0.1: 1000 pixels gives 1.666, then
			// 166, then 160, so 1.6. Design size is screen size divided by the scale, so 1920x1080
			// at 1.8 becomes about 1066.7x600.
			ScreenScaler.Scale = (float)Screen.height / 600f;
			ScreenScaler.Scale = (float)((int)(ScreenScaler.Scale * 100f));
			ScreenScaler.Scale -= ScreenScaler.Scale % 10f;
			ScreenScaler.AppliedScale = (ScreenScaler.Scale = ScreenScaler.Scale / 100f);
			ScreenScaler.DesignWidth = (float)Screen.width / ScreenScaler.Scale;
			ScreenScaler.DesignHeight = (float)Screen.height / ScreenScaler.Scale;
			ScreenScaler.Active = true;
		}
		public static void ApplyGuiScale()
		{
			if (!ScreenScaler.Active)
			{
				return;
			}
			ScreenScaler.matrixStack.Add(GUI.matrix);
			Matrix4x4 identity = Matrix4x4.identity;
			float num;
			float num3 = (float)Screen.width;
			num = (float)Screen.height;
			float num4 = num3 / (float)num;
			float num5 = 1f;
			Vector3 zero = Vector3.zero;
			// Screens narrower than the design aspect fit by width and all others by height, so
			// the whole design area stays visible.
			if (num4 < ScreenScaler.DesignWidth / ScreenScaler.DesignHeight)
			{
				num5 = (float)Screen.width / ScreenScaler.DesignWidth;
			}
			else
			{
				num5 = (float)Screen.height / ScreenScaler.DesignHeight;
			}
			identity.SetTRS(zero, Quaternion.identity, Vector3.one * num5);
			GUI.matrix *= identity;
		}
		/// <summary>
		/// Must pair with an earlier ApplyGuiScale; popping an empty stack throws.
		/// </summary>
		public static void RestoreGuiMatrix()
		{
			if (!ScreenScaler.Active)
			{
				return;
			}
			GUI.matrix = ScreenScaler.matrixStack[ScreenScaler.matrixStack.Count - 1];
			ScreenScaler.matrixStack.RemoveAt(ScreenScaler.matrixStack.Count - 1);
		}
		public static float ToScaledX(float x)
		{
			if (!ScreenScaler.Active)
			{
				return x;
			}
			x = x * ScreenScaler.DesignWidth / (float)Screen.width;
			return x;
		}
		public static float ToScaledY(float y)
		{
			if (!ScreenScaler.Active)
			{
				return y;
			}
			y = y * ScreenScaler.DesignHeight / (float)Screen.height;
			return y;
		}
		public static bool Enabled = true;
		public static bool Active = false;
		public static float DesignWidth = 0f;
		public static float DesignHeight = 0f;
		public static float Scale = 1f;
		private static List<Matrix4x4> matrixStack = new List<Matrix4x4>();
		public static float AppliedScale = 1f;
	}
}
