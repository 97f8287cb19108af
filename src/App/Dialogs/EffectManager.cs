using App.Core;
using Core;
using Network;

namespace App.Dialogs
{
	// The stage scene: the stage the tutorial (IntroScreen) shows its pages over, with its camera and offset,
	// the messages GameScreen shows on top (jxc, the current one jxk) and the pictures of that message banner.
	public class EffectManager : BaseScreen
	{
		public static EffectManager jwy;

		// the banner picture (GameScreen.LoadAssets) and its end piece, drawn on both sides of a message
		public static TextureImage jxi;
		private static TileSheet bannerEnd;

		public static string jyf;

		public static TileSheet PickupEffect;

		public static int CameraX;
		public static int CameraY;

		public ObjectList jxc = new ObjectList();
		public int jxk;
		public byte StageId;
		public int OffsetX;
		public int OffsetY;

		public static EffectManager jyz()
		{
			if (jwy == null)
			{
				jwy = new EffectManager();
			}
			return jwy;
		}

		public static EffectManager Get()
		{
			return jyz();
		}

		public static EffectManager GetInstance()
		{
			return jyz();
		}

		public static EffectManager Scene
		{
			get
			{
				return jyz();
			}
		}

		public static TileSheet jye
		{
			get
			{
				if (bannerEnd == null && jxi != null)
				{
					bannerEnd = new TileSheet(jxi, jxi.TileWidth(), jxi.TileHeight());
				}
				return bannerEnd;
			}
		}

		public override void Update2()
		{
		}
	}
}
