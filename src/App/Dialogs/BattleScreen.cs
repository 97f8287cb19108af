using System;
using App.Core;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;
using ItemSlot = Network.ItemSlot;

namespace App.Dialogs
{
	public class BattleScreen : BaseScreen
	{
		public static BattleScreen Instance = null;
		private DrawCommand exitCommand;
		private DrawCommand retryCommand;
		private DrawCommand closeCommand;
		public static TextureImage ProgressTrack = null;
		public static TextureImage ProgressFrame = null;
		public static TextureImage ProgressFill = null;
		public static TileSheet LineSprite = null;
		public static TileSheet ArrowSprite = null;
		public static TileSheet PanelFrame = null;
		public int ScrollOffset;
		public int TargetX;
		public int TargetY;
		public int TargetCenterX;
		private int panelWidth;
		public bool IsPaused2;
		public bool IsSelectionLocked;
		private TextureImage[] pieceImages;
		private int moveCount;
		private sbyte[] slotStates;
		private int[][] piecePositions;
		private int[][] pieceAngles;
		private long roundStartTime;
		private long[] pieceTimes;
		private short timeLimit;
		private int startDelay;
		private int markerX;
		private int markerY;
		private int dragIndex;
		private bool hintDismissed = false;
		public bool IsRefreshPending = false;
		public bool IsRetryRequested = false;

		public static BattleScreen GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new BattleScreen();
		}

		public SegmentChain CurrentEncounter = new SegmentChain();
		private readonly ObjectList pieces = new ObjectList();
		private readonly ObjectList slots = new ObjectList();
		private readonly ObjectList placed = new ObjectList();
		private readonly ObjectList markers = new ObjectList();

		public BattleScreen()
		{
			exitCommand = new DrawCommand(StringTable.Exit, 0, this);
			closeCommand = new DrawCommand(StringTable.Close, 1, this);
			retryCommand = new DrawCommand(StringTable.Retry, 7, this);
			ItemDown = exitCommand;
			panelWidth = 530;
			IsRetryRequested = false;
		}

		public override void OnPointer(int command, int value)
		{
			switch (command)
			{
				case 0:
					{
						if (GameBootstrap.Connection.State != 2 && GameBootstrap.Connection.State != 13)
						{
							MainScene.GetInstance().Show();
						}
						NetworkSender.GetInstance().SendRefresh();
						ItemDown = null;
						if (!BotController.IsActive())
						{
							GameScreen.OpenWaitBox();
						}
						break;
					}

				case 1:
					{
						NetworkSender.GetInstance().SendStop();
						if (!BotController.IsActive())
						{
							GameScreen.OpenWaitBox();
						}
						break;
					}

				case 2:
					{
						ApplyRoundCost();
						NetworkSender.GetInstance().SendStop();
						break;
					}

				case 3:
					{
						break;
					}

				case 4:
					{
						ApplyRoundCost();
						break;
					}

				case 5:
					{
						Audio.Stop();
						break;
					}

				case 6:
					{
						ItemDown = null;
						BotController.GetInstance().Reset();
						BotController.GetInstance().SetTargetMap(GameState.CurrentMap);
						BotController.GetInstance().state = 3;
						BotController.GetInstance().SetPhase(1);
						if (BotController.GetInstance().nextBreakTime == 0L)
						{
							BotController.GetInstance().nextBreakTime = Network2.CurrentTime() + BotController.GetInstance().breakInterval;
						}
						Audio.Start(BotController.GetInstance());
						break;
					}

				case 7:
					{
						IsRetryRequested = true;
						ApplyRoundCost();
						NetworkSender.GetInstance().SendStop();
						break;
					}
			}
		}

		protected void ApplyRoundCost()
		{
			GameBootstrap.Connection.RestoreTile();
			if (GameBootstrap.Connection.Layer == Walker.DefaultLayer)
			{
				GameBootstrap.Connection.X -= 18;
			}
			else
			{
				GameBootstrap.Connection.X += 18;
			}
			GameBootstrap.Connection.Y -= 10;
			CameraViewport.SetEdgeMargin(GameScreen.ScreenWidth / 10);
			MainScene.ActivePanels.Remove(CurrentEncounter);
			MainScene.GetInstance().Show();
		}

