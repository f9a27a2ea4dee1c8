/*
 * Drives single game components through simulated frames in a bare world and checks what they
 * visibly do: mesh colour and vertex pulses, spins and scrolls under scaled and unscaled time,
 * bend projection, particles, sparkles, flashes, UI adjustment, swept collision and the crosshair.
 * Most tests build a GameObject inactive, add and configure components, then activate it, so setup
 * runs with the fields already set. Frames and Player.Step advance time, and Set assigns a field
 * by its name. The Screen size is static, so the viewport test puts it back at its end.
 */
using UnityEngine;
using Xunit;

public class ComponentTests : WorldTest
{
	[Fact]
	public void MeshAlphaPulsesBetweenItsBoundsOrHoldsWhenManual()
	{
		// Built inactive so the bounds and offset below are in place before the component starts
		// on SetActive(true).
		GameObject go = Inactive("Alpha");
		Quad(go);
		MeshAlphaAnimation alpha = go.AddComponent<MeshAlphaAnimation>();
		alpha.m_minAlpha = 0.2f;
		alpha.m_maxAlpha = 0.8f;
		alpha.m_offset = 0.25f;
		go.SetActive(true);
		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		Frames(0.5f);
		// Alpha bytes are fractions of 255. Here 0.2 gives 51 after the first half second and 0.8
		// gives 204 after the next, so with offset 0.25 the pulse sits at its minimum and then at
		// its maximum.
		Assert.Equal(51, mesh.colors32[0].a);
		Frames(0.5f);
		Assert.Equal(204, mesh.colors32[3].a);
		// In manual mode the pulse no longer drives the mesh, so the 0.5 set here survives the
		// later frames and reads back as 128.
		alpha.m_manual = true;
		alpha.SetAlpha(0.5f);
		Frames(0.3f);
		Assert.Equal(128, mesh.colors32[1].a);
	}

	[Fact]
	public void MeshScalePulsesItsVertices()
	{
		GameObject go = Inactive("Scale");
		Quad(go);
		MeshScaleAnimation scale = go.AddComponent<MeshScaleAnimation>();
		scale.m_minScale = 0.5f;
		scale.m_maxScale = 1.5f;
		scale.m_offset = 0.25f;
		go.SetActive(true);
		Frames(0.5f);
		// At scale 0.5 the last vertex reads (0.5, 0.5, 0), and at 1.5 the first reads (-1.5,
		// -1.5, 0); both fit corners one unit from the centre times the current factor.
		Near(new Vector3(0.5f, 0.5f, 0), go.GetComponent<MeshFilter>().mesh.vertices[3]);
		Frames(0.5f);
		Near(new Vector3(-1.5f, -1.5f, 0), go.GetComponent<MeshFilter>().mesh.vertices[0]);
	}

	[Fact]
	public void SpinnersAndSkyboxesTurnInTheirTimeAndUVsScroll()
	{
		Spinner spinner = new GameObject("Spinner").AddComponent<Spinner>();
		Spinner unscaled = new GameObject("Unscaled").AddComponent<Spinner>();
		unscaled.m_ignroeTimescale = true;
		RotatingSkybox sky = new GameObject("Sky").AddComponent<RotatingSkybox>();
		Set(sky, "m_rotateRate", 30f);
		Material material = new Material(Shader.Find("Diffuse"));
		UVAnimator uv = new GameObject("UV").AddComponent<UVAnimator>();
		Set(uv, "m_animationSpeed", new Vector2(0.5f, 0));
		Set(uv, "m_materials", new[] { material });
		// A quarter second gives 90° for the default spinner (360° per second), 30 × 0.25 = 7.5°
		// for the skybox and 0.5 × 0.25 = 0.125 of UV offset.
		Frames(0.25f);
		Assert.Equal(90f, spinner.transform.localRotation.eulerAngles.z, 1);
		Assert.Equal(7.5f, sky.transform.eulerAngles.y, 1);
		Assert.Equal(0.125f, material.mainTextureOffset.x, 3);

		// With time frozen, the plain spinner and the UV offset hold still. The unscaled spinner
		// reaches 180° and the skybox 15°, so those two run on unscaled time.
		Time.timeScale = 0f;
		Frames(0.25f);
		Assert.Equal(90f, spinner.transform.localRotation.eulerAngles.z, 1);
		Assert.Equal(180f, unscaled.transform.localRotation.eulerAngles.z, 1);
		Assert.Equal(15f, sky.transform.eulerAngles.y, 1);
		Assert.Equal(0.125f, material.mainTextureOffset.x, 3);
		// Deactivating and reactivating the spinner resets it to the identity rotation.
		spinner.gameObject.SetActive(false);
		spinner.gameObject.SetActive(true);
		Assert.Equal(Quaternion.identity, spinner.transform.localRotation);
	}

