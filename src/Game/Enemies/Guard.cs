/*
 * Enemy guard that patrols a random area. When IsChasing is set and the active city differs from
 * the connection's team, it runs at the player's position. A QuitAction dialog is shown once when
 * it comes within 24 units of the player. Level, TargetId, IsChasing, HasAlerted and HomePoint are
 * static, so every guard shares them. Each constructed guard also raises Level, which speeds up
 * later chases.
 */
using Core;
using Network;
using App.Dialogs;
namespace Game.Enemies
{
	public class Guard : Gameplay.CreatureUnit
	{
		public static sbyte Level = 0;
		public static short TargetId = -1;
		public static bool IsChasing = false;
		public static bool HasAlerted = false;
		public static GridPoint HomePoint;
		public Guard()
		{
		}
		public Guard(int id, sbyte kind) : base(0, 0, id, kind)
		{
			Level++;
		}
		public override void PlaceAtStart()
		{
			SetPosition((TownScreen.scoreOffset + 3) * 24 + RandomOffset(), 48 + TrigMath.RandomUpTo(30) * 4);
		}
		public int RandomOffset()
		{
			// Multiplying by 6 and then 4 gives steps of 4 across 24 units per free column. For
			// example, 10 free columns allow offsets up to about 240.
			return TrigMath.RandomUpTo((GameState.MapColumns - TownScreen.levelOffset - TownScreen.scoreOffset - 5) * 6) * 4;
		}
		private class QuitAction : IResettable
		{
			public void Execute()
			{
				TownScreen.GetInstance().ClearPending();
				GameScreen.CloseOverlays();
			}
			public QuitAction()
			{
			}
		}
		public override void UpdateAggro()
		{
			// HasAlerted is never cleared here, so the dialog appears once for all guards
			// together.
			if (IsChasing && TownScreen.activeCityId != GameBootstrap.Connection.Team)
			{
				if (Step < 3)
				{
					ResetMovement();
				}
				if (!HasAlerted && TrigMath.Abs(GameBootstrap.Connection.X - X) <= 24 && TrigMath.Abs(GameBootstrap.Connection.Y - Y) <= 24)
				{
					HasAlerted = true;
					GameScreen.ShowDialog(StringTable.Text117, new Guard.QuitAction());
				}
			}
			// Clearing the shared target stops hunting at once, even for a guard already heading
			// home.
			if (TargetId == -1)
			{
				IsHunting = false;
				return;
			}
			if (!CanPursue || IsHunting)
			{
				return;
			}
			IsHunting = true;
		}
		public override void ChooseTarget()
		{
			Target2 = new GridPoint();
			PickRandomTarget();
		}
		public override void PickRandomTarget()
		{
			if (IsChasing && TownScreen.activeCityId != GameBootstrap.Connection.Team)
			{
				// The base step is 4 when health is above 20 and pursuit is off, otherwise 3, plus
				// Level. For example, Level 2 gives 6 or 5.
				if (HealthPercent > 20 && !CanPursue)
				{
					Step = 4;
				}
				else
				{
					Step = 3;
				}
				Step += Level;
				SetTarget(new GridPoint(GameBootstrap.Connection.X, GameBootstrap.Connection.Y));
				return;
			}
			if (IsHunting)
			{
				Step = 2;
				SetTarget(HomePoint);
				return;
			}
			SetTarget(new GridPoint(288 + TrigMath.RandomUpTo(126) * 4, 24 + TrigMath.RandomUpTo(36) * 4));
		}
		public override void ResetMovement()
		{
			// When not hunting, RandomBelow(2) == 0 gives a 200-tick pause about half the time.
			if (!IsHunting && TrigMath.RandomBelow(2) == 0)
			{
				PauseTicks = 200;
			}
			// Reaching within 18 units of HomePoint ends the hunt. The shared TargetId is cleared
			// only if UseStorageItem accepts it.
			if (IsHunting && TrigMath.Distance(HomePoint.X, HomePoint.Y, X, Y) < 18)
			{
				IsHunting = false;
				CanPursue = false;
				PauseTicks = 200;
				if (TownScreen.GetInstance().UseStorageItem(TargetId, Team))
				{
					TargetId = -1;
				}
			}
			base.ResetMovement();
			// This is written after the base call, so a chasing guard leaves this method with no
			// pause.
			if (IsChasing && TownScreen.activeCityId != GameBootstrap.Connection.Team)
			{
				PauseTicks = 0;
			}
		}
	}
}