		protected void AddRecord(Actor actor)
		{
			SegmentChain existing = FindEntry(actor.Team);
			if (existing != null)
			{
				MainScene.ActivePanels.Remove(existing);
			}
			SegmentChain chain = new SegmentChain();
			if (actor.Team == GameBootstrap.Connection.Team)
			{
				GameScreen.CloseOverlays();
				CurrentEncounter = chain;
				ScrollOffset = panelWidth / 2;
			}
			else
			{
				chain = new SegmentChain();
			}
			MainScene.ActivePanels.Add(chain);
			if (actor.Team != GameBootstrap.Connection.Team)
			{
				chain.Owner = actor;
				chain.NeedsReset = true;
			}
			else
			{
				chain.Attach(actor);
			}
		}

		public bool BeginMove(int tileX, int tileY)
		{
			markerY = GameScreen.ScreenHeight / 2;
			if (markerY > GameScreen.ScreenHeight - 70)
			{
				markerY = GameScreen.ScreenHeight - 70;
			}
			markerX = 60;
			if (markerX < (GameScreen.ScreenWidth - GameState.MapColumns * 24) / 2 + 50)
			{
				markerX = (GameScreen.ScreenWidth - GameState.MapColumns * 24) / 2 + 50;
			}
			moveCount = 0;
			int tileIndex = GameState.GetTileIndex(tileX, tileY);
			if (GameState.TileMap[tileIndex + 1] == 100 || GameState.TileMap[tileIndex + 1] == 13 || GameState.TileMap[tileIndex + 1] == 16)
			{
				GameBootstrap.Connection.Layer = Walker.DefaultLayer;
				markerX = GameScreen.ScreenWidth - markerX;
			}
			else
			{
				GameBootstrap.Connection.Layer = Walker.BaseLayer;
			}
			GameBootstrap.Connection.TryEnterTile(tileX, tileY);
			IsSelectionLocked = false;
			NetworkSender.GetInstance().SendStart();
			if (!BotController.IsActive())
			{
				GameScreen.OpenWaitBox();
			}
			ItemLeft = retryCommand;
			GameScreen.ClearKeyHeld();
			return true;
		}

		public override void Update2()
		{
			MainScene.GetInstance().Update2();
			if (CurrentEncounter.Boosting && !CurrentEncounter.Reversed)
			{
				for (int i = 0; i < pieceImages.Length; i++)
				{
					if (pieceTimes[i] != 0L && (Environment.TickCount - pieceTimes[i]) / 1000L >= 2L && slotStates[i] == -1 || timeLimit == -1)
					{
						SubmitSequence(i, false);
					}
				}
				if (GameBootstrap.Connection.State == 2)
				{
					startDelay--;
					if (startDelay < 0)
					{
						startDelay = 0;
						CurrentEncounter.SetAnchor(1);
					}
				}
				UpdateMarkers();
				if (Environment.TickCount - roundStartTime >= timeLimit && placed.GetCount() < slots.GetCount())
				{
					SubmitSequence(0, false);
				}
				for (int i = 0; i < pieces.GetCount(); i++)
				{
					((DraggableTile)pieces.GetAt(i)).Animate();
				}
			}
		}

		public override void OnKey(int key)
		{
			if (CurrentEncounter.Boosting && !CurrentEncounter.Reversed)
			{
				switch (key)
				{
					case 50:
					case 52:
					case 54:
					case 56:
						{
							GameScreen.KeyDown[key - 48] = true;
							break;
						}
				}
			}
			else
			{
				((Controller)MainScene.GetInstance()).OnKey(key);
			}
		}

		public override void Tick()
		{
			HandleDrag();
			base.Tick();
		}

