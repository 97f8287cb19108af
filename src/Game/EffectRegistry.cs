namespace Game
{
	public class EffectRegistry
	{
		public static short FirstVersion;

		public static short SecondVersion;

		public static short ThirdVersion;

		public static void ctx(short version)
		{
			FirstVersion = version;
		}

		public static void cty(short version)
		{
			SecondVersion = version;
		}

		public static void ctz(short version)
		{
			ThirdVersion = version;
		}
	}
}
