/*
 * Runs the full game through HostTest and checks the effect managers: pooled sound players with
 * volume, tag limits and pause; pooled visual effects that follow a target and return; on-screen
 * effects under a parent; screen fading; and the effects blocks show during a level. Show() gives
 * a text listing that includes the audio and effects now active, and Run feeds the host script
 * lines such as waits and hits.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests : HostTest
{
	/// <summary>
	/// Counts every pooled player, inactive ones included, so growth of the pool shows.
	/// </summary>
	private static int Players() { return SoundEffectManager.Instance.GetComponentsInChildren<SoundEffect>(true).Length; }

	[Fact]
	public void SoundEffectsPlayAtTheProfileVolumeWithinTheirTagLimits()
	{
		// The effects volume of 0.8 in the profile scales each sound, so a sound played at 0.5
		// gets 0.4.
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta]profile:1\n[settings]music:1.0|effects:0.8\n");
		Start();
		SoundEffectManager sounds = SoundEffectManager.Instance;
		SoundEffect first = sounds.Play("block-hit", Vector3.zero, null, false, 0.5f);
		Assert.Equal(0.4f, first.volume, 3);
		Assert.NotNull(sounds.Play("wall-hit"));
		// A second block-hit while the first still plays is refused, though wall-hit is not. Once
		// the first has stopped after 0.4 s, block-hit plays again.
		Assert.Null(sounds.Play("block-hit"));
		Run("wait 0.4");
		Assert.Equal(SoundEffect.State.STOPPED, first.state);
		Assert.NotNull(sounds.Play("block-hit"));

		Assert.Null(sounds.Play("no-such-sound"));
		Assert.Contains("Trying to play an undefined sound effect: 'no-such-sound'", m_output.ToString());
		int pool = Players();
		// Asking for as many gem sounds as there are players grows the pool by exactly one.
		for (int i = 0; i < pool; i++) sounds.Play("gem-enable");
		Assert.Equal(pool + 1, Players());

		// Pause and Stop take the gem sounds out of the listing, and Resume brings them back;
		// SetVolume goes through to NGUITools.soundVolume.
		sounds.Pause();
		Assert.DoesNotContain("audio Gem", Show());
		sounds.Resume();
		Assert.Contains("audio Gem", Show());
		sounds.Stop();
		Assert.DoesNotContain("audio Gem", Show());
		sounds.SetVolume(0.25f);
		Assert.Equal(0.25f, NGUITools.soundVolume);
	}

	[Fact]
	public void VisualEffectsPlayFollowTheirTargetAndReturnToThePool()
	{
		Start();
		Time.timeScale = 1f;
		VisualEffectManager effects = VisualEffectManager.Instance;
		// Once the game has started, the GPU loader sits at (0, 0, -1) with its camera switched
		// off.
		Assert.Equal(new Vector3(0, 0, -1), AssetGPULoader.Instance.transform.position);
		Assert.False(AssetGPULoader.Instance.GetComponent<Camera>().enabled);

		VisualEffect end = effects.Play("end-sequence", new Vector3(1, 2, 3));
		Assert.Equal(new Vector3(1, 2, 3), end.transform.position);
		// Playing while an instance is busy gives a different instance. After 3.1 s the first is
		// ready again, with its GameObject inactive.
		Assert.NotSame(end, effects.Play("end-sequence", Vector3.zero));
		Run("wait 3.1");
		Assert.True(end.ready);
		Assert.False(end.gameObject.activeSelf);

		GameObject target = new GameObject("Target");
		VisualEffect spark = effects.Play("brush-hit", Vector3.zero, Quaternion.identity, target.transform);
		// The spark follows its target: moving the target to (5, 0, 0) moves the spark there, and
		// deactivating the target returns the spark to ready.
		target.transform.position = new Vector3(5, 0, 0);
		Run("wait 0.1");
		Assert.Equal(new Vector3(5, 0, 0), spark.transform.position);
		target.SetActive(false);
		Run("wait 0.1");
		Assert.True(spark.ready);

		VisualEffect burst = effects.Play("block-break", Vector3.zero);
		// Stop readies every playing effect at once, and an unknown name gives null.
		effects.Stop();
		Assert.True(burst.ready);
		Assert.Null(effects.Play("no-such-effect", Vector3.zero));

		WriteResource("XML/Other.xml", "<Other/>");
		// A second manager, initialised after an unrelated XML resource is written, plays nothing,
		// not even block-break.
		VisualEffectManager missing = new GameObject("Effects").AddComponent<VisualEffectManager>();
		missing.Init();
		Assert.Null(missing.Play("block-break", Vector3.zero));
	}

	[Fact]
	public void OnScreenEffectsPlayUnderAParentWithDelayAndTextUntilTheirTweensEnd()
	{
		Start();
		Time.timeScale = 1f;
		Transform hud = MenuManager.Instance.GetScreen("MainScreen").transform;
		OSF osf = OSFManager.Instance.Play("score", hud, 0.5f, "+100");
		Assert.Same(hud, osf.transform.parent);
		Assert.Equal("+100", osf.GetComponentInChildren<UILabel>().text);
		// The tween stays disabled until the 0.5 s delay has passed. After the tweens end, the
		// effect is ready and parented back under OSFManager.
		Run("wait 0.4");
		Assert.False(osf.GetComponentInChildren<UITweener>().enabled);
		Run("wait 0.2");
		Assert.True(osf.GetComponentInChildren<UITweener>().enabled);
		Run("wait 1.1");
		Assert.True(osf.ready);
		Assert.Same(OSFManager.Instance.transform, osf.transform.parent);

		// A world point 10 units straight ahead of the camera lands at local x 0 under the HUD.
		OSF world = OSFManager.Instance.PlayInWorldPosition("score", hud, Camera.main.transform.position + Vector3.forward * 10);
		Assert.False(world.ready);
		Assert.Equal(0f, world.transform.localPosition.x, 3);
		Assert.Null(OSFManager.Instance.Play("no-such-osf", hud));
	}

	[Fact]
	public void ScreenFadeFadesEveryFaderOnTheRigFoundOnceItExists()
	{
		Start("Loading");
		// Steps the Loading scene for up to 600 frames, until MenuManager exists and shows
		// TitleScreen.
		for (int frame = 0; frame < 600 && (MenuManager.Instance == null || currentScreen != "TitleScreen"); frame++) Player.Step();
		ScreenFader[] faders = Object.FindObjectsOfType<ScreenFader>();
		// Three faders are found on the rig; all start fading in and finish within 0.5 s. FadeOut
		// over 0.5 s is still running at 0.2 s and done by 0.6 s.
		Assert.Equal(3, faders.Length);
		Assert.True(ScreenFade.Instance.HasFaders);
		Assert.All(faders, f => Assert.True(f.IsFading));
		Run("wait 0.5");
		Assert.All(faders, f => Assert.False(f.IsFading));
		ScreenFade.Instance.FadeOut(Color.black, 0.5f);
		Run("wait 0.2");
		Assert.All(faders, f => Assert.True(f.IsFading));
		Run("wait 0.4");
		Assert.False(ScreenFade.Instance.IsFading);
	}

	[Fact]
	public void BlocksPlayTheirEffectsPulseFlashToggleShuffleAndExit()
	{
		Start();
		PlayLevel("crystal", "1-1");
		Light light = Object.FindObjectOfType<BrushLightEffect>().GetComponentInChildren<Light>();
		// After half a second the brush light pulses between 0.5 and 1.5. The shuffle animations
		// read different normalised times, so their blocks are not in step.
		Run("wait 0.5");
		Assert.InRange(light.intensity, 0.5f, 1.5f);
		float[] shuffle = Object.FindObjectsOfType<BlockShuffleAnimation>().Select(k => k.GetComponentInChildren<Animation>().Cast<AnimationState>().First().normalizedTime).ToArray();
		Assert.True(shuffle.Distinct().Count() > 1);

		// Hitting the brush at column 2, row 3 lifts the light above its pulse range and plays its
		// sound and effect. Breaking column 3, row 1 places the break effect at x 3 × 2.85 and y
		// 5.
		Run("hit 2 3", "wait 0.15");
		Assert.True(light.intensity > 1.5f);
		Assert.Contains("audio Brush", Show());
		Assert.Contains("effect Prefabs/Effects/BrushHit", Show());
		Run("hit 3 1");
		Assert.Contains("audio Break", Show());
		Assert.Contains(Object.FindObjectsOfType<VisualEffect>(), e => e.name == "Prefabs/Effects/BlockBreak" && e.transform.position == new Vector3(3 * 2.85f, 5, 0));

		Renderer glass = Object.FindObjectsOfType<DiamondToggleState>()[0].transform.Find("Diamond_Glass").GetComponent<Renderer>();
		// A copy of the diamond is cloned and destroyed at once. Its glass keeps the inactive
		// material while the live diamond turns active.
		GameObject copy = (GameObject)Object.Instantiate(glass.transform.parent.gameObject);
		Renderer copyGlass = copy.transform.Find("Diamond_Glass").GetComponent<Renderer>();
		Object.DestroyImmediate(copy);
		Run("hit 4 1");
		Assert.Equal("DiamondActive", glass.sharedMaterial.name);
		Assert.Equal("DiamondInactive", copyGlass.sharedMaterial.name);
		// Column 4, row 5 is the killer that loses the ball in LevelTests; 2.6 s later the
		// restarted level shows the diamond inactive again.
		Run("hit 4 5", "wait 2.6");
		Assert.Equal("DiamondInactive", glass.sharedMaterial.name);

		// Clearing the level moves the exit blocks off their rest position. Four seconds later the
		// next level is up and their scale is back to one.
		Run("hit 2 3", "hit 3 1", "hit 4 1", "hit 7 1", "wait 1.8");
		BlockExitEffect[] exits = Object.FindObjectsOfType<BlockExitEffect>();
		Assert.All(exits, e => Assert.NotEqual(Vector3.zero, e.transform.localPosition));
		Run("wait 4");
		Assert.Contains("LEVEL 2", Show());
		Assert.All(Object.FindObjectsOfType<BlockExitEffect>(), e => Assert.Equal(Vector3.one, e.transform.localScale));
	}
}