		private void HandleDrag()
		{
			for (int i = 0; i < pieces.GetCount(); i++)
			{
				DraggableTile tile = (DraggableTile)pieces.GetAt(i);
				if (GameScreen.PointInRectFloat(tile.PosX - CameraViewport.GetShared().ViewX - tile.Width / 2, tile.PosY - CameraViewport.GetShared().ViewY - tile.Height / 2, tile.Width, tile.Height) && GameScreen.IsTouchBegan)
				{
					GameScreen.IsTouchBegan = false;
					IsLocked = true;
					dragIndex = i;
				}
			}
			if (IsLocked)
			{
				DraggableTile dragged = (DraggableTile)pieces.GetAt(dragIndex);
				dragged.SetTarget(GameScreen.PointerX, GameScreen.PointerY);
				if (GameScreen.IsDragging)
				{
					IsLocked = false;
					dragged.SnapHome();
					if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - (pieceImages[0].TileWidth() + 10) * slots.GetCount() / 2, GameScreen.ViewHeight - Controller.Stage - 90, (pieceImages[0].TileWidth() + 10) * slots.GetCount(), pieceImages[0].TileHeight() + 5))
					{
						SubmitSequence(dragIndex, true);
					}
					GameScreen.IsDragging = false;
				}
			}
			if (slots.GetCount() != 0 && Environment.TickCount - roundStartTime >= timeLimit)
			{
				SubmitSequence(0, false);
			}
		}

		public void SubmitSequence(int pieceIndex, bool byUser)
		{
			if (slots.GetCount() > 0 && pieceIndex < pieces.GetCount() && placed.GetCount() < slots.GetCount())
			{
				try
				{
					DraggableTile slot = (DraggableTile)slots.GetAt(placed.GetCount());
					slot.Image = ((DraggableTile)pieces.GetAt(pieceIndex)).Image;
					slot.Index = ((DraggableTile)pieces.GetAt(pieceIndex)).Index;
					placed.Add(slot);
					if (placed.GetCount() >= slots.GetCount())
					{
						sbyte[] sequence = new sbyte[placed.GetCount()];
						for (int i = 0; i < placed.GetCount(); i++)
						{
							sequence[i] = (sbyte)((DraggableTile)placed.GetAt(i)).Index;
						}
						CurrentEncounter.SetAnchor(0);
						CurrentEncounter.Reversed = true;
						NetworkSender.GetInstance().SendBulkData(true, sequence);
						if (!BotController.IsActive())
						{
							GameScreen.OpenWaitBox();
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public override void Draw(GuiPainter painter)
		{
			MainScene.GetInstance().DrawContent(painter);
			if (CurrentEncounter.Boosting && !CurrentEncounter.Reversed && !BotController.IsAutoRunning())
			{
				DrawRound(painter);
			}
			base.Draw(painter);
			Network2.DrawStatus(painter);
		}

		private void DrawRound(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			painter.Translate(-CameraViewport.GetShared().ViewX, -CameraViewport.GetShared().ViewY);
			painter.SetColor(8575990);
			if (pieceImages != null && timeLimit != -1)
			{
				if (!hintDismissed)
				{
					DrawPanel(painter, CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2 - (Fonts.Large.StringWidth(StringTable.DragHint) + 20) / 2, CameraViewport.GetShared().ViewY + GameScreen.ViewHeight - Controller.Stage - 90 - 20 - Fonts.Large.GetHeight() / 2, Fonts.Large.StringWidth(StringTable.DragHint) + 20, Fonts.Large.GetHeight());
					Fonts.Large.DrawString(painter, StringTable.DragHint, CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2, CameraViewport.GetShared().ViewY + GameScreen.ViewHeight - Controller.Stage - 90 - 20 - Fonts.Large.GetHeight() / 2, 2);
				}
				DrawPanel(painter, CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2 - (pieceImages[0].TileWidth() + 5) * slots.GetCount() / 2, CameraViewport.GetShared().ViewY + GameScreen.ViewHeight - Controller.Stage - 90, (pieceImages[0].TileWidth() + 5) * slots.GetCount(), pieceImages[0].TileHeight() + 5);
				for (int i = 0; i < slots.GetCount(); i++)
				{
					((DraggableTile)slots.GetAt(i)).Render(painter, (int)(CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2 - (pieceImages[0].TileWidth() + 5) * slots.GetCount() / 2 + i * (pieceImages[0].TileWidth() + 5) + (pieceImages[0].TileWidth() + 5) / 2), (int)(CameraViewport.GetShared().ViewY + GameScreen.ViewHeight - Controller.Stage - 90 + (pieceImages[0].TileHeight() + 5) / 2));
				}
				for (int i = 0; i < placed.GetCount(); i++)
				{
					DraggableTile tile = (DraggableTile)placed.GetAt(i);
					tile.Render(painter, tile.PosX, tile.PosY);
				}
				painter.DrawImageAt(ProgressFrame, (int)(CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2), (int)(CameraViewport.GetShared().ViewY + GameScreen.ViewHeight - Controller.Stage - 30), 3);
				int progress = (int)((Environment.TickCount - roundStartTime) / (timeLimit / ProgressFrame.TileWidth()));
				if (progress > ProgressFrame.TileWidth())
				{
					progress = ProgressFrame.TileWidth();
				}
				painter.DrawImageAt(ProgressFill, (int)(CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2 - ProgressFrame.TileWidth() / 2) + progress, (int)(CameraViewport.GetShared().ViewY + GameScreen.ViewHeight - Controller.Stage - 30), 3);
				DrawPanel(painter, CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth - 20 - (pieceImages[0].TileWidth() + 10), CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / 2 - (pieceImages.Length * (pieceImages[0].TileHeight() + 5) + 10) / 2, pieceImages[0].TileWidth() + 10, (pieceImages[0].TileHeight() + 5) * pieceImages.Length + 10);
				for (int i = 0; i < pieces.GetCount(); i++)
				{
					((DraggableTile)pieces.GetAt(i)).Render(painter, (int)(CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth - 20 - (pieceImages[0].TileWidth() + 10) / 2), (int)(CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / 2 - (pieces.GetCount() * (pieceImages[0].TileHeight() + 5) + 10) / 2 + (pieceImages[0].TileHeight() + 5) / 2 + i * (pieceImages[0].TileHeight() + 5)) + 5);
				}
			}
		}

		private void UpdateMarkers()
		{
			for (int i = 0; i < markers.GetCount(); i++)
			{
				Marker marker = (Marker)markers.GetAt(i);
				if (!marker.IsDone)
				{
					marker.Advance();
				}
				else
				{
					markers.RemoveAt(i);
					i--;
				}
			}
		}

		public void ResetSlots()
		{
			for (int i = 0; i < slots.GetCount(); i++)
			{
				((DraggableTile)slots.GetAt(i)).Reset();
			}
			for (int i = 0; i < placed.GetCount(); i++)
			{
				((DraggableTile)placed.GetAt(i)).Reset();
			}
			for (int i = 0; i < pieces.GetCount(); i++)
			{
				((DraggableTile)pieces.GetAt(i)).Reset();
			}
		}

		public void ShowEntry(int team)
		{
			Actor actor = GameState.FindActor(team);
			if (actor != null)
			{
				AddRecord(actor);
			}
		}

		private class EmptyCallback : IResettable
		{
			public void Execute()
			{
			}

			public EmptyCallback()
			{
			}
		}

		private class ResultPanel : DrawCommand
		{
			private readonly Actor player;
			private readonly sbyte total;
			private readonly short itemId;
			private readonly int score;
			private readonly sbyte place;

			public ResultPanel(string title, EmptyCallback callback, Actor player, sbyte total, short itemId, int score, sbyte place) : base(title, callback)
			{
				this.player = player;
				this.total = total;
				this.itemId = itemId;
				this.score = score;
				this.place = place;
			}

			public override void Render(GuiPainter painter, int x, int y)
			{
				GameScreen.BeginCameraTransform(painter);
				int top = ListMenu.defaultStyle + Controller.Lives * 2 + 10 + 30 * (Controller.Difficulty - 1) + Gameplay.Hud.TopOffset;
				int lineHeight = Fonts.Small.GetHeight();
				player.DrawOverlay(painter, GameScreen.ScreenWidth / 2, top, false);
				Fonts.Small.DrawString(painter, StringTable.NameLabel + player.Label, GameScreen.ScreenWidth / 2, top + lineHeight, 2);
				Fonts.Small.DrawString(painter, StringTable.InfoLabels[3] + place + StringResources.GetSeparator() + total + StringResources.GetSuffix(), GameScreen.ScreenWidth / 2, top + lineHeight * 2, 2);
				Fonts.Small.DrawString(painter, StringTable.ScoreLabel + score, GameScreen.ScreenWidth / 2, top + lineHeight * 3, 2);
				Fonts.Small.DrawString(painter, StringTable.RewardLabel + StringResources.GetString86(), GameScreen.ScreenWidth / 2, top + lineHeight * 4, 2);
				if (itemId != -1)
				{
					((PlaceholderElement)ItemCatalog.GetItem(itemId)).Draw(painter, GameScreen.ScreenWidth / 2, top + lineHeight * 6, 3);
				}
			}
		}

		private class Marker
		{
			private int x;
			private int y;
			private int frame;
			public bool IsDone;

			public Marker(float x, float y)
			{
				this.x = (int)x;
				this.y = (int)y;
			}

			public void Render(GuiPainter painter)
			{
				ArrowSprite.DrawTile(frame / 2, x, y, 0, painter);
			}

			public void Advance()
			{
				frame++;
				if (frame >= 9)
				{
					frame = 0;
					IsDone = true;
				}
			}
		}

		private class DraggableTile
		{
			public int Index;
			public int Group;
			public int HomeX;
			public int HomeY;
			public TextureImage Image;
			public int Width;
			public int Height;
			public int PosX = -1;
			public int PosY = -1;
			public int TargetPosX;
			public int TargetPosY;

			public DraggableTile(TextureImage image, int index)
			{
				Image = image;
				Index = index;
				Width = image.TileWidth();
				Height = image.TileHeight();
			}

			public DraggableTile(TextureImage image, int index, int group)
			{
				Image = image;
				Index = index;
				Width = image.TileWidth();
				Height = image.TileHeight();
				Group = group;
			}

			public void Render(GuiPainter painter, int x, int y)
			{
				if (PosX == -1 || PosY == -1 || PosX == 0 || PosY == 0)
				{
					if (!EventBus.IsFrozen)
					{
						PosX = x;
						PosY = y;
						HomeX = x;
						HomeY = y;
						TargetPosX = x;
						TargetPosY = y;
					}
				}
				painter.DrawImageAt(Image, PosX == -1 ? x : PosX, PosY == -1 ? y : PosY, 3);
			}

			public void Animate()
			{
				if (PosX != TargetPosX)
				{
					if (TargetPosX - PosX >> 1 == 0)
					{
						PosX = TargetPosX;
					}
					else
					{
						PosX += TargetPosX - PosX >> 1;
					}
				}
				if (PosY != TargetPosY)
				{
					if (TargetPosY - PosY >> 1 == 0)
					{
						PosY = TargetPosY;
						return;
					}
					PosY += TargetPosY - PosY >> 1;
				}
			}

			public void SetTarget(int x, int y)
			{
				TargetPosX = (int)(CameraViewport.GetShared().ViewX + x);
				TargetPosY = (int)(CameraViewport.GetShared().ViewY + y);
			}

			public void SnapHome()
			{
				PosX = HomeX;
				PosY = HomeY;
				TargetPosX = HomeX;
				TargetPosY = HomeY;
			}

			public void Reset()
			{
				PosX = -1;
				PosY = -1;
				HomeX = -1;
				HomeY = -1;
			}
		}

		public void StartRound(int team, int item, short limit, sbyte[][] pieceData, sbyte[][] slotData)
		{
			if (GameBootstrap.Connection.Team == team)
			{
				EventBus.IsFrozen = false;
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
				IsRefreshPending = true;
			}
			SegmentChain chain = FindEntry(team);
			if (chain == null || chain.Mode == 0)
			{
				return;
			}
			if (chain.Owner.State != 13 && chain.Owner.State != 2 || chain.Boosting)
			{
				return;
			}
			chain.Boosting = true;
			chain.SetAnchor(0);
			chain.Owner.State = 2;
			chain.ActiveItem = item;
			if (limit > 5000 || !BotController.IsActive())
			{
				GameScreen.AddTextEffect(StringTable.RoundStart, chain.Owner.X, chain.Owner.Y - 60, -1, 1, -1);
			}
			else
			{
				if (team == GameBootstrap.Connection.Team)
				{
					GameScreen.AddTextEffect(StringResources.GetRoundStartText(), chain.Owner.X, chain.Owner.Y - 60, -1, 1, -1);
				}
			}
			AudioManager.TriggerChannel(0);
			if (team == GameBootstrap.Connection.Team)
			{
				roundStartTime = Environment.TickCount;
				moveCount = 0;
				startDelay = 2;
				pieceImages = new TextureImage[pieceData.Length];
				slotStates = new sbyte[pieceData.Length];
				piecePositions = new int[pieceData.Length][];
				pieceAngles = new int[pieceData.Length][];
				pieceTimes = new long[pieceData.Length];
				pieces.Clear();
				slots.Clear();
				placed.Clear();
				BotController.GetInstance().TargetList.Clear();
				BotController.GetInstance().SourceList.Clear();
				bool automated = BotController.IsActive();
				int index;
				for (index = 0; index < pieceImages.Length; index++)
				{
					pieceImages[index] = TextureImage.FromBytes(ByteConverter.ToBytes(pieceData[index]));
					if (pieceImages[index] == null)
					{
						index--;
						continue;
					}
					piecePositions[index] = new int[2];
					pieceAngles[index] = new int[]{TrigMath.RandomRange(0, 360)};
					do
					{
						piecePositions[index][0] = TrigMath.RandomRange(GameScreen.ScreenWidth / 4, GameScreen.ScreenWidth * 3 / 4);
						piecePositions[index][1] = TrigMath.RandomRange(GameScreen.ScreenHeight / 4, GameScreen.ScreenHeight * 3 / 4);
					}
					while (Overlaps(index));
					slotStates[index] = -1;
					pieces.Add(new DraggableTile(pieceImages[index], index));
					if (automated)
					{
						BotController.GetInstance().TargetList.Add(new ItemSlot(pieceImages[index], index));
					}
				}
				for (int slotIndex = 0; slotIndex < slotData.Length; slotIndex++)
				{
					TextureImage source = new TextureImage();
					do
					{
						source = TextureImage.FromBytes(ByteConverter.ToBytes(slotData[slotIndex]));
					}
					while (source == null);
					TextureImage copy = TextureImage.Copy(source);
					slots.Add(new DraggableTile(copy, slotIndex));
					if (automated)
					{
						BotController.GetInstance().SourceList.Add(new ItemSlot(copy, slotIndex));
					}
				}
				BattleScreen screen = this;
				int newLimit;
				if (limit <= 5000 && BotController.IsActive())
				{
					newLimit = -1;
				}
				else
				{
					newLimit = limit;
				}
				screen.timeLimit = (short)newLimit;
				TargetCenterX = CurrentEncounter.Segments[CurrentEncounter.SegmentCount - 2].X + panelWidth / 20;
				TargetX = CurrentEncounter.DisplaySegments[CurrentEncounter.SegmentCount - 2].X;
				TargetY = CurrentEncounter.DisplaySegments[CurrentEncounter.SegmentCount - 2].Y - 30;
				ItemLeft = null;
				if (automated && timeLimit != -1)
				{
					BotController.GetInstance().SetPhase(2);
				}
			}
		}

		private bool Overlaps(int index)
		{
			if (index != 0)
			{
				for (int other = index - 1; other >= 0; other--)
				{
					if (piecePositions[other][0] < piecePositions[index][0] + pieceImages[index].TileWidth() && piecePositions[other][0] + pieceImages[other].TileWidth() > piecePositions[index][0] && piecePositions[other][1] < piecePositions[index][1] + pieceImages[index].TileHeight() && piecePositions[other][1] + pieceImages[other].TileHeight() > piecePositions[index][1])
					{
						return true;
					}
				}
			}
			return false;
		}

		public void EndRound(int team, int item)
		{
			SegmentChain chain = FindEntry(team);
			if (chain != null)
			{
				if (chain.Owner.State != 2 && chain.Owner.State != 13)
				{
					MainScene.ActivePanels.Remove(chain);
					return;
				}
				if (item >= 0)
				{
					AudioManager.TriggerChannel(1);
				}
				else
				{
					if (chain.Owner.Team != GameBootstrap.Connection.Team)
					{
						GameScreen.AddTextEffect(StringTable.RoundFailed, chain.Owner.X, chain.Owner.Y - 60, -1, 1, -1);
					}
				}
				chain.ActiveItem = item;
				chain.Reversed = true;
				chain.SetAnchor(0);
				if (chain.Owner.Team == GameBootstrap.Connection.Team)
				{
					markers.Clear();
					GameScreen.CloseOverlays();
					if (!BotController.IsActive())
					{
						ItemLeft = closeCommand;
					}
					else
					{
						ItemLeft = null;
						BotController.GetInstance().SetPhase(3);
					}
				}
			}
			if (!hintDismissed)
			{
				hintDismissed = true;
			}
		}

		public static SegmentChain FindEntry(int team)
		{
			for (int i = 0; i < MainScene.ActivePanels.GetCount(); i++)
			{
				SegmentChain chain = (SegmentChain)MainScene.ActivePanels.GetAt(i);
				if (chain.Owner.Team == team)
				{
					return chain;
				}
			}
			return null;
		}

		public void CloseEntry(int team)
		{
			SegmentChain chain = FindEntry(team);
			if (team == GameBootstrap.Connection.Team)
			{
				GameScreen.CloseOverlays();
				ScrollOffset = panelWidth / 2;
				ItemLeft = retryCommand;
				IsRefreshPending = false;
				if (BotController.IsActive() && BotController.GetInstance().state == 3)
				{
					ItemDown = null;
					if (IsRetryRequested)
					{
						IsRetryRequested = false;
						GameScreen.MessageBox.Show(StringResources.GetRetryQuestion(), new DrawCommand(StringResources.GetRetryText(), 5, this), GameScreen.CloseAction);
					}
					else
					{
						BotController.GetInstance().SetPhase(1);
					}
				}
				else
				{
					ItemDown = exitCommand;
				}
			}
			if (chain != null)
			{
				if (chain.ActiveItem > 0)
				{
					PlaceholderElement element = (PlaceholderElement)ItemCatalog.GetItem((short)chain.ActiveItem);
					if (element != null)
					{
						CardInfo info;
						if (element.tileIndex > 2000)
						{
							info = new CardInfo();
							info.CardId = ItemCatalog.GetCardData(element.tileIndex).CardId;
						}
						else
						{
							info = ItemCatalog.SpriteFrames[(int)element.tileIndex];
						}
						if (info != null)
						{
							GameScreen.AddEffectWithSprite(1, chain.Owner.X, chain.Owner.Y + chain.Owner.VerticalOffset - 50, -1, info.GetIconFrame(-1), -1);
						}
					}
				}
				MainScene.ActivePanels.Remove(chain);
			}
		}

		public void ShowConfirm(bool accepted, string message)
		{
			if (!accepted)
			{
				GameScreen.MessageBox.Show(message, new DrawCommand(StringTable.Ok, 4, this));
				return;
			}
			IsRetryRequested = false;
			CurrentEncounter.ResetState();
			Show();
			CameraViewport.SetEdgeMargin(GameScreen.ScreenWidth / 3);
			GameScreen.CloseOverlays();
			Network2.ResetTimer();
			if (!BotController.IsActive())
			{
				ItemDown = exitCommand;
				GameScreen.MessageBox.Show(StringResources.GetContinueQuestion(), new DrawCommand(StringResources.GetContinueText(), 6, this), GameScreen.CloseAction);
			}
			else
			{
				ItemDown = null;
				BotController.GetInstance().state = 3;
				BotController.GetInstance().SetPhase(1);
			}
		}

		public void SpawnPanel(int team, int mode)
		{
			Actor actor = GameState.FindActor(team);
			if (actor == null)
			{
				return;
			}
			if (actor.State == 2 || actor.State == 13)
			{
				SegmentChain chain = new SegmentChain();
				MainScene.ActivePanels.Add(chain);
				chain.Attach(actor);
				chain.Advance();
				chain.Segments[chain.SegmentCount - 1].X = actor.X + 70 + (Controller.Difficulty - 1) * 35 + TrigMath.RandomUpTo(25);
				chain.Segments[chain.SegmentCount - 1].Y = actor.Y;
				chain.Mode = 1;
				chain.FlipTimer = -1;
				chain.SetAnchor(1);
				if (mode == 2)
				{
					chain.Boosting = true;
					return;
				}
				if (mode == 3)
				{
					chain.Boosting = true;
					chain.Reversed = true;
					chain.Tension = 2;
				}
			}
		}

		public void ShowResult(int team, sbyte place, sbyte total, int score, short itemId)
		{
			Actor actor = GameState.FindActor(team);
			if (actor == null && Resources2.WaitingList != null)
			{
				for (int i = 0; i < Resources2.WaitingList.GetCount(); i++)
				{
					Actor waiting = (Actor)Resources2.WaitingList.GetAt(i);
					if (waiting.Team == team)
					{
						actor = waiting;
					}
				}
			}
			Actor player = actor;
			if (player != null)
			{
				ObjectList commands = new ObjectList();
				commands.Add(new ResultPanel(StringResources.GetString5(), new EmptyCallback(), player, total, itemId, score, place));
				Gameplay.Hud.GetInstance().Open(new string[]{StringTable.ResultTitle}, new ObjectList[1], commands, (sbyte[])null);
				Gameplay.Hud.GetInstance().Show();
			}
			GameScreen.CloseOverlays();
		}

		private void DrawPanel(GuiPainter painter, float x, float y, float width, float height)
		{
			width -= PanelFrame.TileWidth;
			height -= PanelFrame.TileHeight;
			PanelFrame.DrawTile(0, (int)x, (int)y, 0, painter);
			PanelFrame.DrawTile(1, (int)(x + width), (int)y, 0, painter);
			painter.DrawTextureFlipped(PanelFrame.Tiles[4], (int)(x + PanelFrame.TileWidth), (int)y, width - PanelFrame.TileWidth, PanelFrame.TileHeight, 0);
			PanelFrame.DrawTile(2, (int)(x + width), (int)(y + height), 0, painter);
			PanelFrame.DrawTile(3, (int)x, (int)(y + height), 0, painter);
			painter.DrawTextureFlipped(PanelFrame.Tiles[4], (int)(x + PanelFrame.TileWidth), (int)(y + height), width - PanelFrame.TileWidth, PanelFrame.TileHeight, 0);
			painter.DrawTextureFlipped(PanelFrame.Tiles[4], (int)x, (int)(y + PanelFrame.TileHeight), PanelFrame.TileWidth, height - PanelFrame.TileHeight, 0);
			painter.DrawTextureFlipped(PanelFrame.Tiles[4], (int)(x + width), (int)(y + PanelFrame.TileHeight), PanelFrame.TileWidth, height - PanelFrame.TileHeight, 0);
			painter.DrawTextureFlipped(PanelFrame.Tiles[4], (int)(x + PanelFrame.TileWidth), (int)(y + PanelFrame.TileHeight), width - PanelFrame.TileWidth, height - PanelFrame.TileHeight, 0);
		}
	}
}
