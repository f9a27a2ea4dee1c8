/*
 * Drives the menu through the test host's scripted commands (look, gaze, trigger, key, wait) and
 * checks the results in several places: the text dump from Show(), the captured console output,
 * the saved profile and live scene objects. A test that needs saved state writes profile.dat into
 * the data directory before it calls Start, so the host reads that file when it boots. Fill finds
 * a button's fill sprite so a test can watch gaze dwell progress. StartMenu waits out the main
 * screen's fade-in so that later gazes land on buttons that can be clicked.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : HostTest
{
	private static UISprite Fill(string buttonName)
	{
		// Takes the first MotionButton whose inner button carries the given name and returns the
		// UISprite on its FillForeground descendant; First throws when nothing matches, which
		// fails the test.
		MotionButton button = Object.FindObjectsOfType<MotionButton>().First(b => b.button.name == buttonName);
		return Utils.FindTransform(button.transform, "FillForeground").GetComponent<UISprite>();
	}

	/// <summary>Starts on the main screen, once its fade-in lets buttons be clicked.</summary>
	private void StartMenu()
	{
		Start();
		Run("wait 0.6");
	}

	private void WriteProfile(string levels, int menuTutorial = 1)
	{
		// Each profile line is a [section] header followed by pipe-separated key:value pairs.
		// menutut defaults to 1 so the menu tutorial still shows. The levels text goes in
		// verbatim, so callers pass entries that already end in a pipe.
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta]profile:1|firstRun:0|sessions:1|menutut:" + menuTutorial + "\n[levels]" + levels + "\n");
	}

	[Fact]
	public void AGazedWorldFillsAndClicksAfterTheDwellThenItsLevelsAppearInSequence()
	{
		StartMenu();
		// One second into the dwell the fill should be partway, between 0.3 and 0.7, and no level
		// button should exist yet.
		Run("look -60", "wait 0.5", "gaze _world-crystal", "wait 1");
		Assert.Equal("_world-crystal", InputManager.instance.current.name);
		Assert.InRange(Fill("_world-crystal").fillAmount, 0.3f, 0.7f);
		Assert.DoesNotContain("_level-1-1", Show());

		// The extra 1.3 seconds completes the dwell, so the click has fired and the world button
		// is gone.
		Run("wait 1.3");
		Assert.DoesNotContain("_world-crystal", Show());
		int back = -1, level = -1;
		// Steps up to 60 frames and records the first frame in which each button appears. The
		// range check after the loop needs BackButton to appear strictly before the first level
		// button, and it fails if either button never appears, leaving -1.
		for (int frame = 0; frame < 60; frame++)
		{
			Player.Step();
			if (back < 0 && Show().Contains("button BackButton")) back = frame;
			if (level < 0 && Show().Contains("button _level-1-1")) level = frame;
		}
		Assert.InRange(back, 0, level - 1);
		string all = Show();
		Assert.Contains("button _level-1-1", all);
		// With no saved profile the level has no best time, so its time label reads 999 and only
		// the first level is unlocked.
		Assert.Contains("label LabelTimeSeconds: 999", all);
		Assert.DoesNotContain("_level-1-2", all);

		Run("gaze BackButton", "trigger", "wait 0.5");
		Assert.Contains("button _world-crystal", Show());
	}

	[Fact]
	public void TheTriggerClicksAtOnceAndLockedButtonsCannotBeGazedOrClicked()
	{
		StartMenu();
		// A locked world refuses the gaze, so the command reports that it found nothing instead of
		// selecting the world, and the world's LockedForeground stays active.
		Run("gaze _world-ember", "trigger");
		Assert.Contains("nothing to gaze at named _world-ember", m_output.ToString());
		WorldSelectButton ember = Object.FindObjectsOfType<WorldSelectButton>().First(w => w.worldId == "ember");
		Assert.True(Utils.FindGameObject(ember.transform, "LockedForeground").activeInHierarchy);
		// The trigger clicks without waiting for any dwell, so 0.6 seconds is enough for the level
		// list to appear.
		Run("gaze _world-crystal", "trigger", "wait 0.6");
		Assert.Contains("button _level-1-1", Show());
		Assert.Null(Object.FindObjectsOfType<UIButton>().FirstOrDefault(b => b.name == "_level-1-2"));
	}

	[Fact]
	public void LevelButtonsShowBestTimesAndTheTutorialShowsUntilTheFirstLevelStarts()
	{
		// The last colon field of each entry is shown as the best time, so 12.34 appears as 012
		// seconds and 34 in the milliseconds label.
		WriteProfile("crystal:1-1:1:1:0:12.34|crystal:1-2:1:0:0:999.99|");
		StartMenu();
		Assert.Contains("label TutorialLabel:", Show());
		Run("gaze _world-crystal", "trigger", "wait 0.6");
		string levels = Show();
		Assert.Contains("label LabelTimeSeconds: 012", levels);
		Assert.Contains("label LabelTimeMiliseconds: 34", levels);
		Assert.Contains("button _level-1-2", levels);

		// Starting a level and escaping back returns to the main screen. Starting that level also
		// hides the tutorial and saves menutut:0.
		Run("gaze _level-1-2", "trigger", "wait 1", "key escape", "wait 1");
		Assert.Equal("MainScreen", currentScreen);
		Assert.DoesNotContain("TutorialLabel", Show());
		Assert.Contains("menutut:0", profile);
	}

	[Fact]
	public void TheCompleteLabelShowsOnceTheLastLevelIsComplete()
	{
		// Start runs twice: first with no profile, then with a profile that completes ember 2-1,
		// which is enough to show the complete label.
		Start();
		Assert.DoesNotContain("CompleteLabel", Show());
		WriteProfile("ember:2-1:1:1:0:20|");
		Start();
		string shown = Show();
		Assert.Contains("label CompleteLabel: Every level complete!", shown);
		Assert.DoesNotContain("TutorialLabel", shown);
	}

	[Fact]
	public void AboutShowsTheVersionAndReturnsByBackOrEscape()
	{
		StartMenu();
		// This is a gaze with no trigger; waiting 3.5 seconds lets the dwell click the About
		// button on its own.
		Run("gaze AboutButton", "wait 3.5");
		Assert.Equal("AboutScreen", currentScreen);
		Assert.Contains("label Version: " + Game.VERSION, Show());
		Run("gaze BackButton", "trigger", "wait 0.6");
		Assert.Equal("MainScreen", currentScreen);
		// Escape on the About screen goes back instead of quitting, which the false m_host.quit
		// confirms.
		Run("wait 0.5", "gaze AboutButton", "trigger", "wait 1.2", "key escape", "wait 0.6");
		Assert.Equal("MainScreen", currentScreen);
		Assert.False(m_host.quit);
	}

	[Fact]
	public void ResetOrientationRecentresTheHead()
	{
		StartMenu();
		// The head starts turned away from identity, so the later equality shows that the button
		// reset it.
		Run("gaze ResetOrientationButton");
		Assert.NotEqual(Quaternion.identity, Object.FindObjectOfType<CardboardHead>().transform.rotation);
		Run("trigger", "wait 0.1");
		Assert.Equal(Quaternion.identity, Object.FindObjectOfType<CardboardHead>().transform.rotation);
	}

	[Fact]
	public void MusicCrossFadesAtTheProfileVolumeAndPlaysStopsPausesAndResumes()
	{
		// The settings section sets the music volume to 0.6. At 0.75 seconds into the fade-in the
		// menu track is near half of that, and one second later it reaches the full 0.6.
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta]profile:1\n[settings]music:0.6|effects:1.0\n");
		Start();
		AudioSource menu = MusicManager.Instance.transform.Find("menu").GetComponent<AudioSource>();
		Run("wait 0.75");
		Assert.InRange(menu.volume, 0.25f, 0.35f);
		Run("wait 1");
		Assert.Equal(0.6f, menu.volume, 3);

		MusicManager music = MusicManager.Instance;
		music.Pause();
		Assert.DoesNotContain("audio Menu", Show());
		music.Resume();
		Assert.Contains("audio Menu", Show());
		music.Play("level");
		Assert.Contains("audio Level", Show());
		Assert.DoesNotContain("audio Menu", Show());
		music.Stop();
		Assert.DoesNotContain("audio Level", Show());
		music.Play("menu");
		Assert.Contains("audio Menu volume 0.60", Show());
		music.CrossFade("level");
		Run("wait 0.5");
		// Cross-fading to null fades out the current track, so after two seconds no audio is left
		// in the dump.
		music.CrossFade(null);
		Run("wait 2");
		Assert.DoesNotContain("audio", Show());
	}

	[Fact]
	public void LabelsShowTheProfileLanguageOrElseTheDefault()
	{
		Start();
		Assert.Contains("label TutorialLabel: Look at a world", Show());
		// A language code with no strings falls back to the default text while the profile keeps
		// the stored code; an unknown key returns null.
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta]profile:1|language:xx_XX\n");
		Start();
		Assert.Equal("xx_XX", Profile.Instance.meta.language);
		Assert.Contains("label TutorialLabel: Look at a world", Show());
		Assert.Null(StringManager.Instance.GetString("NO_SUCH_STRING"));
	}

	[Fact]
	public void AnalyticsReportTheSessionTheScreensAndTheLevels()
	{
		Start();
		PlayLevel("crystal", "1-1");
		// Twelve seconds inside the level put the aborted duration in the 10-20 bucket.
		Run("wait 12", "key escape", "wait 1", "quit");
		string log = m_output.ToString();
		Assert.Contains("analytics: first-session device-model=", log);
		Assert.Contains("analytics: session-start session-count=1", log);
		Assert.Contains("analytics: screen-shown screen-name=MainScreen", log);
		Assert.Contains("analytics: level-start level-id=1-1 world-id=crystal", log);
		Assert.Contains("analytics: level-end level-id=1-1 world-id=crystal result=ABORTED duration=10-20", log);
		Assert.Contains("analytics: session-end session-count=1 session-time=", log);
		// Clearing the captured output before the second Start leaves only that session's lines,
		// where the count is 2 and first-session no longer appears.
		m_output.GetStringBuilder().Clear();
		Start();
		Assert.DoesNotContain("first-session", m_output.ToString());
		Assert.Contains("analytics: session-start session-count=2", m_output.ToString());
	}
}
