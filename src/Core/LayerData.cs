/*
 * Holds parallel per-layer arrays of flags, offsets and lengths, with no behaviour.
 */
namespace Core
{
	public class LayerData
	{
		public sbyte[] Flags;

		public short[] Offsets;

		public short[] Lengths;
	}
}
