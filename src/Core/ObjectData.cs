/*
 * Plain data record: position, size, name, frames with their timings, and two costs.
 */
namespace Core
{
	public class ObjectData
	{
		public short X;

		public short Y;

		public short Width;

		public short Height;

		public string Name;

		public short[] Frames;

		public short[] FrameTimes;

		public int[] Costs = new int[2];
	}
}
