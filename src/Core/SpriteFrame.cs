namespace Core
{
	// A frame image the server sends by id (ItemCatalog.GetFrame / GetIcon, Events.Sprites).
	// LastUsed is -1 until the image has come, then the second it was last asked for (ItemCatalog.PurgeCaches drops old ones).
	public class SpriteFrame
	{
		public int LastUsed = -1;
		public TextureImage Image;
		public short FrameWidth;
		public short FrameHeight;

		public SpriteFrame()
		{
		}

		public SpriteFrame(TextureImage image)
		{
			this.Image = image;
			this.FrameWidth = (short)image.TileWidth();
			this.FrameHeight = (short)image.TileHeight();
			this.LastUsed = GameScreen.GetSeconds();
		}

		public int Id { get { return this.LastUsed; } }
		public int Index { get { return this.LastUsed; } }
		public int Status { get { return this.LastUsed; } }

		public TextureImage Texture { get { return this.Image; } set { this.Image = value; } }
		public TextureImage Icon { get { return this.Image; } }

		public short Width { get { return this.FrameWidth; } }
		public short Height { get { return this.FrameHeight; } }
	}
}
