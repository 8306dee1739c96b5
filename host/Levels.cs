// The host's levels, built as their scenes would hold them: the game, the tutorial and the click
// cells. The main menu is not in this code: loading it ends the run.
using System;
using UnityEngine;

internal static class Levels
{
	/// <summary>
	/// Setup sets these from --players before the level loads, and BuildGame copies them into the
	/// Playground.
	/// </summary>
	internal static bool Player1Human = true;
	internal static bool Player2Human;

	// Every field can be tapped from here: no ball hides another's centre.
	private static readonly Vector3 ms_CameraPosition = new Vector3(36.5f, 18.4f, 9.8f);

	/// <summary>
	/// Each name maps to a builder run on load. MainMenu only ends the run.
	/// </summary>
	internal static void Register()
	{
		Application.RegisterLevel("game", BuildGame);
		Application.RegisterLevel("tutorial", BuildTutorial);
		Application.RegisterLevel("cells", BuildCells);
		Application.RegisterLevel("MainMenu", () =>
		{
			Console.WriteLine("Level MainMenu is not in this code: the run ends.");
			Host.Ended = true;
		});
		// The Find check keeps a repeated Register, from a second Setup, from adding a second
		// Music object.
		if (GameObject.Find("Music") == null)
		{
			// The music object of the main menu's level, made once before the first level.
			GameObject music = new GameObject("Music");
			music.AddComponent<AudioSource>().Play();
			music.AddComponent<Music>();
		}
	}

