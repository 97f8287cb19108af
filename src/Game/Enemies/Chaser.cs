/*
 * Enemy that roams a random area near the town's lower bound. Once the shared TargetId is set, it
 * returns to SpawnPoint and hands the target over through UseStorageItem. TargetId, SpawnPoint and
 * SpawnCount are static, so every Chaser shares them.
 */
using Core;
using App.Dialogs;
namespace Game.Enemies
{
	public class Chaser : Gameplay.CreatureUnit
	{
		public static sbyte SpawnCount = 0;
		public static sbyte Difficulty2 = 5;
		public static GridPoint SpawnPoint;
		public static GridPoint ExitPoint;
		public static short TargetId = -1;
		public Chaser()
		{
		}
		public Chaser(int id, sbyte kind) : base(0, 0, id, kind)
		{
			SpawnCount++;
		}
		public override void PlaceAtStart()
		{
			SetPosition(TownScreen.lowerBound.X + 48, TownScreen.lowerBound.Y + 24 + TrigMath.RandomUpTo(12) * 4);
		}
		public override void ChooseTarget()
		{
			Target2 = new GridPoint();
			if (!IsHunting)
			{
				SetTarget(new GridPoint(TownScreen.lowerBound.X + 12 + TrigMath.RandomUpTo((TownScreen.scoreOffset - 1) * 6) * 4, TownScreen.lowerBound.Y + 12 + TrigMath.RandomUpTo(18) * 4));
				return;
			}
			MoveToSpawn();
		}
		private void MoveToSpawn()
		{
			SetTarget(SpawnPoint);
		}
		public override void UpdateAggro()
		{
			if (!CanPursue || IsHunting)
			{
				return;
			}
			if (TargetId != -1)
			{
				IsHunting = true;
			}
		}
		public override void ResetMovement()
		{
			base.ResetMovement();
			// Arrival means within 20 units horizontally and 15 vertically. TargetId is cleared
			// for all Chasers only if UseStorageItem succeeds.
			if (IsHunting && TrigMath.Abs(SpawnPoint.X - X) < 20 && TrigMath.Abs(SpawnPoint.Y - Y) < 15)
			{
				IsHunting = false;
				CanPursue = false;
				if (TownScreen.GetInstance().UseStorageItem(TargetId, Team))
				{
					TargetId = -1;
				}
			}
			// This is applied after every reset, whatever the base set. For example, UnitType 52
			// gives 100 + 50 * 2 = 200.
			PauseTicks = 100 + 50 * (UnitType - 50);
		}
	}
}
