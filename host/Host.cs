// The host: does the engine's part for the game's scripts. It holds the levels as their scenes
// would, runs the frames in real time, turns typed commands into touches, mouse clicks and button
// presses, and prints the screen as text.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using _4Wins;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// Set when the MainMenu level loads. It stops Main's loop and any running wait.
	/// </summary>
	internal static bool Ended;
	internal static bool Printing;
	/// <summary>
	/// The text last written out, so Frame prints only screens that changed.
	/// </summary>
	private static string ms_LastScreen;
	/// <summary>
	/// The deadline of the next frame. Advancing it by a fixed step keeps the average frame rate
	/// even when single frames run late.
	/// </summary>
	private static DateTime ms_NextFrame = DateTime.UtcNow;

	public static void Main(string[] args)
	{
		Printing = true;
		// Setup runs before input is read and can block while a hosting game waits for its peer.
		Setup(args);
		BlockingCollection<string> commands = new BlockingCollection<string>();
		// ReadLine blocks, so it runs on its own background thread, and frames keep running while
		// no command is typed.
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				commands.Add(line);
			}
			// After end of input, IsCompleted turns true once the queue is empty, which ends the
			// loop.
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		while (!Ended && !commands.IsCompleted)
		{
			string command;
			// TryTake does not wait. A command is followed by a print of the screen even when it
			// has not changed, and with no command one frame runs.
			if (commands.TryTake(out command))
			{
				Execute(command);
				Console.Write(ms_LastScreen = Render());
			}
			else
			{
				Frame();
			}
		}
	}

	// game [--ai LEVEL] [--turn SECONDS] [--starter 1|2] [--players human-ai|human-human|ai-ai]
	// [--host PORT | --join PORT], tutorial, or cells.
	internal static void Setup(string[] args)
	{
		// A fresh GameSetup and a cleared Ended let a second call start from defaults.
		Ended = false;
		GameSetup setup = GameSetup.Instance = new GameSetup();
		Levels.Player1Human = true;
		Levels.Player2Human = false;
		// args[0] names the level, and the options follow in pairs. A last option without a value
		// is skipped. For example, "game --ai normal --turn 10" reads i = 1 and i = 3.
		for (int i = 1; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			switch (args[i])
			{
			case "--ai": setup.AIDifficulty = (Playground.AIDifficulty)Enum.Parse(typeof(Playground.AIDifficulty), value, true); break;
			case "--turn": setup.TurnTime = int.Parse(value); break;
			// Any value other than "2" gives Player1.
			case "--starter": setup.Starter = value == "2" ? Players.Player2 : Players.Player1; break;
			case "--players":
				// "human-ai" makes only player 1 human, and "ai-ai" makes neither human.
				Levels.Player1Human = value.StartsWith("human");
				Levels.Player2Human = value.EndsWith("human");
				break;
			case "--host":
				setup.SinglePlayer = false;
				uLink.Network.InitializeServer(1, int.Parse(value));
				Console.WriteLine("Waiting for the other player on port " + value);
				// Frames keep running until the first connection arrives.
				while (uLink.Network.connections.Length == 0)
				{
					Frame();
				}
				break;
			case "--join":
				setup.SinglePlayer = false;
				Join(int.Parse(value));
				break;
			default: Console.WriteLine("unknown option: " + args[i]); break;
			}
		}
		// Levels must be registered before any is loaded.
		Levels.Register();
		Application.LoadLevel(args.Length > 0 ? args[0] : "game");
		Frame();
		Frame();
	}

	// The other player's host may not listen yet: try for a few seconds.
	private static void Join(int port)
	{
		for (int tries = 0; ; tries++)
		{
			try
			{
				uLink.Network.Connect("127.0.0.1", port);
				return;
			}
			catch (System.Net.Sockets.SocketException)
			{
				if (tries == 20)
				{
					throw;
				}
				Thread.Sleep(500);
			}
		}
	}

	// One frame in real time, with the touches of that frame.
	internal static void Frame(params Touch[] touches)
	{
		// The given touches hold for this frame only. With no argument, the frame has none.
		Input.SetTouches(touches);
		PlayerLoop.RunFrame();
		// For example, at a target of 30 frames per second the deadline moves by about 33 ms.
		ms_NextFrame = ms_NextFrame.AddSeconds(1.0 / Application.targetFrameRate);
		TimeSpan rest = ms_NextFrame - DateTime.UtcNow;
		if (rest > TimeSpan.Zero)
		{
			Thread.Sleep(rest);
		}
		else
		{
			// When behind schedule, the deadline restarts from now, so no burst of catch-up frames
			// follows.
			ms_NextFrame = DateTime.UtcNow;
		}
		if (Printing)
		{
			string screen = Render();
			if (screen != ms_LastScreen)
			{
				Console.Write(ms_LastScreen = screen);
			}
		}
	}

	internal static void Execute(string line)
	{
		// Any exception of a command is caught below and reported, so a bad line such as "swipe
		// 10" does not end the run.
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (words.Length > 0 ? words[0] : "")
			{
			case "": break;
			case "tap":
				// A tap takes two frames, Began and then Ended, at the same point.
				Vector2 point = ScreenPoint(words);
				Frame(new Touch { phase = TouchPhase.Began, position = point });
				Frame(new Touch { phase = TouchPhase.Ended, position = point });
				break;
			case "click":
				// The mouse is held for one frame and released on the next.
				Input.mousePosition = ScreenPoint(words);
				Input.mouseHeld = true;
				Frame();
				Input.mouseHeld = false;
				Frame();
				break;
			case "swipe": Swipe(Number(words[1]), Number(words[2])); break;
			case "press": Press(words[1]); break;
			case "wait":
				DateTime until = DateTime.UtcNow.AddSeconds(Number(words[1]));
				// Frames run until the time is up or the run has ended.
				while (DateTime.UtcNow < until && !Ended)
				{
					Frame();
				}
				break;
			default: Console.WriteLine("unknown command: " + line); break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("cannot do '" + line + "': " + e.Message);
		}
	}

	private static float Number(string word)
	{
		// The invariant culture makes "0.5" parse the same on any locale.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// X Y Z: the field or cell there; PX PY: a point of the screen; NAME: that object.
	private static Vector2 ScreenPoint(string[] words)
	{
		// Three words are a pixel point. With four, "tap 1 2 3" joins to "123" and tries
		// Field_123, then Cell_123, then an object named "123".
		if (words.Length == 3)
		{
			return new Vector2(Number(words[1]), Number(words[2]));
		}
		string name = words.Length == 4 ? words[1] + words[2] + words[3] : words[1];
		GameObject target = GameObject.Find("Field_" + name) ?? GameObject.Find("Cell_" + name) ?? GameObject.Find(name);
		if (target == null)
		{
			throw new ArgumentException("no object " + name + " on the screen");
		}
		// The screen point is a Vector3, and its depth is dropped in the conversion to Vector2.
		return Camera.main.WorldToScreenPoint(target.transform.position);
	}

	// A one-finger drag from the centre of the screen, over half a second.
	private static void Swipe(float dx, float dy)
	{
		// For example, "swipe 140 0" moves 10 pixels in each of 14 Moved frames. At OrbitCamera's
		// 0.3 degrees per pixel that turns the board 42 degrees.
		const int steps = 14;
		Vector2 position = new Vector2(Screen.width / 2, Screen.height / 2);
		Vector2 delta = new Vector2(dx / steps, dy / steps);
		Frame(new Touch { phase = TouchPhase.Began, position = position });
		for (int i = 0; i < steps; i++)
		{
			position = position + delta;
			Frame(new Touch { phase = TouchPhase.Moved, position = position, deltaPosition = delta });
		}
		Frame(new Touch { phase = TouchPhase.Ended, position = position });
	}

	private static void Press(string name)
	{
		GameObject button = GameObject.Find(name);
		// Only objects carrying a ButtonMessage count as buttons. Its message goes by name to its
		// target, then one frame runs.
		ButtonMessage message = button != null ? button.GetComponent<ButtonMessage>() : null;
		if (message == null)
		{
			throw new ArgumentException("no button " + name + " on the screen");
		}
		message.Target.SendMessage(message.Message);
		Frame();
	}

	internal static string Render()
	{
		StringBuilder screen = new StringBuilder("----\n");
		// The board is drawn only when field or cell 000 exists, and always as 4×4×4. Each text
		// row is one X, with four blocks for the layers Y, each of four Z cells.
		if (GameObject.Find("Field_000") != null || GameObject.Find("Cell_000") != null)
		{
			screen.Append("layer 0   layer 1   layer 2   layer 3   (rows X, columns Z)\n");
			for (int x = 0; x < 4; x++)
			{
				for (int y = 0; y < 4; y++)
				{
					for (int z = 0; z < 4; z++)
					{
						string name = "" + x + y + z;
						screen.Append(Cell(GameObject.Find("Field_" + name) ?? GameObject.Find("Cell_" + name)));
					}
					screen.Append("  ");
				}
				screen.Append("\n");
			}
		}
		GameObject playground = GameObject.Find("Playground");
		// The current player is read from Playground's private field by reflection, and only while
		// the game continues.
		if (playground != null && playground.GetComponent<Playground>().GameState == GameState.Continue)
		{
			FieldInfo current = typeof(Playground).GetField("m_CurrentPlayer", BindingFlags.Instance | BindingFlags.NonPublic);
			Player player = (Player)current.GetValue(playground.GetComponent<Playground>());
			if (player != null)
			{
				screen.Append("turn: " + player.Name + "\n");
			}
		}
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			// Empty or fully transparent labels are left out. Each label is named with its parent.
			if (label.text != "" && label.color.a > 0)
			{
				// Only exactly red or exactly green gets a colour tag.
				string color = label.color.Equals(Color.red) ? " [red]" : label.color.Equals(Color.green) ? " [green]" : "";
				Transform parent = label.transform.parent;
				screen.Append((parent != null ? parent.gameObject.name + "/" : "") + label.gameObject.name + ": " + label.text + color + "\n");
			}
		}
		foreach (string text in GUILayout.drawn)
		{
			// Line breaks are flattened so each GUI text prints on one line.
			screen.Append("GUI: " + text.Replace("\r\n", " ") + "\n");
		}
		return screen.ToString();
	}

	// R, B or K for a red, blue or black ball, * where its flare is lit.
	private static string Cell(GameObject field)
	{
		string[] balls = { "Red_Ball", "Blue_Ball", "Black_Ball" };
		for (int i = 0; i < balls.Length; i++)
		{
			Transform child = field.transform.FindChild(balls[i]);
			if (child != null && child.renderer.enabled)
			{
				LensFlare flare = child.GetComponent<LensFlare>();
				return "RBK"[i] + (flare != null && flare.enabled ? "*" : " ");
			}
		}
		return ". ";
	}
}

// A button of a level: pressing it sends its message to its target, as the scene's buttons do.
public class ButtonMessage : MonoBehaviour
{
	public GameObject Target;
	/// <summary>
	/// The name of the method that SendMessage calls on the target, such as "OnReplay".
	/// </summary>
	public string Message;
}
