using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Gameplay;
using Network;

namespace Game.Screens
{
	public class MatchBoard : BaseScreen
	{
		private static MatchBoard instance;

		public Actor[] Players = new Actor[2];

		public bool FirstTurn;

		public int TurnTime = -1;

		public ObjectList PlacedCards = new ObjectList();

		public ObjectList Pairs = new ObjectList();

		public int FirstTarget;

		public int SecondTarget;

		public int RequestMode = -1;

		public int RequestFirstId;

		public int RequestSecondId;

		public short RequestExtra = -1;

		public static MatchBoard GetInstance3()
		{
			if (instance == null)
			{
				instance = new MatchBoard();
			}
			return instance;
		}

		public void Clear()
		{
			Players = new Actor[2];
			PlacedCards = new ObjectList();
			Pairs = new ObjectList();
			FirstTurn = true;
			TurnTime = -1;
			FirstTarget = SecondTarget = 0;
		}

		public void Enter(Actor actor, int x, int y, bool flipped, int slot)
		{
			Players[slot] = actor;
			Enter();
		}

		public void SwitchTurn(bool isFirst, int turn)
		{
			FirstTurn = isFirst;
			TurnTime = turn;
		}

		public void ConfirmPair(sbyte card, sbyte pairCard)
		{
			Pairs.Add(new int[] { card, pairCard });
		}

		public void SetTargets(int first, int second)
		{
			FirstTarget = first;
			SecondTarget = second;
		}

		public void PlaceCard(int card, int position)
		{
			PlacedCards.Add(new int[] { card, position });
		}

		public void RequestMatch(int mode, int firstId, int secondId, short extra)
		{
			RequestMode = mode;
			RequestFirstId = firstId;
			RequestSecondId = secondId;
			RequestExtra = extra;
		}

		public void HandleLevelChange(int playerId)
		{
			for (int i = 0; i < Players.Length; i++)
			{
				if (Players[i] != null && Players[i].Team == playerId)
				{
					Players[i] = null;
				}
			}
			if (playerId == GameBootstrap.Connection.Team && GameScreen.CurrentScene == this)
			{
				MainScene.GetInstance().Show();
			}
		}

		public override void Update2()
		{
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginFixedTransform(painter);
			for (int i = 0; i < Players.Length; i++)
			{
				if (Players[i] != null)
				{
					string score = string.Concat((i == 0) ? FirstTarget : SecondTarget);
					Fonts.Default.DrawText(painter, Players[i].Label + StringResources.GetString86() + score, (float)(20 + i * (GameScreen.ScreenWidth / 2)), 20f, 0);
				}
			}
			Fonts.Default.DrawText(painter, (FirstTurn ? Players[0] : Players[1]) == null ? StringResources.GetString5() : (FirstTurn ? Players[0] : Players[1]).Label, (float)(GameScreen.ScreenWidth / 2), 40f, 2);
			for (int i = 0; i < PlacedCards.GetCount(); i++)
			{
				int[] placed = (int[])PlacedCards.GetAt(i);
				Fonts.Default.DrawText(painter, string.Concat(placed[0]), (float)(20 + placed[1] % 8 * 30), (float)(70 + placed[1] / 8 * 30), 0);
			}
			base.Draw(painter);
		}
	}
}
