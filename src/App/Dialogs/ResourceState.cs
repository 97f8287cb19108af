namespace App.Dialogs
{
	public class ResourceState
	{
		public int X;

		public int Y;

		public short dql;

		public int dqm;

		public int dqp;

		public int[] dqt = new int[0];

		public int[] dqu = new int[0];

		public int Revision;
	}
}
