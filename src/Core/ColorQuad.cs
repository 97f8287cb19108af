namespace Core
{
	// One line of GuiPainter's GL line list: from (avo, avq) to (avp, avr) in one colour.
	public class ColorQuad
	{
		public int avo;
		public int avp;
		public int avq;
		public int avr;
		public float avs;
		public float avt;
		public float avu;
		public float avv;

		public ColorQuad(int x1, int y1, int x2, int y2, int rgb)
		{
			this.avo = x1;
			this.avq = y1;
			this.avp = x2;
			this.avr = y2;
			this.avs = (float)((rgb >> 16) & 255) / 256f;
			this.avu = (float)((rgb >> 8) & 255) / 256f;
			this.avt = (float)(rgb & 255) / 256f;
			this.avv = 1f;
		}
	}
}
