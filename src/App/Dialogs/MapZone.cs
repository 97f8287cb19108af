/*
 * Places a map zone actor on the tile grid and handles its drawing, tapping and tile marking. The
 * constructor snaps the start position to whole tiles and takes the first cell image's width and
 * height as PosY and Range. It then shifts X sideways until no entry in GameState.Zones shares its
 * position. Mode 0 draws the sorted cells as stacked images, while modes 1 and 2 drive one
 * PathWalker and register an AnimatedSprite for the zone type. Activate stamps the grid area into
 * the map once. In modes 0 and 2, a tap inside the touch area fills the FormationEditor with one
 * icon per target, whose action sends the chosen index and zone type through PacketSender4.
 */
using System;
using Gameplay;
using Network;
using Game;
using App.Localization;
using Core;
using UnityEngine;

namespace App.Dialogs
{
    public class MapZone : Actor
    {
        public int ZoneType;
        public string Label3;
        /// <summary>
        /// Sprite ids drawn at the zone. In mode 0 the constructor sorts this same array in place,
        /// so the caller's array is reordered too.
        /// </summary>
        public short[] cells;
        /// <summary>
        /// Item ids offered when the zone is tapped. Each becomes one icon whose action carries its
        /// index in this array.
        /// </summary>
        public short[] targets;
        /// <summary>
        /// Mode 0 paints the cells and reacts to taps, 1 runs and paints a walker, and 2 runs a
        /// walker and reacts to taps. Other values get only the label and the grid stamp.
        /// </summary>
        public sbyte mode;
        private ObjectList walkers = new ObjectList();
        /// <summary>
        /// Offset of the tappable rectangle from the sprite's top-left corner (X - PosY / 2, Y -
        /// Range), with Tag as its width and Flags as its height. gridArea follows the same
        /// convention.
        /// </summary>
        private GridPoint touchArea = new GridPoint();
        private GridPoint gridArea = new GridPoint();
        private bool tapped;
        /// <summary>
        /// Set after the first grid stamp so that Activate writes tiles only once.
        /// </summary>
        private bool gridApplied;
        public MapZone()
        {
        }
        public MapZone(int zoneType, string label, short[] zoneCells, short[] zoneTargets, sbyte zoneMode, int startX, int startY, GridPoint touchRect, GridPoint gridRect)
        {
            Direction = 11;
            ZoneType = zoneType;
            Label3 = label;
            cells = zoneCells;
            targets = zoneTargets;
            mode = zoneMode;
            // Snaps down to a tile boundary. With a TileSize of 24, a startX of 50 gives 2 * 24 =
            // 48.
            X = startX / GameState.TileSize * GameState.TileSize;
            Y = startY / GameState.TileSize * GameState.TileSize;
            // PosY takes the first cell image's width and Range its height. An empty zoneCells
            // array throws here.
            PosY = (short)PathWalker.LoadSprite(zoneCells[0]).Image.GetWidth();
            Range = (short)PathWalker.LoadSprite(zoneCells[0]).Image.GetHeight();
            touchArea = touchRect;
            gridArea = gridRect;
            // PosX is the sprite height minus the grid area's Y and half of its Flags height.
            PosX = (short)(Range - (gridRect.Y + (int)gridRect.Flags / 2));
            // The step starts as one sprite width to the right.
            int step = PosY;
            for (int x = 0; x < GameState.Zones.GetCount(); x++)
            {
                try
                {
                    MapZone zone = (MapZone)GameState.Zones.GetAt(x);
                    // A zone at the same snapped spot pushes this one along by step. Setting x to
                    // -1 restarts the scan so the new spot is checked against every zone again.
                    bool flag = zone.X == X && zone.Y == Y;
                    if (flag)
                    {
                        int nextX = X + step;
                        // Past the map's right edge in pixels, the step flips to one width
                        // leftward and stays negative for later moves.
                        bool flag2 = nextX > GameState.MapWidth * GameState.TileSize;
                        if (flag2)
                        {
                            step = -PosY;
                            nextX = X + step;
                        }
                        X = nextX / GameState.TileSize * GameState.TileSize;
                        x = -1;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Mode 0 only sorts its cells and gets no walker.
            if (zoneMode == 0)
			{
				SortCells();
				return;
			}
			if (zoneMode != 1 && zoneMode != 2)
			{
				return;
			}
			// Modes 1 and 2 get one walker at the zone's snapped position, typed by zoneType.
			PathWalker walker = new PathWalker();
			walker.TypeId = (short)zoneType;
			walker.PositionX = X / GameState.TileSize * GameState.TileSize;
			walker.PositionY = Y / GameState.TileSize * GameState.TileSize;
            walkers.Add(walker);
            // Drops the first registered animation with this zone type before adding the new one,
            // so the type maps to this zone's cells.
            for (int i = 0; i < PathWalker.Animations.GetCount(); i++)
			{
				PathWalker.AnimatedSprite sprite = (PathWalker.AnimatedSprite)PathWalker.Animations.GetAt(i);
				if (sprite.FrameGroupId == zoneType)
				{
					PathWalker.Animations.RemoveAt(i);
					break;
				}
			}
			PathWalker.Animations.Add(new PathWalker.AnimatedSprite((short)zoneType, zoneCells));
		}
		public override void Activate()
		{
			// The grid stamp runs once, and only after the sprite has a nonzero width and height.
			bool flag = !this.gridApplied && Range != 0 && PosY != 0;
			if (flag)
			{
				// The sprite is centered on X, so its left side is X - PosY / 2; gridArea.X is
				// added, the result is snapped to a tile, and one is added. With TileSize 24, X
				// 240, PosY 48, gridArea.X 0 and Tag 48, this gives x 217, x2 265 and columns (265
				// - 217) / 24 + 1 = 3.
				int x = (X - PosY / 2 + this.gridArea.X) / GameState.TileSize * GameState.TileSize + 1;
				int x2 = (X - PosY / 2 + this.gridArea.X + (int)this.gridArea.Tag) / GameState.TileSize * GameState.TileSize + 1;
				int columns = (x2 - x) / GameState.TileSize + 1;
				int rows = (int)this.gridArea.Flags / GameState.TileSize + 1;
				// With a zero Tag or Flags no tiles are written, yet gridApplied is still set, so
				// no later call tries again.
				bool flag2 = this.gridArea.Tag != 0 && this.gridArea.Flags != 0;
				if (flag2)
				{
					for (int y = 0; y < columns * rows; y++)
					{
						// y walks the cells row by row. y % columns picks the column and y /
						// columns the row, measured down from the sprite top Y - Range plus
						// gridArea.Y.
						GameState.SetTile((x + y % columns * GameState.TileSize) / GameState.TileSize, Mathf.Abs(Y - Range + this.gridArea.Y + y / columns * GameState.TileSize) / GameState.TileSize, 88);
					}
				}
				this.gridApplied = true;
			}
			bool flag3 = this.mode == 0 || this.mode == 2;
			if (flag3)
			{
				// A tap counts only on the main scene, with no overlay and the editor not showing.
				// It must fall inside touchArea, converted to screen coordinates by subtracting
				// the camera view.
				bool flag4 = GameScreen.IsTouchBegan && GameScreen.CurrentScene != FormationEditor.GetInstance() && GameScreen.OverlayScreen == null && GameScreen.CurrentScene == MainScene.GetInstance() && GameScreen.PointInRectFloat(X - PosY / 2 + this.touchArea.X - CameraViewport.GetShared().ViewX, Y - Range + this.touchArea.Y - CameraViewport.GetShared().ViewY, (float)this.touchArea.Tag, (float)this.touchArea.Flags);
				if (flag4)
				{
					tapped = true;
					// Clears the touch so that handlers checked later do not see it.
					GameScreen.IsTouchBegan = false;
				}
				bool flag5 = this.tapped;
				if (flag5)
				{
					this.tapped = false;
					// One icon per target. Each ZoneAction stores the target's index and this
					// zone's type for the packet.
					ObjectList items = new ObjectList();
					for (int k = 0; k < this.targets.Length; k++)
					{
						items.Add(new MapZone.ZoneIcon(this.targets[k], StringResources.GetString5(), new MapZone.ZoneAction(k, ZoneType)));
					}
					bool flag6 = MainScene.ActiveZone != this;
					if (flag6)
					{
						MainScene.ActiveZone = this;
					}
					FormationEditor.GetInstance().SetItems(items);
					// The editor panel is placed at the zone's screen position, halfway up the
					// sprite.
					FormationEditor.GetInstance().panelX = (int)(X - CameraViewport.GetShared().ViewX);
					FormationEditor.GetInstance().panelY = (int)(Y - Range / 2 - CameraViewport.GetShared().ViewY);
					FormationEditor.GetInstance().activeTarget = new GridPoint();
				}
			}
			bool flag7 = this.mode == 1 || this.mode == 2;
			if (flag7)
			{
				// Walkers run only in modes 1 and 2, matching the constructor, which creates one
				// only then.
				for (int r = 0; r < this.walkers.GetCount(); r++)
				{
					((PathWalker)this.walkers.GetAt(r)).Activate();
				}
			}
		}
		public override void Paint(GuiPainter g)
		{
			// Nothing is painted while the formation editor is the current scene.
			bool flag = GameScreen.CurrentScene == FormationEditor.GetInstance();
			if (!flag)
			{
				// The label uses the highlight font when the zone type equals the connection's
				// team. It sits one line height above the sprite top.
				bool flag2 = this.ZoneType == GameBootstrap.Connection.Team;
				if (flag2)
				{
					Fonts.Highlight.DrawText(g, this.Label3, (float)X, (float)Y - Range - Fonts.Highlight.GetLineHeight(), 2);
				}
				else
				{
					Fonts.Normal.DrawText(g, this.Label3, (float)X, (float)Y - Range - Fonts.Normal.GetLineHeight(), 2);
				}
				bool flag3 = this.mode == 0;
				if (flag3)
				{
					// All cells share one bottom-centered anchor at X, Y and are drawn in sorted
					// id order, so later ids paint over earlier ones.
					for (int i = 0; i < this.cells.Length; i++)
					{
						g.DrawImageAt(PathWalker.LoadSprite(this.cells[i]).Image, (float)X, (float)Y, (int)GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
					}
				}
				else
				{
					bool flag4 = this.mode == 1 || this.mode == 2;
					if (flag4)
					{
						for (int j = 0; j < this.walkers.GetCount(); j++)
						{
							((PathWalker)this.walkers.GetAt(j)).Paint(g);
						}
					}
				}
			}
		}
		public override void DrawOverlay(GuiPainter g, int x, int y, bool selected)
		{
			// Uses the same stacking as Paint, but at a caller-given point shifted down a quarter
			// of the sprite height, and the label is always highlighted.
			Fonts.Highlight.DrawText(g, this.Label3, (float)x, (float)y - Range + Range / 4 - Fonts.Highlight.GetLineHeight(), 2);
			for (int j = 0; j < this.cells.Length; j++)
			{
				g.DrawImageAt(PathWalker.LoadSprite(this.cells[j]).Image, (float)x, (float)(y + Range / 4), (int)GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
			}
		}
		private void SortCells()
		{
			// Exchange sort into ascending order, in place. It swaps whenever a later cell is
			// smaller than the current one, so position i ends with the minimum of the rest; for
			// example, {5, 2, 7} becomes {2, 5, 7}.
			for (int i = 0; i < this.cells.Length; i++)
			{
				for (int j = i; j < this.cells.Length; j++)
				{
					bool flag = this.cells[j] < this.cells[i];
					if (flag)
					{
						short swap = this.cells[i];
						this.cells[i] = this.cells[j];
						this.cells[j] = swap;
					}
				}
			}
		}
		public void PaintGrid()
		{
			// Walks the same tile cells as the stamp in Activate but writes 80, with neither the
			// zero-size checks nor the once-only flag.
			int x = (X - PosY / 2 + this.gridArea.X) / GameState.TileSize * GameState.TileSize + 1;
			int x2 = (X - PosY / 2 + this.gridArea.X + (int)this.gridArea.Tag) / GameState.TileSize * GameState.TileSize + 1;
			int columns = (x2 - x) / GameState.TileSize + 1;
			int rows = (int)this.gridArea.Flags / GameState.TileSize + 1;
			for (int y = 0; y < columns * rows; y++)
			{
				GameState.SetTile((x + y % columns * GameState.TileSize) / GameState.TileSize, Mathf.Abs(Y - Range + this.gridArea.Y + y / columns * GameState.TileSize) / GameState.TileSize, 80);
			}
		}
		/// <summary>
		/// Menu entry that draws the target item's catalog icon. Its label and action go to
		/// DrawCommand.
		/// </summary>
		private class ZoneIcon : DrawCommand
		{
			private short itemId;
			public ZoneIcon(short id, string label, IResettable action) : base(label, action)
			{
				this.itemId = id;
			}
			public override void Render(GuiPainter g, int x, int y)
			{
				g.DrawImageAt(ItemCatalog.GetItem(this.itemId).Icon, (float)x, (float)y, 3);
			}
		}
		private class ZoneAction : IResettable
		{
			private int index;
			private int zoneType;
			public ZoneAction(int targetIndex, int type)
			{
				this.index = targetIndex;
				this.zoneType = type;
			}
			public void Execute()
			{
				// Sends 3, the zone type and the target index narrowed to sbyte, so indexes above
				// 127 wrap.
				PacketSender4.GetInstance().SendSbyteIntSbyte(3, this.zoneType, (sbyte)this.index);
			}
		}
	}

}
