using System.Collections;

using UnityEngine;

namespace Core
{
	// A text style: size, colour and weight of the text GuiPainter draws as a label.
	// The fonts are loaded by Fonts.LoadFonts() (GameScreen.InitializeSession); screens may build their own with the constructor.
	// Text is measured from the size: each character is CharWidth wide, each line GetLineHeight() high.
	public class Fonts
	{
		// alignment of a text at its x: left, right, centre
		public static int arq = 0;
		public static int arr = 1;
		public static int ars = 2;
		public static int AnchorLeft = 0;
		public static int AnchorRight = 1;
		public static int AnchorCenter = 2;

		public static Fonts ValueFont;
		public static Fonts TitleFont;
		public static Fonts Default;
		public static Fonts BodyFont;
		public static Fonts SmallFont;
		public static Fonts CountFont;
		public static Fonts HighlightFont;
		public static Fonts atb;
		public static Fonts Bold;
		public static Fonts WarningFont;
		public static Fonts aud;
		public static Fonts LargeFont;

		public static Fonts Regular;
		public static Fonts Normal;
		public static Fonts NormalFont;
		public static Fonts FontRenderer;
		public static Fonts TextMetrics;
		public static Fonts Main;
		public static Fonts Input;
		public static Fonts InputMeasure;
		public static Fonts BodyFontAlt;
		public static Fonts LabelFont;
		public static Fonts NameFont;
		public static Fonts ItemFont;
		public static Fonts MenuFont;
		public static Fonts ButtonFont;
		public static Fonts CaptionFont;
		public static Fonts CaptionFontAlt;
		public static Fonts EmphasisFont;
		public static Fonts Highlight;
		public static Fonts Title;
		public static Fonts HeaderFont;
		public static Fonts TabFont;
		public static Fonts Large;
		public static Fonts Medium;
		public static Fonts TimerFont;
		public static Fonts Small;
		public static Fonts Tiny;
		public static Fonts Tooltip;
		public static Fonts HintFont;
		public static Fonts DetailFont;
		public static Fonts NumberFont;
		public static Fonts TickFont;

		public int Size;
		public int Color;
		// the second colour the style is given (a label is drawn in one colour)
		public int Color2;
		// a Unity font style (0 normal, 1 bold, 2 italic, 3 bold and italic)
		public int Style;
		public bool IsBold;
		// draw a dark copy one pixel down and right under the text
		public bool Shadow;

		private GUIStyle guiStyle;
		private GUIStyle shadowStyle;

		public Fonts(int size, int color, int color2, int style, bool bold)
		{
			this.Size = size;
			this.Color = color;
			this.Color2 = color2;
			this.Style = style;
			this.IsBold = bold;
			this.guiStyle = new GUIStyle();
			this.guiStyle.normal.textColor = GuiPainter.ColorFromInt(color);
			this.guiStyle.fontStyle = bold ? FontStyle.Bold : (FontStyle)style;
			this.guiStyle.alignment = TextAnchor.UpperLeft;
			this.shadowStyle = new GUIStyle(this.guiStyle);
			this.shadowStyle.normal.textColor = GuiPainter.ColorFromInt(0);
		}

		// loads the fonts
		public static void LoadFonts()
		{
			int white = 16777215;
			int yellow = 16770048;
			int dark = 3811866;
			int red = 16721446;
			int green = 6487842;
			int blue = 7130111;
			int grey = 10066329;
			Default = Regular = Normal = NormalFont = FontRenderer = TextMetrics = Main = Input = InputMeasure = new Fonts(10, white, white, 0, false);
			BodyFont = LabelFont = ItemFont = MenuFont = new Fonts(10, dark, dark, 0, false);
			ValueFont = NameFont = CaptionFont = new Fonts(10, dark, dark, 0, true);
			Bold = ButtonFont = new Fonts(10, white, white, 0, true);
			BodyFontAlt = CaptionFontAlt = EmphasisFont = Highlight = HighlightFont = new Fonts(10, yellow, yellow, 0, true);
			WarningFont = new Fonts(10, red, red, 0, true);
			aud = atb = new Fonts(10, green, green, 0, true);
			Title = TitleFont = HeaderFont = TabFont = new Fonts(13, yellow, yellow, 0, true);
			Large = LargeFont = Medium = TimerFont = new Fonts(12, white, white, 0, true);
			Small = SmallFont = Tooltip = DetailFont = new Fonts(8, dark, dark, 0, false);
			CountFont = NumberFont = TickFont = new Fonts(8, white, white, 0, true);
			Tiny = new Fonts(7, grey, grey, 0, false);
			HintFont = new Fonts(8, blue, blue, 0, false);
		}

