/*
 * Starts the host from the Loading or Main scene and checks the boot path. The checks cover
 * managers initialising with rising progress drawn through GUI, the title and its timed fade to
 * the main screen, volumes taken from the profile, a single MenuManager, quitting on escape and
 * prefab values read from config. Profiles written before Start supply the saved sessions and
 * volumes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : HostTest
{
	[Fact]
	public void LoadingShowsAGrowingProgressBarWhileManagersInitializeThenTheTitle()
	{
		Start("Loading");
		List<float> progress = new List<float>();
		// Steps until the initialization manager exists and reports done, sampling progress only
		// while it is initializing. The assertions then require one sample per ManagerBase and
		// strictly rising values.
		while (InitializationManager.Instance == null || !InitializationManager.Instance.done)
		{
			Player.Step();
			if (InitializationManager.Instance != null && InitializationManager.Instance.initializing) progress.Add(InitializationManager.Instance.progress);
		}
		Assert.Equal(FindObjectsCount<ManagerBase>(), progress.Count);
		for (int i = 1; i < progress.Count; i++) Assert.True(progress[i] > progress[i - 1]);
		Assert.Contains(GUI.drawn, d => d.texture.name == "LoadingImage");
		Assert.Contains(GUI.drawn, d => d.texture.name == "ProgressBarForeground" && d.rect.width > 0);
		// No main camera exists until loading has finished and the title is up.
		Assert.Null(Camera.main);

		Run("wait 1.2");
		Assert.NotNull(Camera.main);
		Assert.Null(Object.FindObjectOfType<Loader>());
		Assert.Equal("TitleScreen", currentScreen);
		Assert.Contains("label TitleLabel: Break the colours", Show());
	}

	private static int FindObjectsCount<T>() where T : Object { return Object.FindObjectsOfType<T>().Length; }

	[Fact]
	public void TheTitleFadesToTheMainScreenAfterFiveSeconds()
	{
		Start("Loading");
		// About seven seconds in, the title still shows. After 0.8 seconds more it is mid-fade
		// with alpha below 1, and 0.5 seconds after that the main screen is current.
		Run("wait 2", "wait 5");
		Assert.Equal("TitleScreen", currentScreen);
		Run("wait 0.8");
		Assert.True(MenuManager.Instance.GetScreen("TitleScreen").GetComponent<UIPanel>().alpha < 1f);
		Run("wait 0.5");
		Assert.Equal("MainScreen", currentScreen);
		Assert.Contains("button _world-crystal", Show());
	}

	[Fact]
	public void MainStartsOnItsOwnWithTheProfileVolumes()
	{
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta]profile:1|sessions:4\n[settings]music:0.5|effects:0.3\n");
		Start("Main");
		Assert.Equal("MainScreen", currentScreen);
		Assert.NotNull(Camera.main);
		Assert.Equal(0.3f, NGUITools.soundVolume, 3);
		// A MenuManager added after the first must end up destroyed, which Unity's overloaded null
		// comparison detects after the waits.
		MenuManager second = new GameObject("MenuManager").AddComponent<MenuManager>();
		Run("wait 2");
		Assert.Contains("audio Menu volume 0.50", Show());
		Assert.True(second == null);
	}

	[Fact]
	public void EscapeQuitsAndSavesTheProfileWithOneMoreSession()
	{
		Start("Main");
		Run("key escape");
		Assert.True(m_host.quit);
		// Each quit saves one more session, so the second start, from Loading, records 2.
		Assert.Contains("sessions:1|", profile);
		Start("Loading");
		Run("wait 3", "key escape");
		Assert.True(m_host.quit);
		Assert.Contains("sessions:2|", profile);
	}

	[Fact]
	public void TheBallReadsItsConfigValues()
	{
		Start("Main");
		GameObject ball = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Ball"));
		Assert.Equal(0.5f, ball.GetComponent<Rigidbody2D>().drag);
	}
}
