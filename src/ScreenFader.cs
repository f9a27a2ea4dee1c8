/*
 * Draws a full-screen tinted quad after the camera renders and animates its alpha through a small
 * state machine. FadeOut, FadeIn and Flicker set colour and duration and enter a timed state. Each
 * OnPostRender advances the timer, updates alpha and draws. A finished fade-out holds full opacity
 * until a fade-in, while fade-in and flicker end in IN, where nothing is drawn.
 */
using UnityEngine;

public class ScreenFader : MonoBehaviour
{
	public Shader fadeShader;
	private Material fadeMaterial;
	private State m_state;
	private float m_timer;

	public float m_maxAlpha = 1.0f;
	public float fadeTime = 2f;
	public Color fadeColor = new Color(0.01f, 0.01f, 0.01f, 1f);

	public bool IsFading { get { return m_state == State.FADING_IN || m_state == State.FADING_OUT || m_state == State.FLICKERING; } }

	// Use this for initialization
	void Awake()
	{
		//Set Material
		fadeMaterial = fadeShader != null ? new Material(fadeShader) : new Material(Shader.Find("Legacy Shaders/Transparent/Diffuse"));
		// Starting in IN keeps the screen undrawn until a request arrives.
		SetState(State.IN);
	}

	private void OnDestroy()
	{
		if(fadeMaterial != null)
		{
			Destroy(fadeMaterial);
		}
	}

	//Flicker over alpha range
	public void Flicker(Color c, float maxAlpha, float duration)
	{
		fadeColor = c;
		fadeTime = duration;
		m_maxAlpha = maxAlpha;
		fadeMaterial.color = c;
		SetState(State.FLICKERING);
	}

	//Fade OUT to color
	public void FadeOut(Color c, float duration)
	{
		fadeColor = c;
		fadeTime = duration;
		fadeMaterial.color = c;
		SetState(State.FADING_OUT);
	}

	//Fade IN from color
	public void FadeIn(Color c, float duration)
	{
		fadeColor = c;
		fadeTime = duration;
		fadeMaterial.color = c;
		SetState(State.FADING_IN);
	}

	void UpdateOverlayState()
	{
		// Unscaled time keeps fades running when Time.timeScale is 0; SetState zeroes the timer on
		// every transition.
		m_timer += Time.unscaledDeltaTime;

		switch(m_state)
		{
			case State.IN:
				// Leaves before RenderOverlay, so the idle state draws nothing.
				return;

			case State.FADING_OUT:
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, Easing.Apply(0.0f, 1.0f, m_timer, fadeTime, EasingType.OUT_QUADRATIC, 1.0f));
				// This is checked after alpha is set, so the last fading frame is drawn before the
				// state becomes OUT.
				if(m_timer >= fadeTime)
				{
					SetState(State.OUT);
				}
				break;

			case State.OUT:
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, 1.0f);
				break;

			case State.FADING_IN:
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, Easing.Apply(1.0f, 0.0f, m_timer, fadeTime, EasingType.OUT_QUADRATIC, 1.0f));
				if(m_timer >= fadeTime)
				{
					SetState(State.IN);
				}
				break;

			case State.FLICKERING:
				// Alpha is computed by Pulse.Apply between 0 and m_maxAlpha over fadeTime; at the
				// end the state goes to IN, not OUT.
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, Pulse.Apply(0.0f, m_maxAlpha, m_timer, fadeTime, PulseType.BLIP_EARLY, PulseMode.CLAMP));
				if(m_timer >= fadeTime)
				{
					SetState(State.IN);
				}
				break;
		}

		RenderOverlay();
	}

	void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;

		switch(m_state)
		{
			case State.FADING_IN:
				// Forcing the starting alpha means a fade-in begins fully opaque and a fade-out or
				// flicker begins clear, whatever was showing before.
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, 1.0f);
				break;

			case State.FADING_OUT:
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, 0.0f);
				break;

			case State.FLICKERING:
				fadeMaterial.color = new Color(fadeMaterial.color.r, fadeMaterial.color.g, fadeMaterial.color.b, 0.0f);
				break;
		}
	}

	void RenderOverlay()
	{
		fadeMaterial.SetPass(0);
		GL.PushMatrix();
		// LoadOrtho maps 0..1 onto the viewport, so these corners cover the whole screen.
		GL.LoadOrtho();
		GL.Color(fadeMaterial.color);
		GL.Begin(GL.QUADS);
		GL.Vertex3(0f, 0f, -12f);
		GL.Vertex3(0f, 1f, -12f);
		GL.Vertex3(1f, 1f, -12f);
		GL.Vertex3(1f, 0f, -12f);
		GL.End();
		GL.PopMatrix();
	}

	void OnPostRender()
	{
		UpdateOverlayState();
	}

	private enum State
	{
		FADING_OUT,
		OUT,
		FADING_IN,
		IN,
		FLICKERING,
	}
}