		public int CharWidth
		{
			get
			{
				return (this.Size + 1) / 2 + (this.IsBold ? 1 : 0);
			}
		}

		// draws text at (x, y), its top at y; align 0: x is the left edge, 1: the right edge, 2: the centre
		public void DrawText(GuiPainter painter, string text, float x = 0f, float y = 0f, int align = 0)
		{
			int width = this.MeasureWidth(text);
			if (align == 1)
			{
				x -= (float)width;
			}
			else if (align == 2)
			{
				x -= (float)(width / 2);
			}
			this.guiStyle.fontSize = this.Size * GuiPainter.Scale;
			if (this.Shadow)
			{
				this.shadowStyle.fontSize = this.guiStyle.fontSize;
				painter.DrawLabelWidth(text, x + 1f, y + 1f, this.shadowStyle, width);
			}
			painter.DrawLabelWidth(text, x, y, this.guiStyle, width);
		}

		public void DrawString(GuiPainter painter, string text, float x, float y, int align = 0)
		{
			this.DrawText(painter, text, x, y, align);
		}

		// width of a text
		public int MeasureWidth(string text)
		{
			if (text == null)
			{
				return 0;
			}
			return text.Length * this.CharWidth;
		}

		public int GetWidth(string text)
		{
			return this.MeasureWidth(text);
		}

		public int GetTextWidth(string text)
		{
			return this.MeasureWidth(text);
		}

		public int StringWidth(string text)
		{
			return this.MeasureWidth(text);
		}

		public int MeasureString(string text)
		{
			return this.MeasureWidth(text);
		}

		// height of a line
		public int GetLineHeight()
		{
			return this.Size + this.Size / 2;
		}

		public int GetHeight()
		{
			return this.GetLineHeight();
		}

		public int LineHeight()
		{
			return this.GetLineHeight();
		}

		// splits a text into lines no wider than width: at its line breaks, then between words, a word wider than a line by characters
		public string[] WrapText(string text, int width)
		{
			ArrayList lines = new ArrayList();
			if (text == null)
			{
				return new string[0];
			}
			string[] paragraphs = text.Split('\n');
			for (int i = 0; i < paragraphs.Length; i++)
			{
				string line = string.Empty;
				string[] words = paragraphs[i].Split(' ');
				for (int j = 0; j < words.Length; j++)
				{
					string word = words[j];
					string joined = (line.Length == 0) ? word : (line + " " + word);
					if (this.MeasureWidth(joined) <= width)
					{
						line = joined;
						continue;
					}
					if (line.Length > 0)
					{
						lines.Add(line);
					}
					while (word.Length > 1 && this.MeasureWidth(word) > width)
					{
						int fit = width / this.CharWidth;
						if (fit < 1)
						{
							fit = 1;
						}
						lines.Add(word.Substring(0, fit));
						word = word.Substring(fit);
					}
					line = word;
				}
				lines.Add(line);
			}
			return (string[])lines.ToArray(typeof(string));
		}

		public ObjectList WrapToList(string text, int width)
		{
			return new ObjectList(new ArrayList(this.WrapText(text, width)));
		}

		public string[] SplitLines(string text, int width)
		{
			return this.WrapText(text, width);
		}

		public string[] WrapLines(string text, int width)
		{
			return this.WrapText(text, width);
		}
	}
}
