namespace Network
{
	// A point of ItemScroller's list that slides to its target: (dpe, dpf) where it is drawn, (dpg, dph) where it goes.
	public class Icon
	{
		public int dpe;
		public int dpf;
		public int dpg;
		public int dph;

		public Icon(int x, int y)
		{
			this.dpe = x;
			this.dpf = y;
		}

		// moves half the way to the target
		public void dpm()
		{
			if (this.dpe != this.dpg)
			{
				if ((this.dpg - this.dpe >> 1) == 0)
				{
					this.dpe = this.dpg;
				}
				else
				{
					this.dpe += this.dpg - this.dpe >> 1;
				}
			}
			if (this.dpf != this.dph)
			{
				if ((this.dph - this.dpf >> 1) == 0)
				{
					this.dpf = this.dph;
				}
				else
				{
					this.dpf += this.dph - this.dpf >> 1;
				}
			}
		}
	}
}