	[Fact]
	public void ProxyModelsSitOnTheBentArcOfTheirParent()
	{
		BendProjection bend = new GameObject("Bend").AddComponent<BendProjection>();
		bend.Init();
		bend.radius = 10;
		bend.range = 40;
		GameObject parent = new GameObject("Block");
		parent.transform.position = new Vector3(10, 2, 0);
		GameObject model = Inactive("Model");
		model.transform.parent = parent.transform;
		model.AddComponent<ProxyModel>();
		model.SetActive(true);
		Player.Step();
		// A parent at x 10 puts the model at (-10, 2, 0) facing 270°, and a parent at x 20 puts it
		// at (0, 2, 0). The height carries over, and InverseProjection(-90) maps back to 10, the x
		// that gave the first placement.
		Near(new Vector3(-10, 2, 0), model.transform.position);
		Assert.Equal(270f, model.transform.eulerAngles.y, 2);
		parent.transform.position = new Vector3(20, 2, 0);
		Player.Step();
		Near(new Vector3(0, 2, 0), model.transform.position);
		Assert.Equal(10f, bend.InverseProjection(-90f), 3);
	}

	[Fact]
	public void MenuParticlesRunInUnscaledTime()
	{
		GameObject go = new GameObject("Particles");
		go.SetActive(false);
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		// The object is inactive while the render queue is set, so MenuParticles starts with 3100
		// and copies it to the renderer's material.
		go.AddComponent<MenuParticles>().m_renderQueue = 3100;
		go.SetActive(true);
		Assert.Equal(3100, go.GetComponent<Renderer>().sharedMaterial.renderQueue);
		// With timeScale 0, half a second of frames still advances the particle time by 0.5.
		Time.timeScale = 0f;
		Frames(0.5f);
		Assert.Equal(0.5f, particles.time, 2);
	}

	[Fact]
	public void SparklesWaitFadeInThenOutAndStayHidden()
	{
		GameObject go = Inactive("Sparkle");
		UISprite sprite = go.AddComponent<UISprite>();
		SparkleEffect sparkle = go.AddComponent<SparkleEffect>();
		Set(sparkle, "m_delay", 0.5f);
		Set(sparkle, "m_inParams", new SparkleEffect.EffectParams { duration = 0.5f, alphaFrom = 0, alphaTo = 1, scaleFrom = Vector3.zero, scaleTo = Vector3.one, rotationTo = new Vector3(0, 0, 90), alphaEasing = EasingType.LINEAR, scaleEasing = EasingType.LINEAR, rotationEasing = EasingType.LINEAR });
		Set(sparkle, "m_outParams", new SparkleEffect.EffectParams { duration = 0.5f, alphaFrom = 1, alphaTo = 0, scaleFrom = Vector3.one, scaleTo = Vector3.one, alphaEasing = EasingType.LINEAR });
		go.SetActive(true);
		// Time is frozen, so every stage below runs on unscaled time: a 0.5 s delay, a 0.5 s
		// fade-in to alpha 1 with a 90° turn, then a 0.5 s fade-out.
		Time.timeScale = 0f;
		Frames(0.4f);
		Assert.False(sprite.enabled);
		// At 0.75 s the fade-in is halfway through, so linear easing gives an alpha near 0.5 and a
		// turn near 45°, inside the checked ranges.
		Frames(0.35f);
		Assert.True(sprite.enabled);
		Assert.InRange(sprite.alpha, 0.3f, 0.7f);
		Assert.InRange(go.transform.localRotation.eulerAngles.z, 30f, 60f);
		// At 1.15 s the alpha is still at least 0.5; by 1.65 s all stages are over and the sprite
		// is hidden again.
		Frames(0.4f);
		Assert.InRange(sprite.alpha, 0.5f, 1f);
		Frames(0.5f);
		Assert.False(sprite.enabled);
	}

