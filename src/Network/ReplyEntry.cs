namespace Network
{
	public class ReplyEntry
	{
		public sbyte dpn;

		public sbyte dpo;

		public sbyte dpp;

		public sbyte dpq;

		public ReplyEntry()
		{
		}

		public ReplyEntry(sbyte id, sbyte icon, sbyte extra, sbyte group)
		{
			dpn = id;
			dpo = icon;
			dpp = extra;
			dpq = group;
		}
	}
}
