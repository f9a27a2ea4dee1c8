/*
 * Bootstraps the game. It loads the Main scene additively, initialises the config and the
 * managers, then fades out and hands over to the title screen before destroying itself. Update
 * steps a state machine on real time, so it keeps advancing whatever the timeScale. OnGUI draws a
 * matching pair of loading images and progress bars, one in each half of the screen. SetState
 * resets the state timer and runs each state's entry work.
 */
using System;
using UnityEngine;

public class Loader : MonoBehaviour
{
	private enum State
	{
		LOADING_MAIN,
		LOADING_MAIN_DELAY,
		INITIALIZING_MANAGERS,
		INITIALIZING_MANAGERS_DELAY,
		FADING_OUT,
		DONE
	}

	private const float LOADING_MAIN_DELAY_DURATION			= 0.1f;
	private const float INITIALIZING_MANAGERS_DELAY_DURATION= 0.5f;
	private const float FADING_OUT_DURATION					= 0.5f;

	private	Loader.State				m_state;
	private float						m_timer;
	private float						m_loadingTime;
	/// <summary>
	/// The real-time clock reading from the previous frame, used to compute deltas that ignore
	/// Time.timeScale.
	/// </summary>
	private float						m_lastUpdateTime;
	private AsyncOperation				m_menuLoadingStatus;

	[SerializeField]
	private Color						m_backdropColor;
	
	public	Texture2D					m_loadingImage;
	public	Texture2D					m_overlayImage;
	public	Texture2D					m_progressBarBackgroundImage;
	public	Texture2D					m_progressBarForegroundImage;

	private readonly Vector2 PROGRESS_BAR_BACKGROUND_POS = new Vector2( 270, 1050);
	private readonly Vector2 PROGRESS_BAR_FOREGROUND_POS = new Vector2( 280, 1056);

	private Texture2D					m_backdropTexture;
	private DateTime					m_loadingStartTime;
	private DateTime					m_stateStartTimestamp;

	public void Awake()
	{
		// Kept on while loading and switched off again on entering DONE.
		Application.runInBackground	= true;
		// An 8x8 texture filled with the backdrop colour is stretched over the whole screen as a
		// solid backdrop. The loop covers all 64 pixels.
		m_backdropTexture			= new Texture2D(8,8,TextureFormat.ARGB32, false);
		Color32[] colors			= new Color32[8 * 8];
		for( int i = 0; i < 64; ++i)
		{
			colors[i]				= m_backdropColor;
		}
		m_backdropTexture.SetPixels32(colors);
		m_backdropTexture.Apply();
		m_loadingStartTime			= DateTime.Now;
	}

	// Use this for initialization
	public void Start ()
	{
		m_lastUpdateTime			= Time.realtimeSinceStartup;
		SetState(State.LOADING_MAIN);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		// Deltas come from realtimeSinceStartup, so the state durations hold regardless of time
		// scale.
		float delta					= (Time.realtimeSinceStartup - m_lastUpdateTime);
		m_lastUpdateTime			= Time.realtimeSinceStartup;

		m_loadingTime				+= delta;
		m_timer						+= delta;

		switch(m_state)
		{
			case State.LOADING_MAIN:
			{
				// m_menuLoadingStatus is created by SetState(LOADING_MAIN) in Start, which runs
				// before the first Update.
				if(m_menuLoadingStatus.isDone)
				{
					SetState(State.LOADING_MAIN_DELAY);
				}
			}
			break;

			case State.LOADING_MAIN_DELAY:
			{
				if(m_timer >= LOADING_MAIN_DELAY_DURATION)
				{					
					SetState(State.INITIALIZING_MANAGERS);
				}
			}
			break;

			case State.INITIALIZING_MANAGERS:
			{
				if(InitializationManager.Instance.done)
				{
					SetState(State.INITIALIZING_MANAGERS_DELAY);
				}
			}
			break;

			case State.INITIALIZING_MANAGERS_DELAY:
			{
				if(m_timer >= INITIALIZING_MANAGERS_DELAY_DURATION)
				{
					SetState(State.FADING_OUT);
				}
			}
			break;
			
			case State.FADING_OUT:
			{
				if(m_timer >= FADING_OUT_DURATION)
				{
					SetState(State.DONE);
				}
			}
			break;

			case State.DONE:
			{

			}
			break;
		}

    }
	