	[Fact]
	public void RendererFlashTurnsItsRenderersRedThenRestoresThem()
	{
		GameObject go = new GameObject("Flashing");
		Material original = new Material(Shader.Find("Diffuse"));
		go.AddComponent<MeshRenderer>().sharedMaterial = original;
		Material shadow = new Material(Shader.Find("Diffuse"));
		GameObject shadowObject = new GameObject("Shadow");
		shadowObject.transform.parent = go.transform;
		shadowObject.AddComponent<MeshRenderer>().sharedMaterial = shadow;
		RendererFlash flash = go.AddComponent<RendererFlash>();
		// One Step lets the flash component set up before Flash is called.
		Player.Step();
		flash.Flash(0.2f);
		Renderer renderer = go.GetComponent<Renderer>();
		Assert.Equal(Color.red, renderer.sharedMaterial.color);
		// Only the object's own renderer turns red; the child's renderer keeps the very same
		// material instance. After 0.25 s, longer than the 0.2 s flash, the original material
		// object is back.
		Assert.Same(shadow, shadowObject.GetComponent<Renderer>().sharedMaterial);
		Frames(0.25f);
		Assert.Same(original, renderer.sharedMaterial);
	}

	[Fact]
	public void TextHighlightsAndUIRootAndViewportAdjust()
	{
		GameObject label = Inactive("Label");
		label.AddComponent<UILabel>().text = "Look {here} now";
		label.AddComponent<MenuTextHighlight>();
		label.SetActive(true);
		Player.Step();
		// Braced text becomes NGUI colour markup around the word, closed by [-].
		Assert.Equal("Look [FFEB04]here[-] now", label.GetComponent<UILabel>().text);

		Screen.width = 1600;
		Screen.height = 1200;
		GameObject root = Inactive("UIRoot");
		root.AddComponent<UIRoot>().manualHeight = 720;
		root.AddComponent<UIRootAdjustment>();
		root.SetActive(true);
		// At 1600×1200 the adjusted height is 960, which is 4/3 of the 720 set.
		Assert.Equal(960, root.GetComponent<UIRoot>().manualHeight);

		Screen.width = 1000;
		Screen.height = 500;
		Camera source = new GameObject("Source").AddComponent<Camera>();
		source.orthographic = true;
		source.orthographicSize = 5;
		Camera viewportCamera = new GameObject("Viewport").AddComponent<Camera>();
		UIViewport viewport = viewportCamera.gameObject.AddComponent<UIViewport>();
		viewport.sourceCamera = source;
		viewport.topLeft = new GameObject("TopLeft").transform;
		viewport.topLeft.position = new Vector3(-6, 3, 10);
		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.position = new Vector3(4, -3, 10);
		viewport.fullSize = 2;
		Player.Step();
		// The 1000×500 screen and size 5 make the source view 20 wide and 10 high around the
		// origin. Corners (-6, 3) and (4, -3) then give x (-6+10)/20 = 0.2, y (-3+5)/10 = 0.2,
		// width 10/20 = 0.5 and height 6/10 = 0.6. The orthographicSize is fullSize 2 × 0.6 = 1.2.
		Rect rect = viewportCamera.rect;
		Near(new Vector3(0.2f, 0.2f, 0.5f), new Vector3(rect.x, rect.y, rect.width));
		Assert.Equal(0.6f, rect.height, 3);
		Assert.Equal(1.2f, viewportCamera.orthographicSize, 3);
		Screen.width = 1920;
		Screen.height = 1080;
	}

