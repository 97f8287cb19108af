/*
 * Wraps text to half the screen width and keeps a size floor taken from the widest line.
 */
namespace Network;

public class WrappedText
{
	public string[] Lines;
	public bool ShowBorder;
	public bool IsActive;
	public short MinHeight;
	public WrappedText(string text, bool showBorder)
	{
		Lines = Core.Fonts.TextMetrics.WrapText(text, Core.GameScreen.ScreenWidth / 2);
		for (int i = 0; i < Lines.Length; i++)
		{
			// MinHeight becomes the widest measured line plus 10; if that is under 30, it is
			// raised to 40.
			int num = Core.Fonts.TextMetrics.MeasureWidth(Lines[i]) + 10;
			if (MinHeight < num)
			{
				MinHeight = (short)num;
			}
		}
		if (MinHeight < 30)
		{
			MinHeight = 40;
		}
		ShowBorder = showBorder;
	}
}
