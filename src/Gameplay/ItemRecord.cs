namespace Gameplay
{
	// A line of text with its place: a line of a MessageWindow (X, Y), the news ticker's text
	// (GameScreen: kha = x, moving left until dqy), an entry of MainScene's pet/monster list (dra = frame id, drb = id, drg = kind).
	public class ItemRecord
	{
		public string dqw;
		public int dqy;
		public int dra;
		public int drb;
		public int drg;
		public int kha;
		public int X;
		public int Y;
		public int Alignment;

		public string Text { get { return this.dqw; } set { this.dqw = value; } }

		public ItemRecord(string text, int endX)
		{
			this.dqw = text;
			this.dqy = endX;
		}

		public ItemRecord(int x, int y, string text)
		{
			this.X = x;
			this.Y = y;
			this.dqw = text;
		}
	}
}
