/*
 * Runs the startup splash. Enter switches a portrait display to landscape, clears queued messages,
 * resizes the view, and loads the logo for the current difficulty. The background is loaded only
 * once. Update2 counts frames: on the second update it resets the reel position and loads sprites.
 * Once FrameCount passes 10, it shows ReelGame and calls GameState.iqp(-1) on each update until
 * Finished is set elsewhere.
 */
using App.Core;
using App.Localization;
using Core;
using Game.Screens;
using Network;
using UnityEngine;
namespace App.Dialogs;

public class SplashScreen : BaseScreen
{
	public static SplashScreen Instance;

	public int FrameCount = 0;

	public static TextureImage LogoImage;

	public static TextureImage BackgroundImage;

	public static bool Finished = false;

	public static SplashScreen GetInstance()
	{
		if (Instance != null)
		{
			return Instance;
		}
		Instance = new SplashScreen();
		return Instance;
	}

	public override void Enter()
	{
		if (Screen.orientation == ScreenOrientation.Portrait)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			GameScreen.CameraSnapStep = 2;
		}
		GameScreen.MessageQueue.Clear();
		GameScreen.TopOffset = 0;
		GameScreen.Instance.ResizeView(GameScreen.ScreenWidth, GameScreen.ScreenHeight);
		ReelGame.isReady = true;
		// FallbackLabels is indexed by Difficulty - 1, so Difficulty must be at least 1.
		LogoImage = TextureImage.LoadResource(StringTable.FallbackLabels[Controller.Difficulty - 1] + StringResources.rpb());
		if (BackgroundImage == null)
		{
			BackgroundImage = TextureImage.FromAsset(StringResources.rpc());
		}
		base.Enter();
		GameScreen.Backdrop.LoadAssets();
	}

	public override void Draw(GuiPainter painter)
	{
		GameScreen.Backdrop.DrawSplash(painter);
		painter.DrawImageAt(LogoImage, GameScreen.CenterX, GameScreen.CenterY, 3);
		GameScreen.FlushCanvas(painter);
	}

	public override void Update2()
	{
		if (Finished)
		{
			return;
		}
		// FrameCount starts at 0, so the sprite load happens on the second update and the hand-off
		// on the twelfth.
		if (FrameCount > 10)
		{
			ReelGame.GetInstance().Show();
			GameState.iqp(-1);
		}
		else if (FrameCount == 1)
		{
			ReelGame.ResetPosition();
			GameScreen.Backdrop.LoadSprites();
		}
		FrameCount++;
	}
}
