/*
 * Shows a two-sided card picker drawn on top of the screen it was opened from. The left grid has
 * leftSlotCount slots for leftCards, and slots at or past leftLimit carry a lock icon. The right
 * grid holds rightCards. Setup must run before Draw: it calls Initialize, which builds the
 * scrollers, pick lists and both confirm commands, and Draw reads leftCards' count. Taps in
 * Update2 toggle slot indices in LeftPicked or RightPicked within a cap. The confirm actions reach
 * the panel through the static instance, sort the picks and send one packet per card. A press and
 * drag outside the panel closes it.
 */
using App.Localization;
using Core;
using Network;
using Game;
using App.Core;
using System;

namespace Gameplay
{
	public class MeldPanel : BaseScreen
	{
		/// <summary>
		/// Created on the first GetInstance call. The nested confirm actions read the pick lists
		/// through this field, so only this instance's picks are ever sent.
		/// </summary>
		public static MeldPanel Instance;
		/// <summary>
		/// Draw and Update2 forward to this screen every frame so it stays visible and live behind
		/// the panel.
		/// </summary>
		public BaseScreen PreviousScreen;

		private int centerX;
		private int centerY;

		private int panelWidth;
		private int panelHeight;

		private ObjectList leftCards;
		/// <summary>
		/// Starts as an empty list rather than null. Setup replaces it with the caller's list,
		/// whose entries must be CardView because Draw and the confirm actions cast them.
		/// </summary>
		private ObjectList rightCards=new ObjectList();

		/// <summary>
		/// Slots at this index or beyond draw the lock icon. The value also caps how many right
		/// picks fit beside the current leftCards.
		/// </summary>
		private int leftLimit;
		/// <summary>
		/// Number of left slots drawn and hit-tested. It can exceed leftCards' count; the extra
		/// slots show as empty cells.
		/// </summary>
		private int leftSlotCount;

		private GridScroller leftScroller;
		private GridScroller rightScroller;

		/// <summary>
		/// A value of -1 means nothing is selected. OnClose resets both selections to -1.
		/// </summary>
		private int rightSelected=-1;
		private int leftSelected=-1;
		private TextureImage lockIcon;

		/// <summary>
		/// Boxed int slot indices into leftCards, toggled by taps and consumed by
		/// LeftConfirmAction. RightPicked plays the same role for rightCards.
		/// </summary>
		public ObjectList LeftPicked;
		public ObjectList RightPicked;

