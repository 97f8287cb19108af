/*
 * Holds a sprite sheet texture with its tile geometry and draws single tiles from it. One
 * constructor reads the size and count of a numbered sheet from StageController.SheetInfo. The
 * other cuts a loaded texture into pre-extracted tile images twice the given tile size. The draw
 * methods either index those extracted Tiles or sample rectangles straight from Texture, and
 * DrawSheetRangeChecked loads a missing texture the first time it is called.
 */
using System;
using App.Localization;
using Game;
using Network;

namespace Core
{
	public class TileSheet
	{
		public TileSheet(int sheetId)
		{
			this.SheetId = sheetId;
			TextureImage image = StageController.GetSheetImage(sheetId);
			if (image != null)
			{
				this.Texture = image;
			}
			// SheetInfo entries hold width, total height and tile count, so a height of 96 with a
			// count of 3 gives a TileHeight of 32. Tiles is sized here but not filled.
			this.TileCount = StageController.SheetInfo[sheetId][2];
			this.TileWidth = StageController.SheetInfo[sheetId][0];
			this.TileHeight = StageController.SheetInfo[sheetId][1] / this.TileCount;
			this.Tiles = new TextureImage[this.TileCount];
		}

		public TileSheet(TextureImage texture, int tileWidth, int tileHeight)
		{
			this.Texture = texture;
			this.TileWidth = tileWidth;
			this.TileHeight = tileHeight;
			// Cells are twice the stored tile size. For a 128x64 texture with 16x16 tiles, cells
			// are 32x32, giving 4 columns, 2 rows and 8 tiles. Both counts are raised to at least
			// 1.
			int columns = texture.GetWidth() / (tileWidth * 2);
			int rows = texture.GetHeight() / (tileHeight * 2);
			if (columns <= 0)
			{
				columns = 1;
			}
			if (rows <= 0)
			{
				rows = 1;
			}
			this.TileCount = rows * columns;
			this.Tiles = new TextureImage[this.TileCount];
			for (int i = 0; i < this.TileCount; i++)
			{
				// Tiles fill each column top to bottom before moving to the next. In the example,
				// tile 3 is column 3/2=1 and row 3%2=1, cut at (32,32).
				this.Tiles[i] = TrigMath.ExtractRegion(i / rows * this.TileWidth * 2, i % rows * this.TileHeight * 2, this.TileWidth * 2, this.TileHeight * 2, this.Texture);
			}
		}

		public static TileSheet Load(string path, int tileWidth, int tileHeight)
		{
			return new TileSheet(AssetArchive.ReadEntryFromCurrent(path), tileWidth, tileHeight);
		}

		public void DrawTileScaled(int index, float x, float y, int anchor, int rotation, GuiPainter painter)
		{
			if (index >= 0 && index < this.TileCount)
			{
				painter.DrawImageAtRotated(this.Tiles[index], x, y, anchor, rotation);
			}
		}

		public void DrawTile(int index, int x, int y, int anchor, GuiPainter painter)
		{
			if (index >= 0 && index < this.TileCount)
			{
				painter.DrawImageAt(this.Tiles[index], x, y, anchor);
			}
		}

		/// <summary>
		/// The fourth argument reaches DrawTileScaled as its anchor and the fifth as its rotation.
		/// </summary>
		public void DrawIcon(int index, float x, float y, int transform, int anchor, GuiPainter painter)
		{
			this.DrawTileScaled(index, x, y, transform, anchor, painter);
		}

		public void cmy(int index, float x, float y, int transform, int anchor, GuiPainter painter)
		{
			this.DrawTileScaled(index, x, y, transform, anchor, painter);
		}

		public void DrawFrame(int index, float x, float y, int transform, int anchor, GuiPainter painter)
		{
			this.DrawTileScaled(index, x, y, transform, anchor, painter);
		}

		public void DrawFrame(int index, int x, int y, int anchor, GuiPainter painter)
		{
			this.DrawTile(index, x, y, anchor, painter);
		}

		public void cmy(int index, int x, int y, int anchor, GuiPainter painter)
		{
			this.DrawTile(index, x, y, anchor, painter);
		}

		public int FrameWidth { get { return this.TileWidth; } }

		public int FrameHeight { get { return this.TileHeight; } }

		public void DrawTileIndexed(int index, int tile, int x, int y, int anchor, GuiPainter painter)
		{
			if (index >= 0 && index < this.TileCount)
			{
				painter.DrawImageAt(this.Tiles[tile], x, y, anchor);
			}
		}

		/// <summary>
		/// Samples the texture directly, with TileCount tiles in each column. With TileCount 4,
		/// index 6 reads column 1, row 2. Negative indices draw nothing.
		/// </summary>
		public void DrawSheetRange(int index, int x, int y, int anchor, GuiPainter painter)
		{
			if (index >= 0)
			{
				painter.DrawImageAligned(this.Texture, index / this.TileCount * this.TileWidth, index % this.TileCount * this.TileHeight, this.TileWidth, this.TileHeight, 0, x, y, anchor);
			}
		}

		public void DrawSheetRangeChecked(int index, int x, int y, int transform, int anchor, GuiPainter painter)
		{
			try
			{
				// When no texture is loaded, the call only loads it and recomputes TileCount from
				// its height, drawing nothing. Later calls draw from a single column at y = index
				// * TileHeight.
				if (this.Texture == null)
				{
					this.Texture = StageController.GetSheetImage(this.SheetId);
					if (this.Texture != null)
					{
						this.TileCount = this.Texture.TileHeight() / this.TileHeight;
					}
				}
				else
				{
					if (index > this.TileCount)
					{
						index = this.TileCount;
					}
					painter.DrawImageAligned(this.Texture, 0, index * this.TileHeight, this.TileWidth, this.TileHeight, transform, x, y, anchor);
				}
			}
			catch (Exception)
			{
				Logger.LogError(StringResources.GetString227());
			}
		}

		public int TileWidth;

		public int TileHeight;

		public int TileCount;

		public TextureImage Texture;

		public TextureImage[] Tiles;

		public int SheetId = -1;
	}
}
