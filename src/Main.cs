using System;
using System.Threading;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Network;
using UnityEngine;

public class Main : MonoBehaviour
{
	public static Main main;

	public static Main MainBehaviour;

	public static string mainThreadName;

	public static SocketConnection sessionGame;

	public static SocketConnection sessionData;

	public static bool isCompactDevice = true;

	public static int hdtype = 1;

	public static ObjectList listOutStr = new ObjectList();

	public static DateTime timeSend;

	public static ScreenOrientation direction = ScreenOrientation.LandscapeLeft;

	public Canvas rCanvas;

	private GuiPainter painter;

	private bool splashRemoved;

	public void Initialize()
	{
		if (Thread.CurrentThread.Name == null)
		{
			Thread.CurrentThread.Name = "Main";
		}
		Main.mainThreadName = Thread.CurrentThread.Name;
		Main.main = this;
		Main.MainBehaviour = this;
		ScreenScaler.Initialize();
		GameScreen.Instance = new GameScreen();
		GameScreen.Instance.InitializeSession();
		GameScreen.Instance.ResizeView(GameScreen.Instance.GetScaledWidth(), GameScreen.Instance.GetScaledHeight());
		GameScreen.LoadAssets();
		GameScreen.EffectPlayer = new ItemCatalog();
		new GameBootstrap();
		Main.sessionGame = new SocketConnection(StringResources.GetDefaultCommand());
		Main.sessionData = new SocketConnection(StringResources.GetString191());
		this.painter = new GuiPainter();
		// the sound channels (made on a compact device), once Main hosts them
		AudioManager.Initialize();
		LoadingScreen.GetInstance().Show();
	}

	private void Update()
	{
		GameScreen.Instance.Update();
		Main.sessionGame.ProcessOutbox();
		Main.sessionData.ProcessOutbox();
		PrefsStorage.ProcessPending();
		AudioPlayer.ProcessPending();
		TextureImage.ProcessPendingLoad();
		ResourceReader.ProcessPendingLoad();
		WebDownloader.CheckComplete();
		TouchKeyboard.Tick();
		AntiCheat.CheckTimeSpeed();
		AntiCheat.CheckMovement();
	}

	private void OnGUI()
	{
		Event current = Event.current;
		if (current.type == EventType.KeyDown)
		{
			int key = KeyCodeMap.ToKeyValue(current);
			if (key != 0)
			{
				GameScreen.Instance.MarkInput(key);
			}
		}
		else if (current.type == EventType.KeyUp)
		{
			int key = KeyCodeMap.ToKeyValue(current);
			if (key != 0)
			{
				GameScreen.Instance.HandleKeyPress(key);
			}
		}
		else if (current.type == EventType.MouseDown || current.type == EventType.MouseDrag || current.type == EventType.MouseUp)
		{
			int x = (int)(ScreenScaler.ToScaledX(Input.mousePosition.x) / (float)GuiPainter.Scale);
			int y = (int)(ScreenScaler.ToScaledY((float)Screen.height - Input.mousePosition.y) / (float)GuiPainter.Scale);
			if (current.type == EventType.MouseDown)
			{
				GameScreen.Instance.BeginTouch(x, y);
			}
			else if (current.type == EventType.MouseDrag)
			{
				GameScreen.Instance.SetPointer(x, y);
			}
			else
			{
				GameScreen.Instance.BeginDrag(x, y);
			}
		}
		else if (current.type == EventType.Repaint)
		{
			GameScreen.Instance.Draw(this.painter);
			if (!this.splashRemoved && ProcessToGame.instance != null)
			{
				this.splashRemoved = true;
				ProcessToGame.instance.DestroyImages();
			}
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused && GameScreen.Instance != null)
		{
			GameScreen.Instance.PauseSessions();
		}
	}

	private void OnApplicationQuit()
	{
		if (GameScreen.Instance != null)
		{
			GameScreen.Instance.PauseSessions();
		}
	}
}
