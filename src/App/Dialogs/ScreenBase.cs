/*
 * Overlay dialog base that draws over whichever screen was current when it opened, with a
 * three-piece frame, a countdown and a five-frame start animation. Show records that previous
 * scene and loads images, and Draw paints it before this one. Update2 steps the start animation
 * once per second while a piece is set and a move is ready, then enables the board. After that the
 * countdown runs and AnimateFrames blinks a label font. OnClose, also reached through Update,
 * reshows the previous scene and resets this state for the next round.
 */
using UnityEngine;
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;

namespace App.Dialogs
{
	public class ScreenBase : BaseScreen
	{
		public static ScreenBase GetInstance() {
			return ScreenBase.instance;
		}

		/// <summary>
		/// Skipping the assignment when this dialog is already current keeps parentScreen from
		/// pointing at itself, which would make Draw recurse without end.
		/// </summary>
		public override void Show() {
			if (GameScreen.CurrentScene != this) {
				this.parentScreen = GameScreen.CurrentScene;
			}
			base.Show();
			this.LoadImages();
		}

		/// <summary>
		/// Border pieces load only once, but the other images reload on every call. Frame 0 is the
		/// start image, frames 1 to 3 use digit 4 - j (so 3, 2, 1), and frame 4 is the end image.
		/// </summary>
		public void LoadImages() {
			if (this.borderImages == null) {
				this.borderImages = new TextureImage[3];
				for (int i = 0; i < this.borderImages.Length; i++) {
					this.borderImages[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.DialogBorderPrefix() + i);
				}
			}
			this.animationFrames = new TextureImage[5];
			this.animationFrames[0] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CountdownStart());
			for (int j = 1; j < 4; j++) {
				this.animationFrames[j] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CountdownDigitPrefix() + (4 - j));
			}
			this.animationFrames[4] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CountdownEnd());
			this.titleImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.DialogTitle());
			this.subtitleImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.DialogSubtitle());
			this.footerImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.DialogFooter());
		}

		public override void Draw(GuiPainter a) {
			if (this.parentScreen != null) {
				this.parentScreen.Draw(a);
			}
			base.Draw(a);
		}

		public override void DrawContent(GuiPainter a) {
			if (this.backgroundImage != null) {
				a.DrawImageAt(this.backgroundImage, 0f, 0f, 0);
			}
		}

		/// <summary>
		/// Draws a frame of width i and height j at (b, g): left cap, a stretched middle, right
		/// cap. The middle width subtracts the left cap's width twice, so i = 354 with a 20 px cap
		/// leaves 314.
		/// </summary>
		public void DrawFrame(GuiPainter a, int b, int g, int i, int j) {
			a.DrawTextureFlippedInt(this.borderImages[0], b, g, this.borderImages[0].TileWidth(), j, 0);
			a.DrawTextureFlippedInt(this.borderImages[1], b + this.borderImages[0].TileWidth(), g, i - this.borderImages[0].TileWidth() * 2, j, 0);
			a.DrawTextureFlippedInt(this.borderImages[2], b + i - this.borderImages[2].TileWidth(), g, this.borderImages[2].TileWidth(), j, 0);
		}

		public void DrawCountdownAnimation(GuiPainter a, int b, int g) {
			// Hidden before the first frame step, while frameIndex is -1, and once the board is
			// enabled.
			if (this.animating && !this.boardEnabled2 && this.frameIndex != -1) {
				a.DrawImageAt(this.animationFrames[this.frameIndex], (float)b, (float)g, 3);
			}
		}

		public void DrawCountdown(GuiPainter a, int b, int g) {
			Fonts.Large.DrawString(a, GameScreen.FormatTime(this.countdown), (float)b, (float)g, 2);
		}

		public override void Update2() {
			// The countdown only runs after the start animation has enabled the board, dropping by
			// at most one for each whole second that GetSeconds reports.
			if (this.countdown > 0 && this.boardEnabled2) {
				int num = GameScreen.GetSeconds();
				if (num - this.lastCountdownSecond >= 1) {
					this.countdown--;
					this.lastCountdownSecond = num;
				}
			}
			// After OnClose the index goes -1, 0, 1, 2, 3, 4, 5, about one step per second.
			// Reaching 5, the array length, enables the board and stops the animation, so each
			// frame shows for roughly a second.
			if (this.animating && this.currentPiece != null && this.moveReady2) {
				int num2 = GameScreen.GetSeconds();
				if (num2 - this.lastFrameSecond >= 1) {
					this.lastFrameSecond = num2;
					this.frameIndex++;
				}
				if (this.frameIndex >= this.animationFrames.Length) {
					this.boardEnabled2 = true;
					this.frameIndex = 0;
					this.animating = false;
				}
			}
		}

		/// <summary>
		/// Every 200 ticks the font on the side chosen by showPrimary switches, Normal first and
		/// then Highlight. Between switches the current font is written back unchanged.
		/// </summary>
		public void AnimateFrames() {
			if (this.boardEnabled2) {
				Fonts font = null;
				if (this.showPrimary) {
					font = this.primaryFrame;
				} else {
					font = this.secondaryFrame;
				}
				if (GameScreen.GetTicks() - this.lastBlinkTicks >= 200L) {
					this.lastBlinkTicks = GameScreen.GetTicks();
					font = ((!this.blinkOn) ? Fonts.Normal : Fonts.Highlight);
					this.blinkOn = !this.blinkOn;
				}
				if (this.showPrimary) {
					this.primaryFrame = font;
				} else {
					this.secondaryFrame = font;
				}
			}
		}

		/// <summary>
		/// Resets the round: board off, animation armed at frame -1, countdown 0 and no piece, so
		/// the next move restarts the sequence.
		/// </summary>
		public override void OnClose() {
			if (this.parentScreen != null) {
				this.parentScreen.Show();
			}
			this.boardEnabled2 = false;
			this.animating = true;
			this.moveReady2 = false;
			this.frameIndex = -1;
			this.countdown = 0;
			this.currentPiece = null;
		}

		public override void Update() {
			this.OnClose();
		}

		public static ScreenBase instance = null;

		public BaseScreen parentScreen;

		public TextureImage backgroundImage;

		protected bool isActive;

		public TextureImage[] borderImages;

		public TextureImage[] animationFrames;

		public TextureImage titleImage;

		public TextureImage subtitleImage;

		public TextureImage footerImage;

		public bool showPrimary = true;

		public bool boardEnabled2;

		public bool animating;

		public bool moveReady2;

		protected Actor currentPiece;

		protected int stateValue;

		protected int countdown = 0;

		protected int frameIndex;

		protected int stepValue;

		public bool paused;

		public short speed;

		protected Fonts primaryFrame = null;

		protected Fonts secondaryFrame = null;

		private int lastCountdownSecond;

		private int lastFrameSecond;

		private long lastBlinkTicks;

		private bool blinkOn = false;
	}
}
