using Core;
using Gameplay;
namespace Game
{
	public partial class StageController
	{
		public static int SpriteIdOffset;

		public static short[][] EffectParams;

		public short effectType;

		public short variant;

		public Actor owner;

		public int extraParam;

		public int direction;

		public int frame;

		public bool finished;

		public int duration;

		public int counter;

		public TileSheet sheet;

		public TileSheet headSheet;

		public ObjectList mainAgents;

		public ObjectList burstAgents;

		public ObjectList trailAgents;

		public ObjectList spareAgents;

		public int[][] orbitOffsets;

		public int posX;

		public int posY;

		public int targetX;

		public int targetY;

		public int velocityX;

		public int velocityY;

		public int wanderSpeed;

		public bool wandering;

		public long nextWanderTime;

		public static short[][] SheetInfo => EffectParams;

		public short chw => effectType;

		public short cia => variant;

		public bool cij => finished;

		public static TextureImage GetSheetImage(int index) { return LoadEffectImage(index); }
	}
}
