using App.Localization;
using Network;

namespace Core
{
	// A sprite frame: a region (X, Y, FrameWidth, FrameHeight) of the image sheet ImageId (ItemCatalog.SpriteFrames),
	// or a picture of its own (Image: ItemCatalog.GetCard, PathWalker.LoadSprite) cut into FrameCount frames one under the other.
	public class CardInfo
	{
		public short Id;
		public short Version;
		public short ImageId;
		public short X;
		public short Y;
		public short FrameWidth;
		public short FrameHeight;
		public TextureImage Image;
		public int FrameCount = 1;
		private TextureImage[] frames = new TextureImage[1];

		public CardInfo()
		{
		}

		public short CardId { get { return this.Id; } set { this.Id = value; } }
		public short Variant { get { return this.Version; } set { this.Version = value; } }
		public short SheetId { get { return this.ImageId; } }
		public short ImageIndex { get { return this.ImageId; } }
		public short ElementId { get { return this.ImageId; } }
		public short SrcX { get { return this.X; } }
		public short SourceX { get { return this.X; } }
		public short SrcY { get { return this.Y; } }
		public short SourceY { get { return this.Y; } }
		public short SrcWidth { get { return this.FrameWidth; } }
		public short Width { get { return this.FrameWidth; } }
		public short SrcHeight { get { return this.FrameHeight; } }
		public short Height { get { return this.FrameHeight; } }
		public TextureImage Texture { get { return this.Image; } set { this.Image = value; } }

		// cuts Image into count frames one under the other (count -1: one frame), each height high (-1: an equal share)
		public void SetFrames(int count, int height)
		{
			this.FrameCount = (count < 1) ? 1 : count;
			this.frames = new TextureImage[this.FrameCount];
			this.X = 0;
			this.Y = 0;
			this.FrameWidth = (short)this.Image.TileWidth();
			this.FrameHeight = (short)((height < 0) ? (this.Image.TileHeight() / this.FrameCount) : height);
		}

		public void Prepare(int count, int height)
		{
			this.SetFrames(count, height);
		}

		// the frame's own picture stored by ItemCatalog.SaveFrameImage, if it is of this version
		public bool TryLoadImage(short version)
		{
			ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetString228() + (int)this.ImageId + StringResources.GetString229() + (int)this.Id);
			if (reader == null || (int)reader.ReadShort() != (int)version)
			{
				return false;
			}
			sbyte[] bytes = new sbyte[reader.ReadUInt()];
			reader.ReadBytes(ref bytes);
			reader.ResetPosition();
			this.Image = TextureImage.FromBytes(ByteConverter.ToBytes(bytes));
			return true;
		}

		// the image the frame is cut from: its own, else the sheet once it has come
		private TextureImage GetSource()
		{
			if (this.Image != null)
			{
				return this.Image;
			}
			FrameData sheet = ItemCatalog.GetImage((int)this.ImageId);
			return (sheet == null) ? null : sheet.Image;
		}

		// frame index as a picture of its own (-1: the first)
		public TextureImage GetImage(int index)
		{
			if (this.Image != null && this.FrameCount == 1)
			{
				return this.Image;
			}
			if (index < 0)
			{
				index = 0;
			}
			if (index >= this.FrameCount)
			{
				index = this.FrameCount - 1;
			}
			if (this.frames[index] == null)
			{
				TextureImage source = this.GetSource();
				if (source == null)
				{
					return null;
				}
				int scale = GuiPainter.Scale;
				this.frames[index] = TextureImage.Crop(source, this.X * scale, (this.Y + index * this.FrameHeight) * scale, this.FrameWidth * scale, this.FrameHeight * scale, 0);
			}
			return this.frames[index];
		}

		public TextureImage GetIconFrame(int index)
		{
			return this.GetImage(index);
		}

		public TextureImage ctb(int index)
		{
			return this.GetImage(index);
		}

		public void Draw(GuiPainter painter, int x, int y, int transform, int anchor)
		{
			this.DrawAt(painter, (float)x, (float)y, transform, anchor);
		}

		// draws the frame: its own picture whole, else its region of the image it is cut from
		private void DrawAt(GuiPainter painter, float x, float y, int transform, int anchor)
		{
			if (this.Image != null && this.FrameCount == 1)
			{
				painter.DrawImageScaled(this.Image, 0f, 0f, (float)this.Image.TileWidth(), (float)this.Image.TileHeight(), transform, x, y, anchor, 0);
				return;
			}
			TextureImage source = this.GetSource();
			if (source != null)
			{
				painter.DrawImageScaled(source, (float)this.X, (float)this.Y, (float)this.FrameWidth, (float)this.FrameHeight, transform, x, y, anchor, 0);
			}
		}

		public void ctc(GuiPainter painter, int x, int y, int anchor)
		{
			this.DrawAt(painter, (float)x, (float)y, 0, anchor);
		}

		public void ctb(GuiPainter painter, float x, float y, int anchor)
		{
			this.DrawAt(painter, x, y, 0, anchor);
		}
	}
}