	private static GameObject Make(string name, GameObject parent = null, Vector3 position = new Vector3())
	{
		GameObject go = new GameObject(name);
		// The position is set before parenting, so it is a world position. That is why cell balls
		// are given their cell's position.
		go.transform.position = position;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	private static UILabel Label(string name, GameObject parent, string text)
	{
		UILabel label = Make(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Returns the button's object so a label can hang below it, as Back's does.
	/// </summary>
	private static GameObject Button(string name, GameObject parent, GameObject target, string message)
	{
		ButtonMessage button = Make(name, parent).AddComponent<ButtonMessage>();
		button.Target = target;
		button.Message = message;
		return button.gameObject;
	}

	private static OrbitCamera MainCamera()
	{
		// Looks at the origin, and OrbitCamera's Center defaults to zero, so a swipe orbits the
		// origin. Camera.main is later used by BuildGame and by Host.ScreenPoint.
		GameObject camera = Make("Main Camera", null, ms_CameraPosition);
		camera.AddComponent<Camera>();
		camera.transform.LookAt(new Vector3());
		return camera.AddComponent<OrbitCamera>();
	}

	private static GameObject Ball(string name, GameObject parent, Vector3 position)
	{
		GameObject ball = Make(name, parent, position);
		// Host.Cell reads the renderer to see the ball and the flare for its star, and the flare
		// starts off.
		ball.AddComponent<MeshRenderer>();
		ball.AddComponent<LensFlare>().enabled = false;
		ball.AddComponent<Animation>();
		return ball;
	}

	private static GameObject Inactive(GameObject go)
	{
		go.SetActiveRecursively(false);
		return go;
	}

	/// <summary>
	/// An inactive template with an AudioSource and empty child labels for the given names.
	/// </summary>
	private static GameObject Prefab(string name, params string[] labels)
	{
		GameObject prefab = Make(name);
		prefab.AddComponent<AudioSource>();
		foreach (string label in labels)
		{
			Label(label, prefab, "");
		}
		return Inactive(prefab);
	}

	private static void BuildGame()
	{
		MainCamera();
		// The board field template: a FieldScript, a 0.5 collider and hidden-state balls in red
		// and blue, handed over inactive as FieldPrefab.
		GameObject field = Make("Field");
		field.AddComponent<FieldScript>();
		field.AddComponent<Collider>().radius = 0.5f;
		Ball("Red_Ball", field, new Vector3());
		Ball("Blue_Ball", field, new Vector3());

		GameObject go = Make("Playground");
		Playground playground = go.AddComponent<Playground>();
		SummaryScreen summary = go.AddComponent<SummaryScreen>();
		go.AddComponent<uLink.NetworkView>();
		playground.Player1_Human = Player1Human;
		playground.Player2_Human = Player2Human;
		playground.MinAIMoveTime = 1;
		playground.MaxAIMoveTime = 2;
		playground.FieldPrefab = Inactive(field);
		playground.Player1Effect = Prefab("Player1Effect");
		playground.Player2Effect = Prefab("Player2Effect");
		playground.HighlightPlayer1 = Inactive(Label("HighlightPlayer1", null, "Your turn").gameObject);
		playground.HighlightPlayer2 = Inactive(Label("HighlightPlayer2", null, "Other player's turn").gameObject);
		playground.TurnTimeLabel = Label("TurnTimeLabel", null, "");
		// Host's "press Abort" sends AbortGame to the Playground object.
		Button("Abort", null, go, "AbortGame");

		GameObject panel = Make("SummaryPanel");
		summary.Panel = panel;
		summary.ResultLabel = Label("Result", panel, "");
		summary.PointsLabel = Label("Points", panel, "");
		summary.AchievementPointsLabel = Label("AchievementPoints", panel, "");
		summary.GameTimeLabel = Label("GameTime", panel, "");
		playground.ReplayButton = Button("Replay", panel, go, "OnReplay");
		Label("UILabel", Make("Animation", playground.ReplayButton), "Replay");
		Label("UILabel", Button("Back", panel, go, "OnBack"), "Back");
		// Stays hidden until SummaryScreen activates it with all its children.
		Inactive(panel);

		playground.NewAchievementPanel = NewAchievementPanel();
		playground.NewAchievementPrefab = Prefab("Achievement", "Description", "Points");
		playground.NewRankPanel = Inactive(Label("NewRankPanel", null, "New rank!").gameObject);
		PlayerInfoBar info = Make("PlayerInfo1").AddComponent<PlayerInfoBar>();
		info.ScoreLabel = Label("Score", info.gameObject, "");
		info.RankLabel = Label("Rank", info.gameObject, "");
		info.ProgressLabel = Label("Progress", info.gameObject, "");
		playground.PlayerInfo1 = info;

		// The victory screen's collider lies above the board on the screen.
		Ray ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height - 40));
		GameObject victory = Make("VictoryScreen", null, ray.origin + ray.direction * 10);
		victory.AddComponent<VictoryScreen>().Playground = go.transform;
		victory.AddComponent<Collider>().radius = 0.5f;
	}

	private static GameObject NewAchievementPanel()
	{
		GameObject panel = Make("NewAchievementPanel");
		// Used both by the game and by tutorial step 2.
		Make("Panel - NEW ACHIVEMENT", panel).AddComponent<UITable>();
		return Inactive(panel);
	}

	private static TweenColor Tween(UILabel label, GameObject receiver, string message)
	{
		// Starts disabled and lasts half a second. When it finishes, its message goes to the
		// receiver.
		TweenColor tween = label.gameObject.AddComponent<TweenColor>();
		tween.enabled = false;
		tween.duration = 0.5f;
		tween.eventReceiver = receiver;
		tween.callWhenFinished = message;
		return tween;
	}

	private static void BuildTutorial()
	{
		OrbitCamera camera = MainCamera();
		Animation flare = Make("FlareAnimation").AddComponent<Animation>();
		Animation rotate = Make("PlaygroundRotateAnim").AddComponent<Animation>();
		GameObject particles = Prefab("Particles");
		string[] texts = { "Swipe to turn the board", "Tap the ball to place a stone", "Tap the ball to block", "Tap the ball to connect four", "Well done!" };
		GameObject[] panels = new GameObject[5];
		// Panel i holds texts[i] as Step(i+1). Only Step5's tween sends PanelFadeOutFinished.
		for (int i = 4; i >= 0; i--)
		{
			panels[i] = Make("Step" + (i + 1));
			Tween(Label("Text", panels[i], texts[i]), panels[i], i == 4 ? "PanelFadeOutFinished" : "FadeOutFinished");
		}

		// Every step shares one camera and one flare animation. Steps 2 to 4 also share the rotate
		// animation and the particle template.
		Tutorial_01_SwipeToTurn step1 = panels[0].AddComponent<Tutorial_01_SwipeToTurn>();
		step1.MainCamera = camera;
		step1.MyPlayground = Make("MyPlayground", panels[0]);
		step1.NextPanel = panels[1];
		step1.FlareAnimation = flare;

		Tutorial_02_TapToPlace step2 = panels[1].AddComponent<Tutorial_02_TapToPlace>();
		step2.MainCamera = camera;
		step2.MyPlayground = Make("MyPlayground", panels[1]);
		step2.NextPanel = panels[2];
		step2.FlareAnimation = flare;
		step2.PlaygroundRotateAnim = rotate;
		step2.BallToPlace = TutorialBall(step2.MyPlayground, panels[1]);
		step2.ParticlePrefab = particles;
		step2.NewAchievementPanel = NewAchievementPanel();
		step2.NewAchievementPrefab = Prefab("Achievement", "Description", "Points");

		Tutorial_03_TapToBlock step3 = panels[2].AddComponent<Tutorial_03_TapToBlock>();
		step3.MainCamera = camera;
		step3.MyPlayground = Make("MyPlayground", panels[2]);
		step3.NextPanel = panels[3];
		step3.FlareAnimation = flare;
		step3.PlaygroundRotateAnim = rotate;
		step3.BallToPlace = TutorialBall(step3.MyPlayground, panels[2]);
		step3.ParticlePrefab = particles;

		Tutorial_04_TapToConnect step4 = panels[3].AddComponent<Tutorial_04_TapToConnect>();
		step4.MainCamera = camera;
		step4.MyPlayground = Make("MyPlayground", panels[3]);
		step4.NextPanel = panels[4];
		step4.FlareAnimation = flare;
		step4.PlaygroundRotateAnim = rotate;
		step4.BallToPlace = TutorialBall(step4.MyPlayground, panels[3]);
		step4.OtherRedBalls = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// With the placed ball at the board's centre, these sit at z = 4, 8 and 12, giving
			// four in a row 4 units apart.
			step4.OtherRedBalls[i] = Ball("OtherRedBall", step4.MyPlayground, new Vector3(0, 0, 4 * i + 4));
		}
		step4.ParticlePrefab = particles;

		Tutorial_05_Done step5 = panels[4].AddComponent<Tutorial_05_Done>();
		step5.Combos = new GameObject[] { Inactive(Label("Combo1", null, "Four in a layer").gameObject), Inactive(Label("Combo2", null, "Four across the layers").gameObject) };
		step5.FlareAnimation = flare;
		// The fade's finish message, LoadMainMenu, goes to Step5.
		step5.FadeToBlack = Tween(Label("FadeToBlack", null, ""), panels[4], "LoadMainMenu").gameObject;

		// Only Step1 stays active at the start. The others wait for their turn.
		for (int i = 1; i < 5; i++)
		{
			Inactive(panels[i]);
		}
	}

