/*
 * Runs a prize-wheel screen drawn over another screen and shared through Get. A spin press sends
 * the ticket and wheel ids over the network. Once BeginSpin is called for the local team, the
 * wheel slows to a stop, prizes appear one by one on random slots, and ApplyRewards credits them
 * to the player. Update2 advances rotation, particles and the reveal and auto-spin timers. Tick
 * moves the pointer and turns touches into close, auto and speed toggles, and Draw renders
 * everything from the same fields. The isSpinning, isRevealing, autoSpin and autoPending flags
 * link these phases, and Update2 re-enters SpinWheel after each round while auto mode is on.
 */
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Game.Screens;
using Network;
using UnityEngine;

namespace Gameplay
{
	public class FortuneWheelScreen : BaseScreen
	{
		/// <summary>
		/// Creates the single instance on first use; every caller gets the same object, so state
		/// from one visit stays until Open or Reset5 clears it.
		/// </summary>
		public static FortuneWheelScreen Get()
		{
			if (FortuneWheelScreen.instance != null)
			{
				return FortuneWheelScreen.instance;
			}
			return FortuneWheelScreen.instance = new FortuneWheelScreen();
		}

		/// <summary>
		/// Call before each visit: it records where Back returns, stores the ids SendSpinRequest
		/// sends, and clears auto mode left from before. ticketId is -1 when the caller passes
		/// none.
		/// </summary>
		public void Open(BaseScreen previousScreen, short wheelId, int ticketId = -1)
		{
			this.previousScreen = previousScreen;
			this.wheelId = wheelId;
			this.ticketId = ticketId;
			this.autoSpin = false;
			this.autoPending = false;
			this.ItemDown = this.spinCommand;
			// Reset5 calls StartReveal, so revealStart is stamped with the current time here even
			// though isRevealing ends up false.
			this.Reset5();
			GameScreen.KeyHeld[5] = false;
			base.Show();
			this.wheelElement = ItemCatalog.GetElement(wheelId);
		}

