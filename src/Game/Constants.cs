using System.Collections;
using Core;

namespace Game
{
	public class Constants
	{
		public static short[] ghv = new short[0];

		public static Hashtable Icons = new Hashtable();

		public static short SelectedId = -1;

		public static TextureImage[] ghz(short id)
		{
			return (TextureImage[])Icons[id];
		}

		public static void ghx(short id)
		{
			SelectedId = id;
		}
	}
}