	// A ball of the tutorial's board, at its centre: Dummy_Ball shows until it is tapped.
	private static GameObject TutorialBall(GameObject board, GameObject panel)
	{
		// The returned object becomes the step's BallToPlace, and its taps are reported to the
		// step's panel.
		GameObject ball = Make("Ball", board);
		ball.AddComponent<TutorialFieldScript>().EventTarget = panel;
		ball.AddComponent<Collider>();
		Ball("Dummy_Ball", ball, new Vector3());
		Ball("Red_Ball", ball, new Vector3()).GetComponent<MeshRenderer>().enabled = false;
		return ball;
	}

	private static void BuildCells()
	{
		MainCamera();
		for (int x = 0; x < 4; x++)
		{
			for (int y = 0; y < 4; y++)
			{
				for (int z = 0; z < 4; z++)
				{
					// Coordinates 0 to 3 map to -6, -2, 2 and 6, so the 64 cells are centred on
					// the origin the camera looks at. Host.Render draws them by their Cell_xyz
					// names, with black shown as K.
					Vector3 position = new Vector3(x * 4 - 6, y * 4 - 6, z * 4 - 6);
					GameObject cell = Make("Cell_" + x + y + z, null, position);
					cell.AddComponent<VisibleMeshController>();
					cell.AddComponent<Collider>().radius = 0.5f;
					Ball("Red_Ball", cell, position).GetComponent<MeshRenderer>().enabled = false;
					Ball("Black_Ball", cell, position).GetComponent<MeshRenderer>().enabled = false;
				}
			}
		}
	}
}
