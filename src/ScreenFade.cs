/*
 * Forwards fade and flicker requests to every ScreenFader in the scene, and skips them when none
 * exist. Init collects the faders and rebuilds the list once more when
 * CardboardInitializationDispatcher raises OnCardboardObjectInitialized. IsFading reads only the
 * first fader's state.
 */
using UnityEngine;

public class ScreenFade : ManagerBase
{
	static readonly Color FLICKER_COLOR = new Color(1.0f, 0.0f, 0.0f);
	static readonly Color FADE_COLOR = new Color(1.0f, 1.0f, 1.0f);

	const float FLICKER_MAX_ALPHA = 0.25f;
	const float FLICKER_DURATION = 0.5f;
	const float FADE_DURATION = 0.5f;

	public static ScreenFade Instance { get; private set; }
	public bool IsFading { get { if(m_faders.Length <= 0) { return false; } return m_faders[0].IsFading; } }
	public bool HasFaders { get { return m_faders.Length > 0; } }

	private ScreenFader[] m_faders;

	public override void Init()
	{
		Instance = this;
		m_faders = FindObjectsOfType<ScreenFader>();
		CardboardInitializationDispatcher.OnCardboardObjectInitialized += CardboardInitializationDispatcher_OnCardboardObjectInitialized;
	}

	private void CardboardInitializationDispatcher_OnCardboardObjectInitialized()
	{
		// Unsubscribing first means the list is rebuilt only once per subscription.
		CardboardInitializationDispatcher.OnCardboardObjectInitialized-= CardboardInitializationDispatcher_OnCardboardObjectInitialized;
		m_faders = FindObjectsOfType<ScreenFader>();
	}

	public void FadeOut()
	{
		// The default fade is white over half a second.
		FadeOut(FADE_COLOR, FADE_DURATION);
	}

	public void FadeOut(Color color, float duration)
	{
		if(HasFaders)
		{
			foreach(ScreenFader fader in m_faders)
			{
				fader.FadeOut(color, duration);
			}
		}
	}

	public void FadeIn()
	{
		FadeIn(FADE_COLOR, FADE_DURATION);
	}

	public void FadeIn(Color color, float duration)
	{
		if(HasFaders)
		{
			foreach(ScreenFader fader in m_faders)
			{
				fader.FadeIn(color, duration);
			}
		}
	}

	private void Flicker(Color c, float maxAlpha, float duration)
	{
		// A flicker is dropped while a fade or flicker runs, so it never cuts one short.
		if(HasFaders && !IsFading)
		{
			foreach(ScreenFader fader in m_faders)
			{
				fader.Flicker(c, maxAlpha, duration);
			}
		}
	}
}
