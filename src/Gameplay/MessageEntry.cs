namespace Gameplay
{
	public class MessageEntry
	{
		public string Text;

		public int Width;

		public int ScrollOffset = -20;

		public MessageEntry(string text, int width)
		{
			Text = text;
			Width = width;
		}

		public void UpdateScroll(int visibleWidth)
		{
			ScrollOffset++;
			if (ScrollOffset > Width - visibleWidth)
			{
				ScrollOffset = -20;
			}
		}
	}
}
