/*
 * Walks the tutorial level step by step through to its end, checks that the Music object and its
 * AudioSource survive a reload of the cells level, and checks the balls that clicks show in the
 * cells level.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LevelTests
	{
		private static bool Shows(string name)
		{
			return Play.Find(name) != null;
		}

		private static bool Filled(GameObject step)
		{
			// A tutorial step counts as filled once its red ball mesh is rendered.
			return step.transform.FindChild("MyPlayground/Ball/Red_Ball").renderer.enabled;
		}

		[Fact]
		public void TheTutorialRunsFromTheSwipeToTheMainMenu()
		{
			Play.Start("tutorial");
			Host.Execute("swipe 150 0");
			Play.Until(() => Shows("Step2"), 2);
			GameObject step2 = Play.Find("Step2");

			// A tap on a bare screen point fills nothing; only tapping the Ball fills the step and
			// shows the First Move achievement.
			Host.Execute("tap 100 100");
			Assert.False(Filled(step2));
			Host.Execute("tap Ball");
			Assert.True(Filled(step2));
			Assert.Equal("First Move", Play.Label("Description"));
			Play.Until(() => Shows("Step3"), 2);

			Host.Execute("tap Ball");
			Play.Until(() => Shows("Step4"), 2);
			Host.Execute("tap Ball");
			Assert.True(Play.Find("OtherRedBall").GetComponent<LensFlare>().enabled);
			Play.Until(() => Shows("Step5"), 2);

			// After Step5 the combo hints show one after the other, then the level ends within 7
			// seconds.
			Play.Until(() => Shows("Combo1"), 6);
			Play.Until(() => Shows("Combo2") && !Shows("Combo1"), 6);
			Play.Until(() => Host.Ended, 7);
		}

		[Fact]
		public void TheMusicPlaysOnAcrossLevelLoads()
		{
			Play.Start("cells");
			AudioSource music = Play.Find("Music").GetComponent<AudioSource>();
			Host.Execute("wait 0.3");
			float before = music.time;
			Host.Execute("click 0 0 0");
			Application.LoadLevel("cells");
			Host.Frame();
			Host.Frame();
			// The same AudioSource instance after LoadLevel shows the Music object was carried
			// over; its stored time must lie between the time before the reload and now.
			Assert.True(Play.Find("Music").GetComponent<AudioSource>() == music);
			Assert.True(music.time >= before);
			Assert.InRange(Play.Find("Music").GetComponent<Music>().currentMusicTime, before, music.time);
		}

		[Fact]
		public void CellsShowARedThenABlackBallOnEachClick()
		{
			Play.Start("cells");
			VisibleMeshController.Player = 1;
			Host.Execute("click 0 0 0");
			Host.Execute("click 1 2 3");
			Host.Execute("click 10 10");
			Host.Execute("click 3 3 3");
			Host.Execute("click 0 0 0");
			Assert.Equal(2, VisibleMeshController.Player);
			Assert.False(Play.Find("Cell_000").transform.FindChild("Black_Ball").renderer.enabled);
			Assert.StartsWith("R . . . ", Host.Render().Split('\n')[2]);
			// The offset 2 * 4 * 2 + 2 * 2 + 2 * 3 = 26, at two characters per cell, picks the
			// cell of the second click, which must show K.
			Assert.Equal("K ", Host.Render().Split('\n')[3].Substring(2 * 4 * 2 + 2 * 2 + 2 * 3, 2));
			Assert.EndsWith("R   ", Host.Render().Split('\n')[5]);
		}
	}
}
