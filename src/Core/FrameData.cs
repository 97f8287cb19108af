/*
 * Holds one frame's width, height and depth, its raw signed bytes and a decoded image.
 */
namespace Core {
    public class FrameData {
        public FrameData() { }

        public short Width;
        public short Height;
        public short Depth;
        public sbyte[] Data;
        public TextureImage Image;
    }
}