	private void OnGUI()
	{
		GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height), m_backdropTexture);

		// Scales the loading image to the screen height while keeping its aspect. For example, a
		// 1024x2048 image on a 1920x1080 screen gives a loadingWidth of 540.
		float loadingWidth			= (float)m_loadingImage.width * Screen.height / m_loadingImage.height;
		float progX					= (Screen.width	- loadingWidth) /2f;
		float loadingImageWidth		= loadingWidth / 2f;
		float loadingImageHeight	= Screen.height / 2f;
		float screenHalfWidth		= Screen.width / 2f;
		// Centres each half-size copy within its half of the screen. With the numbers above, each
		// copy is 270 wide, middleScreen is (960 - 270) / 2 = 345, and the top is 1080 / 4 = 270.
		float middleScreen			= (screenHalfWidth - loadingImageWidth) / 2f;
		float middleImageScreen		= loadingImageHeight / 2;

		// Converts image pixels to screen pixels. The bar positions use scaleX and scaleY, but the
		// bar sizes use scaleY on both axes.
		float scaleX				= loadingWidth / m_loadingImage.width;
		float scaleY				= Screen.height / (float)m_loadingImage.height;

		switch( m_state)
		{
			case State.LOADING_MAIN:
			case State.LOADING_MAIN_DELAY:
			case State.INITIALIZING_MANAGERS:
			case State.INITIALIZING_MANAGERS_DELAY:
			{
				GUI.DrawTexture( new Rect( middleScreen, middleImageScreen, loadingImageWidth, loadingImageHeight), m_loadingImage);
				GUI.DrawTexture( new Rect( screenHalfWidth + middleScreen, middleImageScreen, loadingImageWidth, loadingImageHeight), m_loadingImage);

				GUI.DrawTexture( new Rect( PROGRESS_BAR_BACKGROUND_POS.x * scaleX, PROGRESS_BAR_BACKGROUND_POS.y * scaleY, m_progressBarBackgroundImage.width * scaleY, m_progressBarBackgroundImage.height * scaleY), m_progressBarBackgroundImage);
				GUI.DrawTexture( new Rect( screenHalfWidth + PROGRESS_BAR_BACKGROUND_POS.x * scaleX, PROGRESS_BAR_BACKGROUND_POS.y * scaleY, m_progressBarBackgroundImage.width * scaleY, m_progressBarBackgroundImage.height * scaleY), m_progressBarBackgroundImage);

				// The foreground width is multiplied by progress clamped to 0..1, so the bar fills
				// from the left and never overshoots.
				if( InitializationManager.Instance != null)
				{				
					GUI.DrawTexture( new Rect( PROGRESS_BAR_FOREGROUND_POS.x * scaleX, PROGRESS_BAR_FOREGROUND_POS.y * scaleY, m_progressBarForegroundImage.width * scaleY * Mathf.Clamp01(InitializationManager.Instance.progress), m_progressBarForegroundImage.height * scaleY), m_progressBarForegroundImage);
					GUI.DrawTexture( new Rect( screenHalfWidth + PROGRESS_BAR_FOREGROUND_POS.x * scaleX, PROGRESS_BAR_FOREGROUND_POS.y * scaleY, m_progressBarForegroundImage.width * scaleY * Mathf.Clamp01(InitializationManager.Instance.progress), m_progressBarForegroundImage.height * scaleY), m_progressBarForegroundImage);
				}
			}
			break;

			case State.FADING_OUT:
			{
				GUI.DrawTexture( new Rect( middleScreen, middleImageScreen, loadingImageWidth, loadingImageHeight), m_loadingImage);
				GUI.DrawTexture( new Rect( screenHalfWidth + middleScreen, middleImageScreen, loadingImageWidth, loadingImageHeight), m_loadingImage);

				// The backdrop's alpha eases from 0 to 1 over FADING_OUT_DURATION on the IN_CUBIC
				// curve, covering the images. GUI.color is reset afterwards so later GUI drawing
				// is not tinted.
				GUI.color				= new Color(1, 1, 1, Easing.Apply(0f, 1f, m_timer, FADING_OUT_DURATION, EasingType.IN_CUBIC));
				GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height), m_backdropTexture);
				GUI.color				= Color.white;
			}
			break;
		}
	}

	private void SetState(State state)
	{
		m_stateStartTimestamp			= DateTime.Now;
		m_state							= state;
		m_timer							= 0;

		switch(m_state)
		{
			case State.LOADING_MAIN:
			{
				// Starts the additive Main load asynchronously; LOADING_MAIN polls isDone on the
				// returned operation.
				m_menuLoadingStatus		= Application.LoadLevelAdditiveAsync("Main");
			}
			break;

			case State.LOADING_MAIN_DELAY:
			{
				GC.Collect();
			}
			break;

			case State.INITIALIZING_MANAGERS:
			{
				// Config loads before the managers are initialised. INITIALIZING_MANAGERS then
				// waits for InitializationManager.done, while OnGUI shows its progress.
				Config.Instance.Load();

				InitializationManager.Instance.Init();
			}
			break;

			case State.INITIALIZING_MANAGERS_DELAY:
			{
				GC.Collect();
			}
			break;

			case State.FADING_OUT:
			{
			}
			break;

			case State.DONE:
			{
				// Spawned only in DONE, after all managers have reported done and the fade has
				// finished.
				Instantiate(Resources.Load("Prefabs/CardboardPrefab"));
				if(MenuManager.Instance != null)
				{
					MenuManager.Instance.SetScreen("TitleScreen", "reset", true);
				}

				Application.runInBackground = false;
				// Removing the loader object also stops its OnGUI drawing.
				Destroy( this.gameObject);
			}
			break;
		}
	}
}