	[Fact]
	public void FastBodiesArePulledBackToTheFirstHitOnTheirPath()
	{
		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(5, 0, 0);
		wall.AddComponent<BoxCollider>();
		GameObject body = Inactive("Body");
		body.layer = 9;
		Rigidbody rigidbody = body.AddComponent<Rigidbody>();
		body.AddComponent<BoxCollider>();
		// Mask 1 takes only layer 0, the wall's default layer, while the body sits on layer 9,
		// outside the mask.
		body.AddComponent<DontGoThroughThings>().layerMask = 1;
		body.SetActive(true);
		rigidbody.position = new Vector3(0.3f, 0, 0);
		Frames(0.05f);
		// A move to 0.3 is left alone. A jump to x 10 through the wall at x 5 is pulled back to
		// 4.05, before the wall.
		Near(new Vector3(0.3f, 0, 0), rigidbody.position);
		rigidbody.position = new Vector3(10, 0, 0);
		Frames(0.05f);
		Near(new Vector3(4.05f, 0, 0), rigidbody.position);
	}

	[Fact]
	public void AMoverBouncesOffTheFirstHitAndReportsWhatItPierces()
	{
		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(2, 0, 0);
		wall.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 4);
		GameObject ghost = new GameObject("Ghost");
		ghost.layer = 16;
		ghost.transform.position = new Vector3(0.7f, 0, 0);
		ghost.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 4);
		GameObject body = new GameObject("Body");
		// Mover is constructed directly and given the body's 2D rigidbody and collider. Its pierce
		// mask holds only layer 16, the ghost's layer; the wall at x 2 stays on layer 0, outside
		// it.
		Mover mover = new Mover { rigidbody = body.AddComponent<Rigidbody2D>(), collider = body.AddComponent<CircleCollider2D>(), velocity = new Vector3(10, 0, 0), pierceLayerMask = 1 << 16 };
		string pierced = null;
		Vector3 before = Vector3.zero;
		mover.onPierceCallback = hit => pierced = hit.collider.name;
		mover.onBounceCallback = (hit, velocity) => before = velocity;
		Player.Step();
		// Twelve moves at speed 10 cross the ghost at 0.7 and reach the wall. The ghost is
		// reported as pierced, the bounce callback gets the velocity from before the bounce, and
		// the body then heads back in -x, short of 1.5.
		for (int i = 0; i < 12; i++) mover.Move();
		Assert.Equal("Ghost", pierced);
		Assert.Equal(new Vector3(10, 0, 0), before);
		Assert.True(mover.velocity.x < 0);
		Assert.True(body.transform.position.x < 1.5f);

		pierced = null;
		mover.rigidbody.position = Vector3.zero;
		// A single move at speed 120 from the origin still reports the ghost on its path.
		mover.velocity = new Vector3(120, 0, 0);
		mover.Move();
		Assert.Equal("Ghost", pierced);
	}

	[Fact]
	public void TheCrosshairSpinsUnderTheMainCameraAndMenusFaceIt()
	{
		// Starts the real Main scene through GameHost, with its output discarded.
		GameHost host = new GameHost(System.IO.TextWriter.Null);
		host.Start("Main", m_dataDir);
		Transform crossHair = Camera.main.transform.Find("CrossHair(Clone)");
		Near(new Vector3(0, 0, 2), crossHair.localPosition);
		float angle = crossHair.localRotation.eulerAngles.z;
		host.Run("wait 0.5");
		// The crosshair is a clone under the main camera, 2 units ahead, and turns 45° in 0.5 s.
		Assert.Equal(45f, crossHair.localRotation.eulerAngles.z - angle, 1);

		GameObject menu = new GameObject("Menu");
		menu.AddComponent<MenuAutoOrientation>();
		// With the look target at (0, 5), switching screens places the oriented menu at (0, 5, 0).
		InputManager.instance.SetInitialLookTarget(0, 5);
		MenuManager.Instance.SetScreen("AboutScreen", true);
		Near(new Vector3(0, 5, 0), menu.transform.position);
	}
}
