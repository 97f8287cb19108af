/*
 * Creature that roams around the middle of the map. CenterX, CenterY and ColumnCount are static,
 * so every instance shares them and each PlaceAtStart recomputes them. Members of the team's own
 * group start exactly at the centre. Others start at a target chosen by ChooseTarget, or at a
 * random point when GameState.iqr rejects the position.
 */
using Core;
using Network;
using App.Dialogs;
namespace Game.Screens
{
	public class Wanderer2 : HunterCreature
	{
		public static int Created;
		public static GridPoint Center;
		public static int CenterX;
		public static int CenterY;
		public static int ColumnCount;
		public Wanderer2(int id, sbyte kind, sbyte group) : base(0, 0, id, kind)
		{
			GroupId = group;
			SpawnType = 0;
			Created++;
		}
		public override void PlaceAtStart()
		{
			Target2 = new GridPoint();
			// Converts map tiles to units at 24 per tile. For example, 40 columns give a CenterX
			// of 480.
			CenterX = GameState.MapColumns * 24 / 2;
			CenterY = GameState.MapRows * 24 / 2;
			ColumnCount = GameState.MapColumns - TownScreen.scoreOffset - TownScreen.levelOffset;
			if (GroupId == Team)
			{
				X = StartX = Target2.X = CenterX;
				Y = StartY = Target2.Y = CenterY;
				return;
			}
			Target2.X = CenterX;
			Target2.Y = CenterY;
			ChooseTarget();
			if (GameState.iqr(X, Y))
			{
				// Each axis uses the difference of two random draws, so the offset can land on
				// either side of the centre. For example, ColumnCount 23 gives (20 / 2) * 24 =
				// 240, so X lies in about ±240.
				SetTarget(new GridPoint(CenterX + TrigMath.RandomUpTo((ColumnCount - 3) / 2 * 24) - TrigMath.RandomUpTo((ColumnCount - 3) / 2 * 24), CenterY + TrigMath.RandomUpTo(GameState.MapRows / 2 * 24) - TrigMath.RandomUpTo(GameState.MapRows / 2 * 24)));
			}
			// Position, Start anchor and target all end up on the same point.
			X = StartX = Target2.X;
			Y = StartY = Target2.Y;
		}
		/// <summary>
		/// The target argument is ignored; this draws the same random point around the centre as
		/// PickRandomTarget.
		/// </summary>
		public override void MoveToTarget(GridPoint target)
		{
			SetTarget(new GridPoint(CenterX + TrigMath.RandomUpTo((ColumnCount - 3) / 2 * 24) - TrigMath.RandomUpTo((ColumnCount - 3) / 2 * 24), CenterY + TrigMath.RandomUpTo(GameState.MapRows / 2 * 24) - TrigMath.RandomUpTo(GameState.MapRows / 2 * 24)));
		}
		public override void PickRandomTarget()
		{
			SetTarget(new GridPoint(CenterX + TrigMath.RandomUpTo((ColumnCount - 3) / 2 * 24) - TrigMath.RandomUpTo((ColumnCount - 3) / 2 * 24), CenterY + TrigMath.RandomUpTo(GameState.MapRows / 2 * 24) - TrigMath.RandomUpTo(GameState.MapRows / 2 * 24)));
		}
	}
}
