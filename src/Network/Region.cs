/*
 * Holds a plain rectangle with a solid flag. The constructor fills position and size, and leaves
 * Depth and Layer at 0.
 */
using UnityEngine;
using App.Localization;

namespace Network
{
	public class Region
	{
		public int Y;
		public int Width;
		public int Height;
		public int X;
		public int Depth;
		public int Layer;
		public bool Solid;

		public Region(int tx, int ty, int dir, int mindis, bool t)
		{
			this.X = tx;
			this.Y = ty;
			this.Width = dir;
			this.Height = mindis;
			this.Solid = t;
		}
	}
}
