// Stand-in for the Unity player (the host): builds the game's scene in code (Unity would load it from the scene file),
// runs the frames through the engine stand-in's player loop (UnityEngine.Host.PlayerLoop) and feeds input from a
// plain script, read from a file or from standard input, one command a line ('#' starts a comment):
//
//   wait N          run N frames            wait Nms    run frames for N milliseconds
//   key NAME        press and release a key (a KeyCode name such as Return, F1, UpArrow or A, or one character);
//                   Return also ends the open on-screen keyboard (its Done)
//   tap X Y         touch and let go at X,Y (screen pixels from the top-left corner)
//   drag X1 Y1 X2 Y2 [N]   touch at X1,Y1, move to X2,Y2 over N frames (default 5), let go
//   type TEXT       type TEXT into the open on-screen keyboard
//   done            press the on-screen keyboard's Done key
//   print           print the screen: the current screen, the last frame's labels (text and place) and image count
//   pause | resume  the application goes to the background / comes back
//   quit            the application quits and the host stops
//
// Frames run at the frame rate (30 a second) also while the script waits for input; at the end of the script the
// game keeps running until it is stopped (Ctrl-C counts as quit).
//
//   dotnet run --project stubs/UnityPlayer -- [--script FILE] [--width W] [--height H] [--fps N]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class Player
	{
		private static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double frameSeconds = 1.0 / 30.0;
		private static volatile bool stopping;

		public static int Main(string[] args)
		{
			string scriptPath = null;
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (args[i] == "--script" && value != null) scriptPath = args[++i];
				else if (args[i] == "--width" && value != null) Screen.width = int.Parse(args[++i]);
				else if (args[i] == "--height" && value != null) Screen.height = int.Parse(args[++i]);
				else if (args[i] == "--fps" && value != null) frameSeconds = 1.0 / double.Parse(args[++i], CultureInfo.InvariantCulture);
				else
				{
					Console.Error.WriteLine("usage: UnityPlayer [--script FILE] [--width W] [--height H] [--fps N]");
					return 2;
				}
			}
			TextReader input = scriptPath == null || scriptPath == "-" ? Console.In : new StreamReader(scriptPath);
			new Thread(() => ReadCommands(input)) { IsBackground = true }.Start();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopping = true; };

			BuildScene();
			while (!stopping)
			{
				string line;
				if (commands.TryTake(out line))
				{
					Run(line);
				}
				else
				{
					Frame();
				}
			}
			PlayerLoop.Quit();
			return 0;
		}

		/// <summary>The scene: the object the game finds by name holding Main (off until ProcessToGame turns it on) and the
		/// AudioSource Main plays through, the canvas, and the splash object with ProcessToGame and its images and text.</summary>
		public static void BuildScene()
		{
			Directory.CreateDirectory(Application.persistentDataPath); // Unity makes the data folder before the game runs
			// AudioPlayer looks this object up with GameObject.Find(StringResources.GetString36()); StringResources is internal.
			string mainName = (string)typeof(global::Main).Assembly.GetType("App.Localization.StringResources").GetMethod("GetString36").Invoke(null, null);
			GameObject mainObject = new GameObject(mainName);
			global::Main main = mainObject.AddComponent<global::Main>();
			main.enabled = false;
			mainObject.AddComponent<AudioSource>();
			mainObject.AddComponent<AntiCheat>();
			mainObject.AddComponent<FirebaseInit>();

			GameObject canvasObject = new GameObject("Canvas");
			canvasObject.AddComponent<RectTransform>();
			main.rCanvas = canvasObject.AddComponent<Canvas>();

			GameObject splash = new GameObject("ProcessToGame");
			ProcessToGame process = splash.AddComponent<ProcessToGame>();
			process.main = main;
			process.bgImg = UiObject("bgImg", canvasObject);
			process.bgImg.AddComponent<Image>();
			process.charImg = UiObject("charImg", canvasObject);
			process.charImg.AddComponent<Image>();
			process.titleImg = UiObject("titleImg", canvasObject);
			process.titleImg.AddComponent<Image>();
			process.text = UiObject("text", canvasObject);
			process.text.AddComponent<Text>();
		}

		private static GameObject UiObject(string name, GameObject parent)
		{
			GameObject gameObject = new GameObject(name);
			gameObject.AddComponent<RectTransform>();
			gameObject.transform.SetParent(parent.transform);
			return gameObject;
		}

		private static void ReadCommands(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				commands.Add(line);
			}
		}

		private static void Frame()
		{
			double start = clock.Elapsed.TotalSeconds;
			PlayerLoop.RunFrame();
			double left = frameSeconds - (clock.Elapsed.TotalSeconds - start);
			if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
		}

		private static void Frames(int count)
		{
			for (int i = 0; i < count && !stopping; i++) Frame();
		}

		public static void Run(string line)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0) return;
			int space = line.IndexOf(' ');
			string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (command)
				{
				case "wait":
					if (rest.EndsWith("ms"))
					{
						double until = clock.Elapsed.TotalMilliseconds + double.Parse(rest.Substring(0, rest.Length - 2), CultureInfo.InvariantCulture);
						while (clock.Elapsed.TotalMilliseconds < until && !stopping) Frame();
					}
					else
					{
						Frames(int.Parse(rest));
					}
					break;
				case "key":
					KeyCode key = ParseKey(rest);
					if (key == KeyCode.Return && TouchScreenKeyboard.visible) TouchScreenKeyboard.current.done = true;
					PlayerLoop.KeyDown(key, Character(key, rest));
					Frame();
					PlayerLoop.KeyUp(key);
					Frame();
					break;
				case "tap":
					PlayerLoop.MouseDown(Number(words[0]), Number(words[1]));
					Frame();
					PlayerLoop.MouseUp(Number(words[0]), Number(words[1]));
					Frame();
					break;
				case "drag":
					float x1 = Number(words[0]), y1 = Number(words[1]), x2 = Number(words[2]), y2 = Number(words[3]);
					int steps = words.Length > 4 ? int.Parse(words[4]) : 5;
					PlayerLoop.MouseDown(x1, y1);
					Frame();
					for (int i = 1; i <= steps; i++)
					{
						PlayerLoop.MouseDrag(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
						Frame();
					}
					PlayerLoop.MouseUp(x2, y2);
					Frame();
					break;
				case "type":
					if (!PlayerLoop.Type(rest)) Console.Error.WriteLine("type: no on-screen keyboard is open");
					Frame();
					break;
				case "done":
					if (!PlayerLoop.Done()) Console.Error.WriteLine("done: no on-screen keyboard is open");
					Frame();
					break;
				case "print":
					Print();
					break;
				case "pause":
					PlayerLoop.Pause(true);
					break;
				case "resume":
					PlayerLoop.Pause(false);
					break;
				case "quit":
					stopping = true;
					break;
				default:
					Console.Error.WriteLine("unknown command: " + line);
					break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.Error.WriteLine("bad command: " + line);
			}
		}

		private static float Number(string word)
		{
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		private static KeyCode ParseKey(string name)
		{
			if (name.Length == 1)
			{
				char c = char.ToLowerInvariant(name[0]);
				if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
				if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
				if (c == ' ') return KeyCode.Space;
				if (c == '.') return KeyCode.Period;
				if (c == '@') return KeyCode.At;
			}
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		/// <summary>The character the key types (Unity sends it in a second KeyDown event), or none.</summary>
		private static char Character(KeyCode key, string name)
		{
			if (name.Length == 1) return name[0];
			if (key == KeyCode.Space) return ' ';
			if (key == KeyCode.Return) return '\n';
			if (key == KeyCode.Tab) return '\t';
			return '\0';
		}

		private static void Print()
		{
			FrameRecord frame = PlayerLoop.LastFrame;
			object screen = Core.GameScreen.CurrentScene;
			Console.WriteLine("frame " + frame.Frame + ", screen " + (screen == null ? "none" : screen.GetType().FullName) + ", " + frame.Images + " images");
			foreach (LabelRecord label in frame.Labels)
			{
				Console.WriteLine("  label " + (int)label.Place.x + "," + (int)label.Place.y + " \"" + OneLine(label.Text) + "\"");
			}
			foreach (GameObject gameObject in GameObject.All)
			{
				Text text = gameObject == null || !gameObject.activeSelf ? null : gameObject.GetComponent<Text>();
				if (text != null && !string.IsNullOrEmpty(text.text))
				{
					Console.WriteLine("  ui " + gameObject.name + " \"" + OneLine(text.text) + "\"");
				}
			}
			Console.Out.Flush();
		}

		private static string OneLine(string text)
		{
			return text == null ? "" : text.Replace("\n", "\\n");
		}
	}
}