		public bool isShown;
		public static MeldPanel GetInstance()
		{
			if ((Instance != null))  return Instance;
			return (Instance=new MeldPanel());
		}
		public override void Show()
		{
			// The check stops a repeated Show from making the panel its own background screen.
			if (GameScreen.CurrentScene!=this) this.PreviousScreen=GameScreen.CurrentScene;
			base.Show();
			PacketSender4.GetInstance().SendIntQ(GameBootstrap.Connection.PowerLevel);
		}
		/// <summary>
		/// Setup calls this every time, so each Setup replaces the scrollers and commands and
		/// starts with empty pick lists.
		/// </summary>
		public void Initialize()
		{
			this.centerX=GameScreen.ScreenWidth/2;
			this.centerY=GameScreen.ViewHeight/2;
			this.panelWidth=425;
			this.panelHeight=270;
			this.leftScroller=new GridScroller();
			this.rightScroller=new GridScroller();
			// ItemDown confirms the left picks and ItemLeft confirms the right ones. With the
			// fixed 425 width, ItemLeft sits at centerX+212-20 minus half of ListMenu.reserveA.
			this.ItemDown=new DrawCommand(StringTable.ValueSetAA[0], new LeftConfirmAction());
			this.ItemLeft=new DrawCommand(StringTable.ValueSetAA[1], new RightConfirmAction());
			this.ItemDown.OffsetX=this.centerX-10-ListMenu.reserveA/2;
			this.ItemLeft.OffsetX=this.centerX+this.panelWidth/2-20-ListMenu.reserveA/2;
			this.ItemDown.OffsetY=this.ItemLeft.OffsetY=this.centerY+this.panelHeight/2-15-Controller.Stage;
			this.lockIcon=TextureImage.LoadResource(StringTable.GetDefaultLabel()+StringResources.rfm());
			this.LeftPicked=new ObjectList();
			this.RightPicked=new ObjectList();
		}
		public void Setup(ObjectList left, ObjectList right, int limit, int slotCount)
		{
			this.Initialize();
			this.leftCards=left;
			this.rightCards=right;
			this.leftLimit=limit;
			this.leftSlotCount=slotCount;
			// The content height assumes four cells per row, giving ceil(slotCount/4) rows. For
			// example, slotCount 10 gives 10/4+1 = 3 rows of TileHeight+5. The viewport is four
			// rows tall.
			this.leftScroller.SetupAndLog(this.centerX-this.panelWidth/2+10, this.centerY-this.panelHeight/2+5+Fonts.TitleFont.GetLineHeight()+5+10, Hud.dls[0].TileWidth()+5, Hud.dls[0].TileHeight()+5, (this.panelWidth-20)/2-8, ((slotCount/4+(slotCount%4==0 ? 0 : 1))*(Hud.dls[0].TileHeight()+5)), (this.panelWidth-20)/2-8, 4*(Hud.dls[0].TileHeight()+5), slotCount);
			// With panelWidth 425, this x works out to centerX+4. Draw and Update2 place the right
			// grid at the same spot.
			this.rightScroller.SetupAndLog(this.centerX-this.panelWidth/2+10+this.panelWidth-20-5-(this.panelWidth-20)/2+8, this.centerY-this.panelHeight/2+5+Fonts.TitleFont.GetLineHeight()+5+10, Hud.dls[0].TileWidth()+5, Hud.dls[0].TileHeight()+5, (this.panelWidth-20)/2-8, ((right.GetCount()/4+(right.GetCount()%4==0 ? 0 : 1))*(Hud.dls[0].TileHeight()+5)), (this.panelWidth-20)/2-8, 4*(Hud.dls[0].TileHeight()+5), right.GetCount());
		}
		public override void Draw(GuiPainter painter)
		{
			// The previous screen is painted first so the panel appears overlaid on it.
			if (this.PreviousScreen!=null)
				this.PreviousScreen.Draw(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, this.centerX-this.panelWidth/2, this.centerY-this.panelHeight/2, this.panelWidth, this.panelHeight, -1, false);
			Fonts.TitleFont.DrawText(painter, StringTable.ValueSetZ[0], this.centerX-this.panelWidth/4+11, this.centerY-this.panelHeight/2+2+Fonts.TitleFont.GetLineHeight()/2, 2);
			Fonts.TitleFont.DrawText(painter, StringTable.ValueSetZ[1], this.centerX+this.panelWidth/4, this.centerY-this.panelHeight/2+2+Fonts.TitleFont.GetLineHeight()/2, 2);
			// Right-aligned to the screen centre, this header shows the left card count, a
			// separator and leftLimit.
			Fonts.LargeFont.DrawText(painter, leftCards.GetCount()+StringResources.owa()+this.leftLimit, GameScreen.ScreenWidth/2-Fonts.LargeFont.MeasureWidth(leftCards.GetCount()+StringResources.owa()+this.leftLimit)-5, this.centerY-this.panelHeight/2+2+Fonts.TitleFont.GetLineHeight()/2, 0);
			Fonts.LargeFont.DrawText(painter, StringTable.Text584+LeftPicked.GetCount(), this.centerX-this.panelWidth/2+11, this.centerY-this.panelHeight/2+2+Fonts.TitleFont.GetLineHeight()/2, 0);
			// The right limit is TimeoutSeconds-(Roster count-rightCards count). For example,
			// 20-(15-5) gives 10. The same quantity caps left picks in Update2, and the header is
			// skipped while Roster is null.
			if (GameBootstrap.Roster!=null)
				Fonts.LargeFont.DrawText(painter, rightCards.GetCount()+StringResources.owa()+(GameBootstrap.TimeoutSeconds-(GameBootstrap.Roster.GetCount()-rightCards.GetCount())), this.centerX+this.panelWidth/2-Fonts.LargeFont.MeasureWidth(rightCards.GetCount()+StringResources.owa()+(GameBootstrap.TimeoutSeconds-(GameBootstrap.Roster.GetCount()-rightCards.GetCount())))-11, this.centerY-this.panelHeight/2+2+Fonts.TitleFont.GetLineHeight()/2, 0);
			Fonts.LargeFont.DrawText(painter, StringTable.Text584+RightPicked.GetCount(), this.centerX+11, this.centerY-this.panelHeight/2+2+Fonts.TitleFont.GetLineHeight()/2, 0);
			int left=this.centerX-this.panelWidth/2+10;
			int top=this.centerY-this.panelHeight/2+5+Fonts.TitleFont.GetLineHeight()+5;
			int width=this.panelWidth-20;
			int height=this.panelHeight-Fonts.TitleFont.GetLineHeight()-10-10;
			GameScreen.Backdrop.DrawLightFrame(painter, left, top, width, height);
			GameScreen.Backdrop.DrawDarkFrame(painter, left+5, top+5, width/2-8, height-10);
			// Clipping to four rows of tiles hides cells scrolled outside the frame. The translate
			// shifts content up by the scroller's offset.
			painter.SetClip(left, top+10, width/2-8, 4*(Hud.dls[0].TileHeight()+5));
			painter.Translate(0, -this.leftScroller.AltHorizontalScroll);
			for (int slot=0; slot<this.leftSlotCount; slot++) {
				// The column count is (width/2-8)/(TileWidth+5), and a slot's column and row are
				// slot%cols and slot/cols. With 4 columns, slot 6 lands in column 2, row 1.
				int x=left+5+5+slot%((width/2-8)/(Hud.dls[0].TileWidth()+5))*(Hud.dls[0].TileWidth()+5);
				int y=top+5+5+(slot/((width/2-8)/(Hud.dls[0].TileWidth()+5)))*(Hud.dls[0].TileHeight()+5);
				// The selected slot uses frame dls[1] and others use dls[0]. Picked slots then get
				// the dls[2] overlay on top.
				if ((this.leftSelected!=-1 && slot==this.leftSelected))
					painter.DrawImageAt(Hud.dls[1], x, y, 0);
				else painter.DrawImageAt(Hud.dls[0], x, y, 0);
				for (int k=0; k<this.LeftPicked.GetCount(); k++) {
					if (((int)this.LeftPicked.GetAt(k)==slot))
						painter.DrawImageAt(Hud.dls[2], x, y, 0);
				}
				if ((this.leftCards!=null && slot<this.leftCards.GetCount())) ((CardView)this.leftCards.GetAt(slot)).Draw(painter, x, y);
				if (slot>=this.leftLimit)
					painter.DrawImageAt(this.lockIcon, x+Hud.dls[0].TileWidth()/2, y+Hud.dls[0].TileHeight()/2, 3);
			}
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawDarkFrame(painter, left+width-5-(width/2-8-1), top+5, width/2-8, height-10);
			painter.SetClip(left+width-5-(width/2-8), top+10, width/2-8, 4*(Hud.dls[0].TileHeight()+5));
			painter.Translate(0, -this.rightScroller.AltHorizontalScroll);
			for (int slot=0; slot<this.rightCards.GetCount(); slot++) {
				int x=left+width-5-(width/2-8)+5+slot%((width/2-8)/(Hud.dls[0].TileWidth()+5))*(Hud.dls[0].TileWidth()+5);
				int y=top+5+5+(slot/((width/2-8)/(Hud.dls[0].TileWidth()+5)))*(Hud.dls[0].TileHeight()+5);
				if ((this.rightSelected!=-1 && slot==this.rightSelected))
					painter.DrawImageAt(Hud.dls[1], x, y, 0);
				else painter.DrawImageAt(Hud.dls[0], x, y, 0);
				for (int k=0; k<this.RightPicked.GetCount(); k++) {
					if (((int)this.RightPicked.GetAt(k)==slot))
						painter.DrawImageAt(Hud.dls[2], x, y, 0);
				}
				if ((this.rightCards!=null && slot<this.rightCards.GetCount())) ((CardView)this.rightCards.GetAt(slot)).Draw(painter, x, y);
			}
			GameScreen.BeginCameraTransform(painter);
			// The bounds check skips the caption when the selected left slot is an empty cell past
			// the card count.
			if ((this.leftSelected!=-1 && this.leftSelected<this.leftCards.GetCount())) {
				DrawableElement card=ItemCatalog.gdb(((short)((CardView)this.leftCards.GetAt(this.leftSelected)).cardId));
				Fonts.BodyFont.DrawText(painter, card.name.ToUpper(), left+10, top+height-30, 0);
			}
			if ((this.rightSelected!=-1 && this.rightSelected<this.rightCards.GetCount())) {
				DrawableElement card=ItemCatalog.gdb(((short)((CardView)this.rightCards.GetAt(this.rightSelected)).cardId));
				Fonts.BodyFont.DrawText(painter, card.name.ToUpper(), left+width-(width/2-8), top+height-30, 0);
			}
			base.Draw(painter);
		}
		/// <summary>
		/// Runs the background screen and scroller animation first. It then treats a drag whose
		/// pointer Y still equals its start Y as a tap on a cell.
		/// </summary>
		public override void Update2()
		{
			if (this.PreviousScreen!=null)
				this.PreviousScreen.Update2();
			this.leftScroller.AnimateAlt();
			this.rightScroller.AnimateAlt();
			if ((GameScreen.IsDragging && GameScreen.PointerY==GameScreen.PointerStartY)) {
				int x=this.centerX-this.panelWidth/2+10, y=this.centerY-this.panelHeight/2+5+Fonts.TitleFont.GetLineHeight()+5, w=(this.panelWidth-20)/2-8, h=this.panelHeight-Fonts.TitleFont.GetLineHeight()-10-10;
				// The pointer's side of centerX picks the grid. Right-side taps return early so
				// the left loop never sees them.
				if ((GameScreen.PointerX>=this.centerX)) {
					for (int slot=0; slot<this.rightCards.GetCount(); slot++) {
						int cellX=x+this.panelWidth-20-5-(this.panelWidth-20)/2+8+5+slot%(w/(Hud.dls[0].TileWidth()+5))*(Hud.dls[0].TileWidth()+5);
						int cellY=y+5+5+(slot/(w/(Hud.dls[0].TileWidth()+5)))*(Hud.dls[0].TileHeight()+5);
						// Subtracting the scroll offset matches the drawn cell position. The
						// PointerY bound rejects taps below the four visible rows, where
						// scrolled-out cells would otherwise match.
						if ((GameScreen.PointInRectInt(cellX, cellY-this.rightScroller.AltHorizontalScroll, Hud.dls[0].TileWidth(), Hud.dls[0].TileHeight())) && GameScreen.PointerY<y+10+4*(Hud.dls[0].TileHeight()+5)) {
							this.rightSelected=slot;
							bool found=false;
							// Tapping an already picked slot removes it, so each tap toggles the
							// pick.
							for (int k=0; k<this.RightPicked.GetCount(); k++) {
								if (((int)this.RightPicked.GetAt(k)==this.rightSelected)) {
									this.RightPicked.RemoveAt(k);
									found=true;
									break;
								}
							}
							if ((!found && this.rightSelected<this.rightCards.GetCount())) {
								// The right picks plus leftCards must stay below leftLimit. For
								// example, with leftLimit 8 and 6 left cards, at most 2 right
								// picks are allowed; a third opens the Text585 dialog.
								if (this.RightPicked.GetCount()+this.leftCards.GetCount()<this.leftLimit)
									this.RightPicked.Add(this.rightSelected);
								else GameScreen.OpenDialog(StringTable.Text585);
							}
						}
					}
					return;
				}
				// Every slot is tested, including locked and empty ones. Only slots holding a card
				// can be added as picks.
				for (int slot=0; slot<this.leftSlotCount; slot++) {
					int cellX=x+5+5+slot%(w/(Hud.dls[0].TileWidth()+5))*(Hud.dls[0].TileWidth()+5);
					int cellY=y+5+5+(slot/(w/(Hud.dls[0].TileWidth()+5)))*(Hud.dls[0].TileHeight()+5);
					if ((GameScreen.PointInRectInt(cellX, cellY-this.leftScroller.AltHorizontalScroll, Hud.dls[0].TileWidth(), Hud.dls[0].TileHeight())) && GameScreen.PointerY<y+10+4*(Hud.dls[0].TileHeight()+5)) {
						this.leftSelected=slot;
						bool found=false;
						for (int k=0; k<this.LeftPicked.GetCount(); k++) {
							if (((int)this.LeftPicked.GetAt(k)==this.leftSelected)) {
								this.LeftPicked.RemoveAt(k);
								found=true;
								break;
							}
						}
						if ((!found && this.leftSelected<this.leftCards.GetCount())) {
							// When Roster is null the limit throws. The empty catch then leaves
							// the tap with neither a pick nor a dialog.
							try {
								if (this.LeftPicked.GetCount()+this.rightCards.GetCount()<GameBootstrap.TimeoutSeconds-(GameBootstrap.Roster.GetCount()-this.rightCards.GetCount()))
									this.LeftPicked.Add(this.leftSelected);
								else GameScreen.OpenDialog(StringTable.Text585);
							} catch {}
						}
					}
				}
			}
		}
		public override void Tick()
		{
			// A touch that begins outside the panel arms IsLocked and consumes the touch. A later
			// drag outside while armed closes the panel.
			if ((GameScreen.IsTouchBegan && !GameScreen.PointInRectInt(this.centerX-this.panelWidth/2, this.centerY-this.panelHeight/2, this.panelWidth, this.panelHeight))) {
				this.IsLocked=true;
				GameScreen.IsTouchBegan=false;
			}
			if ((this.IsLocked && GameScreen.IsDragging && !GameScreen.PointInRectInt(this.centerX-this.panelWidth/2, this.centerY-this.panelHeight/2, this.panelWidth, this.panelHeight))) {
				this.IsLocked=false;
				GameScreen.IsDragging=false;
				this.OnClose();
			}
			this.rightScroller.UpdateAlt();
			this.leftScroller.UpdateAlt();
			base.Tick();
		}
		/// <summary>
		/// Clears selections and picks so the next opening starts empty, then returns control to
		/// the previous screen.
		/// </summary>
		public override void OnClose()
		{
			if (this.PreviousScreen!=null)
				this.PreviousScreen.Show();
			this.isShown=false;
			this.leftSelected=-1;
			this.rightSelected=-1;
			this.LeftPicked.Clear();
			this.RightPicked.Clear();
		}
		private class LeftConfirmAction : IResettable
		{
			public void Execute()
			{
				// Bubble-sorts the boxed slot indices into ascending order using count-1 passes
				// over adjacent pairs.
				for (int pass=0; pass<=(MeldPanel.GetInstance().LeftPicked.GetCount()-2); pass++) {
					for (int k=0; k<=(MeldPanel.GetInstance().LeftPicked.GetCount()-2); k++) {
						if (((int)MeldPanel.GetInstance().LeftPicked.GetAt(k))>((int)MeldPanel.GetInstance().LeftPicked.GetAt(k+1))) {
							int swap=(int)MeldPanel.GetInstance().LeftPicked.GetAt(k+1);
							MeldPanel.GetInstance().LeftPicked.SetAt(((int)MeldPanel.GetInstance().LeftPicked.GetAt(k)), k+1);
							MeldPanel.GetInstance().LeftPicked.SetAt(swap, k);
						}
					}
				}
				// Sends cards from the highest picked index down, skipping entries of -1. The
				// trailing 1 marks the left side, while RightConfirmAction sends 2.
				for (int index=(MeldPanel.GetInstance().LeftPicked.GetCount()-1); index>=0; index--) {
					if (((int)MeldPanel.GetInstance().LeftPicked.GetAt(index))!=-1) {
						CardView card=((CardView)MeldPanel.GetInstance().leftCards.GetAt(((int)MeldPanel.GetInstance().LeftPicked.GetAt(index))));
						PacketSender3.GetInstance().SendShortPairCodeMinus87(((short)card.groupId), ((short)card.cardId), ((sbyte)1));
					}
				}
			}
		}
		private class RightConfirmAction : IResettable
		{
			public void Execute()
			{
				// This mirrors LeftConfirmAction: it sorts RightPicked ascending, then sends each
				// rightCards entry from the highest index down with the side flag 2.
				for (int pass=0; pass<=(MeldPanel.GetInstance().RightPicked.GetCount()-2); pass++) {
					for (int k=0; k<=(MeldPanel.GetInstance().RightPicked.GetCount()-2); k++) {
						if (((int)MeldPanel.GetInstance().RightPicked.GetAt(k))>((int)MeldPanel.GetInstance().RightPicked.GetAt(k+1))) {
							int swap=(int)MeldPanel.GetInstance().RightPicked.GetAt(k+1);
							MeldPanel.GetInstance().RightPicked.SetAt(((int)MeldPanel.GetInstance().RightPicked.GetAt(k)), k+1);
							MeldPanel.GetInstance().RightPicked.SetAt(swap, k);
						}
					}
				}
				for (int index=(MeldPanel.GetInstance().RightPicked.GetCount()-1); index>=0; index--) {
					if (((int)MeldPanel.GetInstance().RightPicked.GetAt(index))!=-1) {
						CardView card=((CardView)MeldPanel.GetInstance().rightCards.GetAt(((int)MeldPanel.GetInstance().RightPicked.GetAt(index))));
						PacketSender3.GetInstance().SendShortPairCodeMinus87(((short)card.groupId), ((short)card.cardId), ((sbyte)2));
					}
				}
			}
		}
		public class CardView
		{
			public int posX=-1, posY=-1;// to draw
			public int startX, startY;
			public int targetX, targetY;// to goto
			public int cardId;
			public int groupId;
			public string label;
			public CardView(int groupId, int cardId, string label)
			{
				this.cardId=cardId;
				this.groupId=groupId;
				this.label=label;
			}
			public void Draw(GuiPainter painter, int x, int y)
			{
				// The first draw snaps the position, start and target to the given cell. A
				// coordinate of 0 counts as unplaced too, so a card at x or y 0 is re-snapped on
				// every draw.
				if (((this.posX==-1 || this.posY==-1) || (this.posX==0 || this.posY==0))) {
					this.posX=x;
					this.posY=y;
					this.startX=x;
					this.startY=y;
					this.targetX=x;
					this.targetY=y;
				}
				// The card image is centred on the animated posX/posY. The label badge instead
				// uses the x and y passed in.
				ItemCatalog.gdb((short)this.cardId).Draw(painter, this.posX+Hud.dls[0].TileWidth()/2, this.posY+Hud.dls[0].TileHeight()/2, 3);
				// A badge is drawn unless the label is null or equals GetString5.
				if ((this.label!=null && !this.label.Equals(StringResources.GetString5()))) {
					int badgeWidth=Hud.dlt[0].TileWidth();
					painter.DrawImageAt(Hud.dlt[0], x+6, y+Hud.dls[0].TileHeight()-6-2, 0);
					int span=badgeWidth;
					// End caps are drawn only when the badge spans at least two dlz tile widths,
					// with the middle stretched between them. For example, a width of 40 with
					// 8-wide caps places the caps at x+6 and x+38 and a 24-wide middle strip at
					// x+14.
					if (span>=(Hud.dlz.TileWidth<<1)) {
						Hud.dlz.cmy(0, x+6, y+Hud.dls[0].TileHeight()-6-2, 0, painter);
						Hud.dlz.cmy(1, x+6+span-Hud.dlz.TileWidth, y+Hud.dls[0].TileHeight()-6-2, 0, painter);
						painter.DrawTextureFlippedInt(Hud.dlt[1], x+6+Hud.dlz.TileWidth, y+Hud.dls[0].TileHeight()-6-2, span - (Hud.dlz.TileWidth << 1), Hud.dlt[1].TileHeight(), 0);
					}
				}
			}
			/// <summary>
			/// Each call closes half the remaining gap, snapping once half rounds to 0. For
			/// example, 0 toward 10 goes 5, 7, 8, 9, 10.
			/// </summary>
			public void Animate()
			{
				if (this.posX!=this.targetX) {
					if ((this.targetX-this.posX>>1)==0)
						this.posX=this.targetX;
					else this.posX+=this.targetX-this.posX>>1;
				}
				if (this.posY!=this.targetY) {
					if ((this.targetY-this.posY>>1)==0)
						this.posY=this.targetY;
					else this.posY+=this.targetY-this.posY>>1;
				}
			}
			/// <summary>
			/// The target is the cell's top-left, found by subtracting half a tile, so x and y name
			/// the card's centre.
			/// </summary>
			public void SetTarget(int x, int y)
			{
				this.targetX=x-Hud.dls[0].TileWidth()/2;
				this.targetY=y-Hud.dls[0].TileHeight()/2;
			}
		}
	}
}