		/// <summary>
		/// The first geometry values are overwritten further down; the values in effect are radius
		/// 75 and 45-degree slots, giving slotCount 8.
		/// </summary>
		public FortuneWheelScreen()
		{
			this.radius = 90;
			this.slotAngle = 30;
			this.slotCount = 360 / this.slotAngle;
			// Each command carries the number OnPointer switches on: 0 spin, 1 continue, 2 back, 3
			// retry, 4 auto, 5 skip.
			this.spinCommand = new DrawCommand(StringTable.LabelSpin, 0, this);
			this.continueCommand = new DrawCommand(StringTable.LabelContinue, 1, this);
			this.backCommand = new DrawCommand(StringTable.LabelBack, 2, this);
			this.retryCommand = new DrawCommand(StringTable.LabelRetry, 3, this);
			this.autoCommand = new DrawCommand(StringTable.LabelAutoSpin, 4, this);
			this.skipCommand = new DrawCommand(StringTable.LabelSkip, 5, this);
			this.ItemDown = this.spinCommand;
			this.ItemUp = this.autoCommand;
			this.ItemLeft = this.backCommand;
			this.pointerAngle = 90;
			this.revealed = new bool[3];
			this.particles = new ObjectList();
			this.wheelDisc = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetWheelDiscName());
			this.wheelFrame = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetWheelFrameName());
			this.wheelCenter = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetWheelCenterName());
			this.emptySlot = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetEmptySlotName());
			this.controlPanel = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetControlPanelName());
			this.glow = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetString219());
			this.autoToggle = new TextureImage[2];
			this.badges = new TextureImage[2];
			this.speed2Toggle = new TextureImage[2];
			this.speed3Toggle = new TextureImage[2];
			for (int i = 0; i < this.autoToggle.Length; i++)
			{
				this.autoToggle[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetAutoToggleName() + i);
				this.badges[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetBadgeName() + i);
				this.speed2Toggle[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSpeed2ToggleName() + i);
				this.speed3Toggle[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSpeed3ToggleName() + i);
			}
			// angle is kept in twentieths of a degree, so 7200 is one full turn and angle / 20 is
			// the rotation in degrees.
			this.angle = 7200;
			this.radius = 75;
			this.slotAngle = 45;
			this.slotCount = 360 / this.slotAngle;
			// The Up and Left soft keys are removed again, leaving only the bottom action, which
			// is swapped between spin, skip and continue.
			this.ItemLeft = (this.ItemUp = null);
			// Spin, skip and continue share one position, so swapping ItemDown changes the button
			// without moving it.
			this.ItemDown.OffsetX = (this.skipCommand.OffsetX = (this.continueCommand.OffsetX = GameScreen.ScreenWidth - 10 - ListMenu.reserveA / 2));
			this.ItemDown.OffsetY = (this.skipCommand.OffsetY = (this.continueCommand.OffsetY = GameScreen.ViewHeight - 10 - Controller.Stage));
			// Same point as the wheel centre used by Draw and by reveal bursts.
			this.pointerOrigin = new GridPoint(GameScreen.ScreenWidth / 2 - this.wheelFrame.TileWidth() / 2 + 40, GameScreen.ViewHeight / 2);
			// The glow starts at its texture size; Draw then resizes it every frame.
			this.glowWidth = this.glow.TileWidth();
			this.glowHeight = this.glow.TileHeight();
		}

		/// <summary>
		/// Handles the command numbers given to the DrawCommands in the constructor; command 1
		/// (continue) reaches the default branch and does nothing here.
		/// </summary>
		public override void OnPointer(int command, int arg)
		{
			switch (command)
			{
			case 0:
				// A new spin while prizes are still showing first settles the previous round,
				// crediting its rewards through ResetRound.
				if (this.isRevealing)
				{
					this.ResetRound();
				}
				this.spinRequested = true;
				this.SendSpinRequest();
				return;
			// Back does not call ApplyRewards: the reveal state and the prize list are dropped.
			case 2:
				this.previousScreen.Show();
				this.isRevealing = false;
				for (int i = 0; i < this.revealed.Length; i++)
				{
					this.revealed[i] = false;
				}
				this.particles.Clear();
				this.prizes.Clear();
				return;
			case 3:
				this.ResetRound();
				return;
			case 4:
				// SpinWheel turns autoSpin on itself; a second press only turns it off and
				// restores the label, so the current round still finishes.
				if (!this.autoSpin)
				{
					this.ItemUp.Label = StringTable.LabelStopAuto;
					this.SpinWheel();
					return;
				}
				this.ItemUp.Label = StringTable.LabelAutoSpin;
				this.autoSpin = false;
				return;
			// Skip stops the auto loop and shows continue instead; Update2 turns continue back
			// into spin once every prize has been revealed.
			case 5:
				this.autoSpin = false;
				this.autoPending = false;
				this.ItemDown = this.continueCommand;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// One step of the auto-spin loop, called again on every update while autoPending is set.
		/// Unless skip is showing, it first sets HoldFrames1 to 4 so Tick swings the pointer up. It
		/// fires the spin command only once pointerAngle is 95 or more. For example, from 90 one
		/// Tick adds 9 to reach 99, so the next call spins. In auto mode BeginSpin shows skip,
		/// which bypasses the wait.
		/// </summary>
		protected void SpinWheel()
		{
			this.autoPending = true;
			this.autoSpin = true;
			if (this.pointerAngle < 95 && (object)this.ItemDown != (object)this.skipCommand)
			{
				Controller.HoldFrames1 = 4;
				return;
			}
			Controller.HoldFrames1 = 0;
			this.autoPending = false;
			this.spinCommand.Invoke();
		}

		/// <summary>
		/// Ends a round by crediting the current prize list to the local connection with no delay;
		/// prizes itself stays until BeginSpin or Reset5 replaces or clears it.
		/// </summary>
		protected void ResetRound()
		{
			this.isRevealing = false;
			for (int i = 0; i < this.revealed.Length; i++)
			{
				this.revealed[i] = false;
			}
			this.particles.Clear();
			this.ApplyRewards(this.prizes, GameBootstrap.Connection, 0);
		}

		/// <summary>
		/// Has effect only while GameState.Mode is 9. Groups 0, 1 and 2 are amounts added to the
		/// actor (Stats[0], Score, Stats[2]) and shown as floating text. Groups 3 and 4 are items
		/// that get a sprite effect only when MarkWinners flagged them. Each reward starts 20 later
		/// than the one before. With delay 0 and three rewards, sprites queue at 0, 20, 40 and
		/// texts at 20, 40, 60.
		/// </summary>
		private void ApplyRewards(ObjectList rewards, Actor actor, int delay)
		{
			if (GameState.Mode != 9)
			{
				return;
			}
			int num = delay;
			for (int i = 0; i < rewards.GetCount(); i++)
			{
				ToggleButton prize = (ToggleButton)rewards.GetAt(i);
				// The GetString5 value marks "no text"; rewards that never replace it, such as
				// items, get no text effect.
				string text = StringResources.GetString5();
				sbyte group = prize.Group;
				if (group >= 0 && group <= 2)
				{
					text = StringResources.GetString226() + prize.Rank + StringResources.GetString78() + ((prize.Group == 0) ? StringTable.UnitCoins : ((prize.Group == 1) ? StringTable.UnitExperience : StringTable.UnitGems));
					if (prize.Group == 0)
					{
						actor.SetScoreLabel(actor.Stats[0] + prize.Rank);
					}
					else if (prize.Group == 1)
					{
						actor.SetScoreDisplay(actor.Score + prize.Rank);
					}
					else
					{
						actor.Stats[2] += prize.Rank;
					}
				}
				else if (group == 3 || group == 4)
				{
					DrawableElement element = ItemCatalog.GetElement(prize.Id);
					SpriteFrame frame = new SpriteFrame();
					CardInfo card = new CardInfo();
					if (prize.IsDisabled)
					{
						// Catalog sprites above 2000 come from GetSpriteFrame; the rest come from
						// the SpriteFrames card table indexed by tileIndex.
						if (element.spriteId > 2000)
						{
							frame = ItemCatalog.GetSpriteFrame(element.tileIndex);
							GameScreen.AddEffectWithSprite(0, actor.X, actor.Y - 50, -1, frame.Image, num);
						}
						else
						{
							card = ItemCatalog.SpriteFrames[(int)element.tileIndex];
							GameScreen.AddEffectWithSprite(0, actor.X, actor.Y - 50, -1, card.GetImage(-1), num);
						}
					}
				}
				num += 20;
				if (!text.Equals(StringResources.GetString5()))
				{
					GameScreen.AddTextEffect(text, actor.X, actor.Y - 50, -1, 1, num);
				}
			}
		}

		/// <summary>
		/// Lets the underlying screen update first, then advances rotation, the reveal schedule,
		/// particles and the auto-spin timer.
		/// </summary>
		public override void Update2()
		{
			this.previousScreen.Update2();
			if (this.spinSpeed > 0)
			{
				// Each step subtracts speed times speedFactor and, unless the angle wrapped, slows
				// by 2 * speedFactor. At factor 1 the speeds run 200, 198, ... 2, about 10100
				// units (roughly 505 degrees) if it never stops early.
				this.angle -= this.spinSpeed * this.speedFactor;
				if (this.angle < 0)
				{
					// Going below 0 wraps by one full turn; the wheel stops at once if the wrapped
					// angle lands on a multiple of 30 degrees.
					this.angle = 7200 + this.angle;
					if (this.angle / 20 % 30 == 0)
					{
						this.spinSpeed = 0;
					}
				}
				else
				{
					this.spinSpeed -= 2 * this.speedFactor;
				}
				if (GameScreen.FrameCounter % 8 == 4)
				{
					int num = TrigMath.RandomUpTo(this.slotCount);
					int num2 = this.angle / 20 + num * this.slotAngle;
					if (num2 > 360)
					{
						num2 -= 360;
					}
					TrigMath.CosDegrees(TrigMath.WrapAngle(num2));
					TrigMath.SinDegrees(TrigMath.WrapAngle(num2));
				}
			}
			else if (this.isSpinning)
			{
				// Deceleration has finished but the round is still flagged as spinning, so the
				// reveal phase begins on this frame.
				this.StartReveal();
			}
			// While skip or continue is showing, continue becomes spin again once every entry of
			// revealed is true.
			if ((object)this.ItemDown == (object)this.skipCommand || (object)this.ItemDown == (object)this.continueCommand)
			{
				int num3 = 0;
				for (int i = 0; i < this.revealed.Length; i++)
				{
					if (this.revealed[i])
					{
						num3++;
					}
				}
				if (num3 == this.revealed.Length && (object)this.ItemDown == (object)this.continueCommand)
				{
					this.ItemDown = this.spinCommand;
				}
			}
			// Particles reuse MoveAgent fields. Lives is horizontal speed, moved one step toward
			// plus or minus 1 each frame. Ammo is vertical speed, growing by one each frame like
			// gravity. Coins is age, and a particle is removed once older than 20 frames.
			for (int j = 0; j < this.particles.GetCount(); j++)
			{
				MoveAgent particle = (MoveAgent)this.particles.GetAt(j);
				particle.X += particle.Lives;
				if (particle.Lives > 1 || particle.Lives < -1)
				{
					particle.Lives -= particle.Lives / TrigMath.Abs(particle.Lives);
				}
				particle.Y += particle.Ammo;
				particle.Ammo++;
				particle.Coins++;
				if (particle.Coins > 20)
				{
					this.particles.Remove(particle);
				}
			}
			if (this.isRevealing)
			{
				for (int k = 0; k < this.prizes.GetCount(); k++)
				{
					// Prize k appears once more than (k + 1) * 5 - (speedFactor - 1)^2 units of
					// GetTicks()/100 have passed since revealStart. At factor 1 that is 5, 10 and
					// 15; at factor 3 it is 1, 6 and 11.
					if (!this.revealed[k] && GameScreen.GetTicks() / 100L - this.revealStart > (long)((k + 1) * 5 - (this.speedFactor - 1) * (this.speedFactor - 1)))
					{
						this.revealed[k] = true;
						int num5 = this.angle / 20 + this.prizeSlots[k] * this.slotAngle;
						if (num5 > 360)
						{
							num5 -= 360;
						}
						// Trig results are scaled by 1024, hence the shift by 10; y is negated so
						// positive angles point up the screen.
						int num6 = this.radius * TrigMath.CosDegrees(TrigMath.WrapAngle(num5)) >> 10;
						int num7 = -(this.radius * TrigMath.SinDegrees(TrigMath.WrapAngle(num5))) >> 10;
						this.SpawnBurst(GameScreen.ScreenWidth / 2 - this.wheelFrame.TileWidth() / 2 + 40 + num6, GameScreen.ViewHeight / 2 + num7);
						// In auto mode each reveal arms the next spin; the timer below decides
						// when it fires.
						if (this.autoSpin)
						{
							this.autoPending = true;
						}
					}
				}
			}
			// The next auto spin waits 20 - (speedFactor - 1)^2 units after revealStart: 20 at
			// factor 1, 19 at 2, 16 at 3.
			if (this.autoPending && GameScreen.GetTicks() / 100L - this.revealStart > (long)(20 - (this.speedFactor - 1) * (this.speedFactor - 1)))
			{
				this.SpinWheel();
			}
		}

		/// <summary>
		/// Adds ten particles at the point. Horizontal speed is a tenth of RandomUpTo(80), with the
		/// sign flipped on even indices so they fan both ways. Vertical speed is minus a tenth of
		/// RandomUpTo(70), so they start upward or still.
		/// </summary>
		private void SpawnBurst(int x, int y)
		{
			for (int i = 0; i < 10; i++)
			{
				int num = 1;
				if (i % 2 == 0)
				{
					num = -1;
				}
				MoveAgent particle = new MoveAgent(x, y);
				particle.Coins = 0;
				particle.Lives = num * (TrigMath.RandomUpTo(80) / 10);
				particle.Ammo = -TrigMath.RandomUpTo(70) / 10;
				this.particles.Add(particle);
			}
		}

		/// <summary>
		/// Switches from spinning to revealing and stamps revealStart, the zero point for reveal
		/// and auto-spin timings; clearing spinRequested lets the next press send a new request.
		/// </summary>
		private void StartReveal()
		{
			this.isSpinning = false;
			this.isRevealing = true;
			this.spinRequested = false;
			this.revealStart = GameScreen.GetTicks() / 100L;
		}

		/// <summary>
		/// Returns the screen to idle: spin button, no motion, no auto mode, no particles or
		/// prizes, and any touch keyboard emptied and closed. StartReveal is called for its effect
		/// on isSpinning, spinRequested and revealStart, and isRevealing is turned off again
		/// afterwards.
		/// </summary>
		public void Reset5()
		{
			this.ItemDown = this.spinCommand;
			this.StartReveal();
			this.spinSpeed = 0;
			this.autoSpin = false;
			this.autoPending = false;
			this.isRevealing = false;
			this.particles.Clear();
			this.prizes.Clear();
			EventBus.IsBlocking = false;
			if (TouchKeyboard.Keyboard != null)
			{
				TouchKeyboard.Keyboard.text = StringResources.GetString5();
			}
			TouchKeyboard.Close();
		}

		/// <summary>
		/// Input works in two phases. A touch start on a control sets IsLocked and consumes the
		/// touch. The later IsDragging while locked tests the same rectangles again and acts on
		/// whichever is hit.
		/// </summary>
		public override void Tick()
		{
			// Outside the reveal phase the pointer moves between 90 and 270 degrees in steps of 9:
			// up while SpinWheel holds HoldFrames1 at 4, and back down otherwise.
			if (!this.isRevealing)
			{
				if (Controller.HoldFrames1 == 4)
				{
					if (this.pointerAngle < 270)
					{
						this.pointerAngle += 9;
					}
				}
				else if (this.pointerAngle > 90)
				{
					this.pointerAngle -= 9;
				}
			}
			if (GameScreen.IsTouchActive)
			{
				if (GameScreen.PointInRectInt(GameScreen.ScreenWidth - 20 - Resources2.CloseButtons[0].TileWidth() / 2, 20 - Resources2.CloseButtons[0].TileHeight() / 2, Resources2.CloseButtons[0].TileWidth(), Resources2.CloseButtons[0].TileHeight()))
				{
					this.IsLocked = true;
					// closeState 1 makes Draw use the pressed close-button image.
					this.closeState = 1;
					GameScreen.IsTouchActive = false;
				}
				if (GameScreen.PointInRectInt(21, GameScreen.ViewHeight - 10 - this.controlPanel.TileHeight() / 2 - this.autoToggle[0].TileHeight() / 2, this.autoToggle[0].TileWidth(), this.autoToggle[0].TileHeight()))
				{
					this.IsLocked = true;
					GameScreen.IsTouchActive = false;
				}
				if (this.autoSpin)
				{
					if (GameScreen.PointInRectInt(21 + this.autoToggle[0].TileWidth() / 2 + this.wheelFrame.TileWidth() - this.speed2Toggle[0].TileWidth(), GameScreen.ViewHeight - 10 - this.speed2Toggle[0].TileHeight(), this.speed2Toggle[0].TileWidth(), this.speed2Toggle[0].TileHeight()))
					{
						this.IsLocked = true;
						GameScreen.IsTouchActive = false;
					}
					if (GameScreen.PointInRectInt(21 + this.autoToggle[0].TileWidth() / 2 + this.wheelFrame.TileWidth() - this.speed2Toggle[0].TileWidth() + 5 + this.speed3Toggle[0].TileWidth(), GameScreen.ViewHeight - 10 - this.speed3Toggle[0].TileHeight(), this.speed3Toggle[0].TileWidth(), this.speed3Toggle[0].TileHeight()))
					{
						this.IsLocked = true;
						GameScreen.IsTouchActive = false;
					}
				}
				// Same geometry as DrawPrizePanel: a 187 by 150 panel whose left edge is 60 right
				// of screen centre. Only item prizes (groups other than 0 to 2) take slots,
				// counted by num.
				int num = 0;
				int num2 = 187;
				int num3 = 150;
				int num4 = GameScreen.ScreenWidth / 2 + 40 + 20;
				int num5 = GameScreen.ViewHeight / 2 - num3 / 2;
				for (int i = 0; i < this.prizes.GetCount(); i++)
				{
					ToggleButton prize = (ToggleButton)this.prizes.GetAt(i);
					if (prize.Group != 0 && prize.Group != 1 && prize.Group != 2)
					{
						// The drawn x is a slot centre, so half a frame width is taken off for the
						// hit box. With two item prizes and 40-wide frames the spread is
						// (2/2)*45/(4/2) = 22.5, putting centres 70.5 and 115.5 from the panel's
						// left edge; a single item sits at 93.
						if (GameScreen.PointInRectFloat(num4 + num2 / 2 - (float)(this.itemPrizeCount / 2) * (float)(Theme.SlotFrames[1].TileWidth() + 5) / (4 / this.itemPrizeCount) + num * (Theme.SlotFrames[1].TileWidth() + 5) - Theme.SlotFrames[0].TileWidth() / 2, (float)(num5 + 25 + Theme.SlotFrames[1].TileHeight() / 2 - Theme.SlotFrames[0].TileHeight() / 2), (float)Theme.SlotFrames[0].TileWidth(), (float)Theme.SlotFrames[0].TileHeight()))
						{
							this.IsLocked = true;
							GameScreen.IsTouchActive = false;
						}
						num++;
					}
				}
			}
			if (this.IsLocked && GameScreen.IsDragging)
			{
				this.IsLocked = false;
				GameScreen.IsDragging = false;
				if (GameScreen.PointInRectInt(GameScreen.ScreenWidth - 20 - Resources2.CloseButtons[0].TileWidth() / 2, 20 - Resources2.CloseButtons[0].TileHeight() / 2, Resources2.CloseButtons[0].TileWidth(), Resources2.CloseButtons[0].TileHeight()))
				{
					// Closing is allowed only when no spin is running; during an auto spin the
					// press stops auto mode, otherwise a message says a spin is in progress.
					if (!this.isSpinning)
					{
						this.doubleSpeed = false;
						this.tripleSpeed = false;
						this.backCommand.Invoke();
					}
					else if (this.autoSpin)
					{
						this.autoSpin = false;
						GameScreen.OpenDialog(StringTable.MessageAutoSpinStopped);
					}
					else
					{
						GameScreen.OpenDialog(StringTable.MessageSpinInProgress);
					}
				}
				if (GameScreen.PointInRectInt(21 + this.autoToggle[0].TileWidth() / 2 - this.autoToggle[0].TileWidth() / 2, GameScreen.ViewHeight - 10 - this.controlPanel.TileHeight() / 2 - this.autoToggle[0].TileHeight() / 2, this.autoToggle[0].TileWidth(), this.autoToggle[0].TileHeight()))
				{
					// This only flips the flag; the spin itself starts through the auto command or
					// autoPending.
					this.autoSpin = !this.autoSpin;
				}
				if (this.autoSpin)
				{
					if (GameScreen.PointInRectInt(21 + this.autoToggle[0].TileWidth() / 2 + this.wheelFrame.TileWidth() - this.speed2Toggle[0].TileWidth(), GameScreen.ViewHeight - 10 - this.speed2Toggle[0].TileHeight(), this.speed2Toggle[0].TileWidth(), this.speed2Toggle[0].TileHeight()))
					{
						// The speed toggles exclude each other, and both off means normal speed.
						// Only BeginSpin reads them, so a change applies from the next spin.
						this.doubleSpeed = !this.doubleSpeed;
						this.tripleSpeed = false;
						Debug.LogError(StringResources.GetSpeed2LogLabel() + this.doubleSpeed);
					}
					if (GameScreen.PointInRectInt(21 + this.autoToggle[0].TileWidth() / 2 + this.wheelFrame.TileWidth() - this.speed2Toggle[0].TileWidth() + 5 + this.speed3Toggle[0].TileWidth(), GameScreen.ViewHeight - 10 - this.speed3Toggle[0].TileHeight(), this.speed3Toggle[0].TileWidth(), this.speed3Toggle[0].TileHeight()))
					{
						this.tripleSpeed = !this.tripleSpeed;
						this.doubleSpeed = false;
						Debug.LogError(StringResources.GetSpeed3LogLabel() + this.tripleSpeed);
					}
				}
				int num6 = 0;
				int num7 = 187;
				int num8 = 150;
				int num9 = GameScreen.ScreenWidth / 2 + 40 + 20;
				int num10 = GameScreen.ViewHeight / 2 - num8 / 2;
				for (int j = 0; j < this.prizes.GetCount(); j++)
				{
					ToggleButton prize2 = (ToggleButton)this.prizes.GetAt(j);
					if (prize2.Group != 0 && prize2.Group != 1 && prize2.Group != 2)
					{
						if (GameScreen.PointInRectFloat(num9 + num7 / 2 - (float)(this.itemPrizeCount / 2) * (float)(Theme.SlotFrames[1].TileWidth() + 5) / (4 / this.itemPrizeCount) + num6 * (Theme.SlotFrames[1].TileWidth() + 5) - Theme.SlotFrames[0].TileWidth() / 2, (float)(num10 + 25 + Theme.SlotFrames[1].TileHeight() / 2 - Theme.SlotFrames[0].TileHeight() / 2), (float)Theme.SlotFrames[0].TileWidth(), (float)Theme.SlotFrames[0].TileHeight()))
						{
							// selectedPrize holds the index in prizes, not the item-slot position,
							// because DrawPrizePanel compares it with that index.
							this.selectedPrize = j;
						}
						num6++;
					}
				}
			}
			// Prize buttons handle their own input only during the reveal phase.
			for (int k = 0; k < this.prizes.GetCount(); k++)
			{
				if (this.isRevealing)
				{
					((ToggleButton)this.prizes.GetAt(k)).HandleInput();
				}
			}
			base.Tick();
		}

		/// <summary>
		/// Sends the ids only when a spin was requested and none is running, then opens a wait box;
		/// the wheel does not move until BeginSpin is called for the local team.
		/// </summary>
		private void SendSpinRequest()
		{
			if (this.isSpinning || !this.spinRequested)
			{
				return;
			}
			PacketSender4.GetInstance().SendIntShort(this.ticketId, this.wheelId);
			GameScreen.OpenWaitBox();
		}

		/// <summary>
		/// Flags visible prizes whose TargetId matches. TargetId is a prize's position among
		/// visible prizes, assigned in BeginSpin, and flagged items get a sprite effect in
		/// ApplyRewards.
		/// </summary>
		public void MarkWinners(int targetId)
		{
			for (int i = 0; i < this.prizes.GetCount(); i++)
			{
				ToggleButton prize = (ToggleButton)this.prizes.GetAt(i);
				if (prize.IsVisible && prize.TargetId == targetId)
				{
					prize.IsDisabled = true;
				}
			}
		}

		/// <summary>
		/// For the local team, takes the reward list and starts the animation. For another team, it
		/// only plays that actor's reward effects, 120 after the given delay. That happens in mode
		/// 9 when the reel game is not ready and the current scene is not the EffectManager one.
		/// </summary>
		public void BeginSpin(int team, int delay, ObjectList rewards)
		{
			if (team == GameBootstrap.Connection.Team)
			{
				if (this.autoSpin)
				{
					this.ItemDown = this.skipCommand;
				}
				else
				{
					this.ItemDown = this.continueCommand;
				}
				this.ItemLeft = null;
				this.prizes = rewards;
				if (this.doubleSpeed && !this.tripleSpeed)
				{
					this.speedFactor = 2;
				}
				else if (this.tripleSpeed && !this.doubleSpeed)
				{
					this.speedFactor = 3;
				}
				else
				{
					this.speedFactor = 1;
				}
				// Every spin starts at speed 200 from wherever the wheel last stopped.
				this.spinSpeed = 200;
				this.isSpinning = true;
				this.selectedPrize = -1;
				GameScreen.CloseOverlays();
				this.prizeSlots = new int[this.prizes.GetCount()];
				this.revealed = new bool[this.prizes.GetCount()];
				this.itemPrizeCount = 0;
				int num = 0;
				for (int i = 0; i < this.prizes.GetCount(); i++)
				{
					ToggleButton prize = (ToggleButton)this.prizes.GetAt(i);
					// In auto mode, a prize whose label contains the rare keyword
					// (case-insensitive) invokes skip, so the loop halts on it.
					if (prize.Label.ToLower().IndexOf(StringTable.KeywordRare.ToLower()) != -1 && this.autoSpin)
					{
						this.skipCommand.Invoke();
					}
					if (prize.Group != 0 && prize.Group != 1 && prize.Group != 2)
					{
						this.itemPrizeCount++;
					}
					// Rerolls until no other entry holds the same slot. Later entries are still 0
					// before being assigned, so only the last prize can keep slot 0, and the loop
					// cannot end if prizes outnumber slots.
					this.prizeSlots[i] = TrigMath.RandomRange(0, this.slotCount);
					bool flag = true;
					while (flag)
					{
						bool flag2 = true;
						for (int j = 0; j < this.prizeSlots.Length; j++)
						{
							if (this.prizeSlots[j] == this.prizeSlots[i] && j != i)
							{
								this.prizeSlots[i] = TrigMath.RandomRange(0, this.slotCount);
								flag2 = false;
							}
						}
						if (flag2)
						{
							flag = false;
						}
					}
					// Visible prizes get consecutive TargetIds from 0 for MarkWinners, and the
					// first visible one is preselected in the panel.
					if (prize.IsVisible)
					{
						prize.TargetId = num;
						num++;
						if (this.selectedPrize == -1)
						{
							this.selectedPrize = i;
						}
					}
				}
				// Sorts ascending because Draw walks the slots in order and moves to the next
				// prize only on a match. After sorting, prize k shows at the k-th lowest slot, not
				// at the slot rolled for it.
				for (int k = 0; k < this.prizeSlots.Length; k++)
				{
					for (int l = k; l < this.prizeSlots.Length; l++)
					{
						if (this.prizeSlots[k] > this.prizeSlots[l])
						{
							int num3 = this.prizeSlots[k];
							this.prizeSlots[k] = this.prizeSlots[l];
							this.prizeSlots[l] = num3;
						}
					}
				}
				return;
			}
			Actor actor = GameState.FindActor(team);
			if (actor != null && GameState.Mode == 9 && !ReelGame.isReady)
			{
				if ((object)GameScreen.CurrentScene == (object)EffectManager.Get())
				{
					return;
				}
				this.ApplyRewards(rewards, actor, 100 + delay + 20);
			}
		}

		/// <summary>
		/// The wheel centre is half a frame width left of screen centre plus 40, the same point
		/// used for pointerOrigin and the reveal bursts.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			this.previousScreen.DrawContent(painter);
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawFull(painter);
			int num = GameScreen.ScreenWidth / 2 - this.wheelFrame.TileWidth() / 2 + 40;
			int num2 = GameScreen.ViewHeight / 2;
			painter.DrawImageAt(this.wheelFrame, (float)num, (float)num2, 3);
			// The disc is drawn with the wheel angle in degrees, negated and offset by 23.
			painter.DrawImageAtFlags(this.wheelDisc, (float)num, (float)num2, 3, -this.angle / 20 + 23);
			painter.DrawImageAt(this.wheelCenter, (float)num, (float)num2, 3);
			// The glow grows and shrinks by one pixel per frame between 90% and 110% of the hub's
			// height; with a 50-pixel hub it turns at 45 and 55.
			if (this.glowHeight <= this.wheelCenter.TileHeight() - this.wheelCenter.TileHeight() / 10)
			{
				this.glowStep = 1;
			}
			else if (this.glowHeight >= this.wheelCenter.TileHeight() + this.wheelCenter.TileHeight() / 10)
			{
				this.glowStep = -1;
			}
			this.glowWidth += this.glowStep;
			this.glowHeight += this.glowStep;
			painter.DrawTextureFlippedInt(this.glow, num - this.glowWidth / 2, num2 - this.glowHeight / 2, this.glowWidth, this.glowHeight, 0);
			this.wheelElement.Draw(painter, num, num2, 3);
			int num3 = this.angle / 20;
			int num4 = 0;
			// Slot positions use the same angle math as Update2. A slot shows a prize when it
			// matches the next sorted prizeSlots entry and that prize's time, (num4 + 1) * 5, has
			// passed; every other slot shows the empty image.
			for (int i = 0; i < this.slotCount; i++)
			{
				int num5 = num3 + i * this.slotAngle;
				if (num5 > 360)
				{
					num5 -= 360;
				}
				int num6 = this.radius * TrigMath.CosDegrees(TrigMath.WrapAngle(num5)) >> 10;
				int num7 = -(this.radius * TrigMath.SinDegrees(TrigMath.WrapAngle(num5))) >> 10;
				if (this.isRevealing && this.prizeSlots != null && num4 < this.prizeSlots.Length && i == this.prizeSlots[num4] && GameScreen.GetTicks() / 100L - this.revealStart > (long)((num4 + 1) * 5) && this.prizes.GetCount() != 0)
				{
					this.DrawPrize(painter, num + num6, num2 + num7, num4);
					num4++;
				}
				else
				{
					painter.DrawImageAt(this.emptySlot, (float)(num + num6), (float)(num2 + num7), 3);
				}
			}
			painter.DrawImageAt(this.controlPanel, (float)(10 + this.controlPanel.TileWidth() / 2), (float)(GameScreen.ViewHeight - 10 - this.controlPanel.TileHeight() / 2), 3);
			// Toggle images use index 1 for on; the speed toggles appear only in auto mode,
			// matching where Tick tests them.
			painter.DrawImageAt(this.autoToggle[this.autoSpin ? 1 : 0], 21f, (float)(GameScreen.ViewHeight - 10 - this.controlPanel.TileHeight() / 2 - this.autoToggle[0].TileHeight() / 2), 0);
			if (this.autoSpin)
			{
				painter.DrawImageAt(this.speed2Toggle[this.doubleSpeed ? 1 : 0], (float)(this.controlPanel.TileWidth() / 2 + this.wheelFrame.TileWidth() - this.speed2Toggle[0].TileWidth() / 2), (float)(GameScreen.ViewHeight - 10 - this.controlPanel.TileHeight() / 2), 3);
				painter.DrawImageAt(this.speed3Toggle[this.tripleSpeed ? 1 : 0], (float)(this.controlPanel.TileWidth() / 2 + this.wheelFrame.TileWidth() + this.speed2Toggle[0].TileWidth() / 2 + 5), (float)(GameScreen.ViewHeight - 10 - this.controlPanel.TileHeight() / 2), 3);
			}
			painter.DrawImageAt(Resources2.CloseButtons[this.closeState], (float)(GameScreen.ScreenWidth - 20), 20f, 3);
			// The prize panel is hidden in auto mode, and particles are drawn only while spinning
			// or revealing.
			if (this.prizes.GetCount() != 0 && this.isRevealing && !this.autoSpin)
			{
				this.DrawPrizePanel(painter);
			}
			if (this.isRevealing || this.spinSpeed > 0)
			{
				this.DrawParticles(painter);
			}
			base.Draw(painter);
		}

		/// <summary>
		/// Age selects the tile: Coins / 5 gives tiles 0 to 4 over a particle's life.
		/// </summary>
		private void DrawParticles(GuiPainter painter)
		{
			for (int i = 0; i < this.particles.GetCount(); i++)
			{
				MoveAgent particle = (MoveAgent)this.particles.GetAt(i);
				FortuneWheelScreen.particleEffect.DrawTileScaled(particle.Coins / 5, (float)particle.X, (float)particle.Y, 0, 3, painter);
			}
		}

		/// <summary>
		/// Places the pointer on a circle of half the wheel radius around pointerOrigin; at 90
		/// degrees it sits 37 pixels straight above.
		/// </summary>
		private void DrawPointer(GuiPainter painter)
		{
			int num = this.radius / 2 * TrigMath.CosDegrees(TrigMath.WrapAngle(this.pointerAngle)) >> 10;
			int num2 = -(this.radius / 2 * TrigMath.SinDegrees(TrigMath.WrapAngle(this.pointerAngle))) >> 10;
			painter.DrawImageAt(FortuneWheelScreen.pointerSprite, (float)(this.pointerOrigin.X + num), (float)(this.pointerOrigin.Y + num2), 3);
		}

		/// <summary>
		/// Draws one revealed prize on a slot. Items (groups 3 and 4) show their catalog picture
		/// with the label underneath, or the Height value for group 4. Amounts (groups 0 to 2) show
		/// an icon with the number and unit, and any other group draws nothing.
		/// </summary>
		private void DrawPrize(GuiPainter painter, int x, int y, int index)
		{
			Fonts label = new Fonts(12, 2720192, 2720192, 3, false);
			label.Shadow = true;
			ToggleButton prize = (ToggleButton)this.prizes.GetAt(index);
			sbyte group = prize.Group;
			if (group < 0 || group > 2)
			{
				if (group != 3 && group != 4)
				{
					return;
				}
				ItemCatalog.GetElement(prize.Id).Draw(painter, x, y, 3);
				string text = (prize.Group == 3) ? prize.Label : (prize.Height + "");
				label.DrawText(painter, text, (float)x, (float)(y + label.GetLineHeight() / 2 + 3), 2);
				return;
			}
			if (prize.Group == 0 || prize.Group == 2)
			{
				// Coins and gems use typeIcons indexed by group; experience uses the title icon.
				painter.DrawImageAt(InventoryScreen.GetInstance().typeIcons[(int)prize.Group], (float)x, (float)y, 3);
			}
			else
			{
				painter.DrawImageAt(InventoryScreen.GetInstance().titleIcon, (float)x, (float)y, 3);
			}
			label.DrawText(painter, prize.Rank + ((prize.Group == 0) ? StringTable.UnitCoins : ((prize.Group == 2) ? StringTable.UnitGemsShort : StringTable.UnitExperience)), (float)x, (float)(y + label.GetLineHeight() / 2 + 3), 2);
		}

		/// <summary>
		/// Lays out item prizes in a row inside the 187 by 150 panel, shifted by panelScroll, with
		/// the selected one on SlotFrames[1]. Underneath go its name and, unless it is group 4, its
		/// description. Tick uses the same x formula for hit testing, so the two must change
		/// together.
		/// </summary>
		private void DrawPrizePanel(GuiPainter painter)
		{
			int num = 187;
			int num2 = 150;
			int num3 = GameScreen.ScreenWidth / 2 + 40 + 20;
			int num4 = GameScreen.ViewHeight / 2 - num2 / 2;
			GameScreen.Backdrop.DrawFrame(painter, num3, num4, num, num2, -1, false);
			int num5 = 0;
			painter.Translate(-this.panelScroll, 0);
			for (int i = 0; i < this.prizes.GetCount(); i++)
			{
				if (this.isRevealing)
				{
					ToggleButton prize = (ToggleButton)this.prizes.GetAt(i);
					if (prize.Group != 0 && prize.Group != 1 && prize.Group != 2)
					{
						if (i == this.selectedPrize)
						{
							painter.DrawImageAt(Theme.SlotFrames[1], num3 + num / 2 - (float)(this.itemPrizeCount / 2) * (float)(Theme.SlotFrames[1].TileWidth() + 5) / (4 / this.itemPrizeCount) + num5 * (Theme.SlotFrames[1].TileWidth() + 5), (float)(num4 + 25 + Theme.SlotFrames[1].TileHeight() / 2), 3);
						}
						else
						{
							painter.DrawImageAt(Theme.SlotFrames[0], num3 + num / 2 - (float)(this.itemPrizeCount / 2) * (float)(Theme.SlotFrames[0].TileWidth() + 5) / (4 / this.itemPrizeCount) + num5 * (Theme.SlotFrames[0].TileWidth() + 5), (float)(num4 + 25 + Theme.SlotFrames[0].TileHeight() / 2), 3);
						}
						ItemCatalog.GetElement(prize.Id).Draw(painter, num3 + num / 2 - (float)(this.itemPrizeCount / 2) * (float)(Theme.SlotFrames[0].TileWidth() + 5) / (4 / this.itemPrizeCount) + num5 * (Theme.SlotFrames[0].TileWidth() + 5), (float)(num4 + 25 + Theme.SlotFrames[0].TileHeight() / 2), 3);
						prize.DrawAt(painter, num3 + num / 2 - (float)(this.itemPrizeCount / 2) * (float)(Theme.SlotFrames[0].TileWidth() + 5) / (4 / this.itemPrizeCount) + num5 * (Theme.SlotFrames[0].TileWidth() + 5), (float)(num4 + 25 + Theme.SlotFrames[0].TileHeight() + 5 + this.badges[0].TileHeight() / 2));
						num5++;
					}
				}
			}
			// Undoes the scroll so the text below stays in place.
			painter.Translate(this.panelScroll, 0);
			if (this.selectedPrize != -1)
			{
				ToggleButton selected = (ToggleButton)this.prizes.GetAt(this.selectedPrize);
				DrawableElement element = ItemCatalog.GetElement(selected.Id);
				if (element != null)
				{
					Fonts.Bold.DrawText(painter, element.name, (float)(num3 + num / 2), (float)(num4 + num2 - Fonts.Bold.GetLineHeight() / 2 - 40), 2);
				}
				if (selected.Group != 4)
				{
					Fonts.Regular.DrawText(painter, StringTable.LabelDescription + StringResources.GetString86() + selected.Label, (float)(num3 + num / 2), (float)(num4 + num2 - Fonts.Regular.GetLineHeight() / 2 - 25), 2);
				}
			}
		}

		private static FortuneWheelScreen instance;

		public static TextureImage wheelBase;

		public static TextureImage wheelRim;

		public static TextureImage wheelHub;

		public static TextureImage wheelPegs;

		public static TextureImage pointerSprite;

		public static TileSheet particleEffect;

		private int radius;

		/// <summary>
		/// Wheel rotation in twentieths of a degree, kept between 0 and 7199 by Update2.
		/// </summary>
		private int angle;

		private int slotAngle;

		/// <summary>
		/// Rotation per update before speedFactor; above 0 only while the wheel turns.
		/// </summary>
		private int spinSpeed;

		/// <summary>
		/// Pointer angle in degrees, 90 to 270 in steps of 9.
		/// </summary>
		private int pointerAngle;

		private int slotCount;

		private int spareCounter;

		/// <summary>
		/// Index into prizes of the item shown in the panel, or -1 for none.
		/// </summary>
		private int selectedPrize;

		private GridPoint pointerOrigin;

		private bool isSpinning;

		private bool isRevealing;

		private bool spinRequested;

		private BaseScreen previousScreen;

		private short wheelId;

		private int ticketId;

		private DrawCommand spinCommand;

		private DrawCommand continueCommand;

		private DrawCommand backCommand;

		private DrawCommand retryCommand;

		private DrawCommand autoCommand;

		private DrawCommand skipCommand;

		private ObjectList prizes = new ObjectList();

		/// <summary>
		/// GetTicks()/100 when the reveal phase began.
		/// </summary>
		private long revealStart;

		/// <summary>
		/// Set by BeginSpin to 1, 2 or 3; it multiplies spin speed and shortens reveal waits.
		/// </summary>
		private int speedFactor = 3;

		/// <summary>
		/// One flag per prize of the current round, sized by BeginSpin.
		/// </summary>
		private bool[] revealed;

		private ObjectList particles;

		private TextureImage wheelDisc;

		private TextureImage wheelFrame;

		private TextureImage wheelCenter;

		private TextureImage emptySlot;

		private TextureImage controlPanel;

		private TextureImage glow;

		private TextureImage[] autoToggle;

		private TextureImage[] speed2Toggle;

		private TextureImage[] speed3Toggle;

		public TextureImage[] badges;

		public TextureImage[] ButtonImages { get { return badges; } }

		/// <summary>
		/// Index into Resources2.CloseButtons.
		/// </summary>
		private int closeState;

		/// <summary>
		/// Wheel slot of each prize, in ascending order.
		/// </summary>
		private int[] prizeSlots;

		/// <summary>
		/// Count of prizes outside groups 0 to 2, which sets the panel spacing.
		/// </summary>
		private int itemPrizeCount;

		private int panelScroll;

		private int spareOffset;

		private DrawableElement wheelElement;

		private bool doubleSpeed;

		private bool tripleSpeed;

		/// <summary>
		/// Per-frame change of the glow size, +1 or -1.
		/// </summary>
		private int glowStep = -1;

		private int glowWidth;

		private int glowHeight;

		/// <summary>
		/// Set while an auto spin is waiting to fire; Update2 keeps calling SpinWheel while it
		/// holds.
		/// </summary>
		private bool autoPending;

		private bool autoSpin;
	}
}
