/*
 * Models a playable tile whose code gives rank (code/4), suit (code%4) and colour group (suits 0–1
 * versus 2–3), along with its screen position and motion state. SetTarget records a destination
 * and the starting distance to it. Repeated Step calls then move the tile toward that target and
 * report its progress as phase codes. Drawing is delegated to GameScreen.Backdrop, and
 * IsUnderPointer hit-tests a slot-sized box centred on posX and posY.
 */
using Core;
using App.Lobby;

namespace Network
{
    // \u043a\u0432\u0430\u0434\u0440\u0430\u0442\u0438\u043a\u0438 \u0443 \u0442\u0435\u0431\u044f \u043d\u0430 \u0440\u0443\u043a\u0430\u0445
    public class Tile
	{
		public sbyte kind;
		public sbyte code;
		/// <summary>
		/// Both gfd and value read and write code.
		/// </summary>
		public sbyte gfd { get { return code; } set { code = value; } }
		public sbyte value { get { return code; } set { code = value; } }
		public int posX;
		public int posY;
		public int travelDistance;
		public bool isHighlighted;
		public bool isSelected;
		public bool isLocked;
		public Tile(sbyte code, bool shifted):this(code)
		{
			// Replaces the identity order with one that begins 11, 12 and then runs 0 through 10.
			if ((shifted)) this.order=new int[] {11, 12, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10};
		}
		public Tile(sbyte code)
		{
			this.code=code;
			this.kind=0;
			this.suit=(this.code%4);
			this.rank=(this.code/4);
			this.colorGroup=(this.suit<2 ? 0 : 1);
			this.order=new int[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12};
		}
		public int velocityY;
		public int accelerationY;
		public int velocityX;
		public int accelerationX;
		public int[] order;
		public int suit;
		public int rank;
		public int colorGroup;
		public int targetY, targetX;
		/// <summary>
		/// Copies identity, flags and order into the target's existing order array, element by
		/// element. Position and motion fields are not copied.
		/// </summary>
		public static void CopyFrom(Tile target, Tile source)
		{
			target.kind=source.kind;
			target.code=source.code;
			target.isHighlighted=source.isHighlighted;
			target.isSelected=source.isSelected;
			target.isLocked=source.isLocked;
			for (int k=0; k<source.order.Length; k++) target.order[k]=source.order[k];
			target.suit=source.suit;
			target.rank=source.rank;
			target.colorGroup=source.colorGroup;
		}
		public void Draw(GuiPainter painter)
		{
			GameScreen.Backdrop.DrawCell(painter, this);
		}
		public void DrawFace(GuiPainter painter)
		{
			GameScreen.Backdrop.DrawCellAlt(painter, this);
		}
		public void DrawHighlight(GuiPainter painter)
		{
			GameScreen.Backdrop.DrawCellHighlight(painter, this);
		}
		public void DrawWithState(GuiPainter painter, bool state)
		{
			GameScreen.Backdrop.DrawCellFlag(painter, this, state);
		}
		public void SetTarget(int x, int y)
		{
			this.targetX=x;
			this.targetY=y;
			this.travelDistance=TrigMath.Distance(this.posX, this.posY, this.targetX, this.targetY);
		}
		public int Step()
		{
			if ((this.posX==this.targetX && this.posY==this.targetY)) return -1;
			// Integer halving means any gap of 3 or less on both axes snaps straight to the target
			// and returns 0.
			if ((TrigMath.Abs((this.targetX-this.posX)/2)<=1 && TrigMath.Abs((this.targetY-this.posY)/2)<=1)) {
				this.posX=this.targetX;
				this.posY=this.targetY;
				return 0;
			}
			if (this.posY!=this.targetY) {
				// Velocity is kept in sixteenths: the move is velocity>>4, and &15 keeps the
				// remainder. For example, a gap of 40 gives 160, a move of 10 and remainder 0, so
				// each step covers about a quarter of the gap.
				this.accelerationY=this.targetY-this.posY<<2;
				this.velocityY+=this.accelerationY;
				this.posY+=this.velocityY>>4;
				this.velocityY&=15;
			}
			if (this.posX!=this.targetX) {
				this.accelerationX=this.targetX-this.posX<<2;
				this.velocityX+=this.accelerationX;
				this.posX+=this.velocityX>>4;
				this.velocityX&=15;
			}
			// Returns 3 while at least three quarters of the starting distance remains, 2 within
			// the last fifth, and 1 otherwise. For a distance of 100 those thresholds are 75 and
			// 20.
			if (TrigMath.Distance(this.posX, this.posY, this.targetX, this.targetY)>=this.travelDistance-this.travelDistance/4) return 3;
			if (TrigMath.Distance(this.posX, this.posY, this.targetX, this.targetY)<=this.travelDistance/5) return 2;
			return 1;
		}
		public bool IsUnderPointer()
		{
			if ((GameScreen.PointerX>=this.posX-LobbyScreen.SlotWidth/2 && GameScreen.PointerX<=this.posX+LobbyScreen.SlotWidth/2 && GameScreen.PointerY>=this.posY-LobbyScreen.SlotHeight/2 && GameScreen.PointerY<=this.posY+LobbyScreen.SlotHeight/2)) return true;
			return false;
		}
	}
}
