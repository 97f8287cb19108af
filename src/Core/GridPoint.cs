/*
 * A mutable integer point with optional Z, tag, flags, kind and index, plus per-axis proximity
 * tests.
 */
namespace Core
{
	public class GridPoint
	{
		public int X;
		public int Y;
		public int Z;
		public int Tag;
		public int Flags;
		public sbyte Kind;
		/// <summary>
		/// Starts at -1; the constructors leave it unchanged.
		/// </summary>
		public short Index = -1;
		/// <summary>
		/// CellX and PositionX are aliases of X, and CellY and PositionY are aliases of Y, so
		/// writing any one of them changes the shared field.
		/// </summary>
		public int CellX { get { return X; } set { X = value; } }
		public int CellY { get { return Y; } set { Y = value; } }
		public int PositionX { get { return X; } set { X = value; } }
		public int PositionY { get { return Y; } set { Y = value; } }
		public GridPoint()
		{
			X = (Y = 0);
		}
		public GridPoint(int x, int y)
		{
			X = x;
			Y = y;
		}
		public GridPoint(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}
		/// <summary>
		/// A square test, inclusive on both axes. From (0,0) with range 3, the point (3,-2) is near
		/// but (4,0) is not.
		/// </summary>
		public bool IsNear(GridPoint other, int range)
		{
			if (TrigMath.Abs(other.X - X) <= range && TrigMath.Abs(other.Y - Y) <= range)
			{
				return true;
			}
			return false;
		}
		public bool IsNearX(int x, int range)
		{
			if (TrigMath.Abs(x - X) <= range)
			{
				return true;
			}
			return false;
		}
		public bool IsNearY(int y, int range)
		{
			if (TrigMath.Abs(y - Y) <= range)
			{
				return true;
			}
			return false;
		}
	}
}
