using Core;

namespace Network
{
	// A speech bubble over an actor: its text wrapped into lines, shown for a number of ticks.
	// (X, Y) is the tip of its tail; the box stands above it. The border sheets ghc and the tails ghd are loaded by GameScreen.LoadAssets.
	public class Bubble
	{
		// size of a border tile
		public static sbyte ggz;
		public static sbyte gha;
		// border sheets by style (corners: 0 top left, 1 top right, 2 bottom left, 3 bottom right)
		public static TileSheet[] ghc = new TileSheet[3];
		// tails: 0 pointing up, 1 pointing down
		public static TextureImage[] ghd = new TextureImage[2];

		private static Bubble instance;

		public string Text;
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public sbyte Style;
		private string[] lines;
		// each line as ScrollPanel.ParseMarkup splits it: its texts (an emoticon's place between two) and its emoticons
		private ObjectList[][] parts;
		private int ticks;

		public static Bubble GetInstance()
		{
			if (instance == null)
			{
				instance = new Bubble();
			}
			return instance;
		}

		public Bubble()
		{
		}

		public Bubble(int ticks, string text, sbyte style, int maxWidth)
		{
			this.Style = style;
			this.SetText(ticks, text, maxWidth);
		}

		// maxWidth -1: a third of the screen
		public void SetText(int ticks, string text, int maxWidth)
		{
			this.ticks = ticks;
			this.Text = text;
			if (maxWidth == -1)
			{
				maxWidth = GameScreen.ScreenWidth / 3;
			}
			this.lines = Fonts.BodyFont.WrapText(text, maxWidth);
			this.parts = new ObjectList[this.lines.Length][];
			this.Width = 0;
			for (int i = 0; i < this.lines.Length; i++)
			{
				this.parts[i] = new ObjectList[] { new ObjectList(), new ObjectList() };
				App.Core.ScrollPanel.GetInstance().ParseMarkup(this.lines[i], this.parts[i]);
				int width = this.LineWidth(i);
				if (width > this.Width)
				{
					this.Width = width;
				}
			}
			this.Width += (int)ggz * 2;
			this.Height = this.lines.Length * Fonts.BodyFont.GetLineHeight() + (int)gha * 2;
		}

		public void SetPosition(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		public void MoveTo(int x, int y)
		{
			this.SetPosition(x, y);
		}

		public void ghq(int x, int y)
		{
			this.SetPosition(x, y);
		}

		// counts a tick; true once its time is over
		public bool IsFinished()
		{
			if (this.ticks > 0)
			{
				this.ticks--;
			}
			return this.ticks <= 0;
		}

		public bool IsExpired()
		{
			return this.IsFinished();
		}

		public bool ghr()
		{
			return this.IsFinished();
		}

		public void Draw(GuiPainter painter)
		{
			if (this.Text == null)
			{
				return;
			}
			int tailHeight = (ghd[1] == null) ? 0 : ghd[1].TileHeight();
			int left = this.X - this.Width / 2;
			int top = this.Y - tailHeight - this.Height;
			this.Draw(painter, left, top, this.Width, this.Height, 16777215, 0, this.Style);
			if (ghd[1] != null)
			{
				painter.DrawImageAt(ghd[1], (float)this.X, (float)this.Y, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
			}
			for (int i = 0; i < this.lines.Length; i++)
			{
				int x = this.X - this.LineWidth(i) / 2;
				int y = top + (int)gha + i * Fonts.BodyFont.GetLineHeight();
				for (int j = 0; j < this.parts[i][0].GetCount(); j++)
				{
					string segment = (string)this.parts[i][0].GetAt(j);
					if (j % 2 == 1 && j / 2 < this.parts[i][1].GetCount())
					{
						FrameAnimationController face = (FrameAnimationController)this.parts[i][1].GetAt(j / 2);
						face.Advance();
						if (face.Player.CurrentFrame != null)
						{
							face.Draw(painter, x + Fonts.BodyFont.MeasureWidth(segment) / 2, y + Fonts.BodyFont.GetLineHeight() / 2, GuiPainter.AlignCenterX | GuiPainter.AlignCenterY);
						}
					}
					else
					{
						Fonts.BodyFont.DrawText(painter, segment, (float)x, (float)y, 0);
					}
					x += Fonts.BodyFont.MeasureWidth(segment);
				}
			}
		}

		// the width of a line with its emoticons
		private int LineWidth(int line)
		{
			int width = 0;
			for (int j = 0; j < this.parts[line][0].GetCount(); j++)
			{
				width += Fonts.BodyFont.MeasureWidth((string)this.parts[line][0].GetAt(j));
			}
			return width;
		}

		public void ghq(GuiPainter painter)
		{
			this.Draw(painter);
		}

		// a box filled with color, edged with borderColor, with the corners of the style's sheet
		public void Draw(GuiPainter painter, int x, int y, int width, int height, int color, int borderColor, sbyte style)
		{
			painter.SetColor(color);
			painter.DrawSolidRect((float)x, (float)y, (float)width, (float)height);
			painter.SetColor(borderColor);
			painter.DrawOutline((float)x, (float)y, (float)width, (float)height);
			TileSheet border = ghc[style];
			if (border != null)
			{
				border.DrawTile(0, x, y, 0, painter);
				border.DrawTile(1, x + width - border.TileWidth, y, 0, painter);
				border.DrawTile(2, x, y + height - border.TileHeight, 0, painter);
				border.DrawTile(3, x + width - border.TileWidth, y + height - border.TileHeight, 0, painter);
			}
		}
	}
}
