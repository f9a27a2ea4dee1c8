/*
 * Loads looping music tracks from an XML resource into child AudioSources keyed by id. It then
 * plays one track at a time, either with a hard switch (Play) or with a cross-fade that Update
 * advances. Volumes follow the profile's music volume; they are set to zero in Init until the
 * profile-loaded event arrives. The fade runs on unscaled time, so it keeps going when the game's
 * time scale changes. Init must run before Play, CrossFade, Stop or SetVolume, because they read
 * the track dictionary.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MusicManager : ManagerBase {

	private const string PATH = "XML/Music.xml";

	private Dictionary<string, AudioSource> m_tracks;

	private AudioSource m_currentTrack;
	private AudioSource m_previousTrack;

	private float m_crossFadeTimer;
	private float m_crossFadeDuration;
	private bool m_crossFadeActive;
	private bool m_crossFadePaused;

	// Singleton instance
	private static MusicManager m_instance = null;
	public static MusicManager Instance {
		get { return m_instance; }
	}

	// Use this for initialization
	public void Awake() {
		if (m_instance == null) {
			m_instance = this;
		} else {
			Debug.LogWarning("Multiple instances of MusicManager found");
		}

		DontDestroyOnLoad(gameObject);
	}

	public override void Init() {
		m_tracks = new Dictionary<string, AudioSource>();

		XmlDocument xml;
		try {
			xml = XMLHelper.LoadResource(PATH);
		} catch (System.Exception e) {
			Debug.LogWarning(string.Format("Failed to load music definitions from '{0}' ({1})", PATH, e.Message));
			return;
		}

		// Each child of the root Music element becomes a track; a missing id or path falls back to
		// an empty string, and a repeated id makes Dictionary.Add throw.
		XmlNode musicList = xml.SelectSingleNode("Music");
		foreach (XmlNode track in musicList.ChildNodes) {
			string id = XMLHelper.GetAttributeString(track, "id", string.Empty);
			string path = XMLHelper.GetAttributeString(track, "path", string.Empty);

			GameObject trackGo = new GameObject(id);
			trackGo.transform.parent = transform;
			trackGo.transform.localPosition = Vector3.zero;

			AudioSource source = trackGo.AddComponent<AudioSource>();
			source.loop = true;
			source.playOnAwake = false;
			source.clip = Resources.Load(path) as AudioClip;

			m_tracks.Add(id, source);
		}

		SetVolume(0f);
	}

	public void OnEnable() {
		EventManager.OnProfileLoaded += OnProfileLoaded;
	}

	public void OnDisable() {
		EventManager.OnProfileLoaded -= OnProfileLoaded;
	}

	// Update is called once per frame
	public void Update() {
		// A paused cross-fade freezes the timer, so the fade continues from the same point after
		// Resume.
		if (m_crossFadeActive && !m_crossFadePaused) {
			m_crossFadeTimer += Time.unscaledDeltaTime;
			float easeVal = Easing.Apply(0f, 1f, m_crossFadeTimer, m_crossFadeDuration, EasingType.LINEAR);

			if (m_currentTrack != null) {
				m_currentTrack.volume = easeVal * Profile.Instance.settings.musicVolume;
			}

			if (m_previousTrack != null) {
				m_previousTrack.volume = (1f - easeVal) * Profile.Instance.settings.musicVolume;
			}

			if (m_crossFadeTimer >= m_crossFadeDuration) {
				if (m_currentTrack != null) {
					m_currentTrack.volume = 1f * Profile.Instance.settings.musicVolume;
				}

				if (m_previousTrack != null) {
					m_previousTrack.Stop();
					m_crossFadeActive = false;
				}
			}
		}
	}


	public void Play(string id) {
		AudioSource newTrack = null;

		if (!string.IsNullOrEmpty(id) && m_tracks.ContainsKey(id)) {
			newTrack = m_tracks[id];
		}

		// Returns early when the requested track is already current, so repeated calls don't
		// restart it; an empty or unknown id selects no track, which stops the current one and
		// leaves silence.
		if (m_currentTrack == newTrack) return;

		if (m_currentTrack != null) {
			m_currentTrack.Stop();
		}

		m_currentTrack = newTrack;

		if (m_currentTrack != null) {
			m_currentTrack.volume = Profile.Instance.settings.musicVolume;
			m_currentTrack.Play();
		}
	}

	public void Stop() {
		foreach (var track in m_tracks.Values) {
			track.volume = 0f;
			track.Stop();
		}

		m_currentTrack = null;
		m_previousTrack = null;
		m_crossFadeActive = false;
	}

	public void Pause() {
		if (m_currentTrack != null) {
			m_currentTrack.Pause();
		}

		// The outgoing track is paused only during a cross-fade, and the paused flag also stops
		// Update from advancing the fade.
		if (m_crossFadeActive && m_previousTrack != null) {
			m_previousTrack.Pause();
			m_crossFadePaused = true;
		}
	}

	public void Resume() {
		if (m_currentTrack != null) {
			m_currentTrack.Play();
		}

		if (m_crossFadeActive && m_previousTrack != null) {
			m_previousTrack.Play();
			m_crossFadePaused = false;
		}
	}

	public void CrossFade(string id, float duration = 1.5f) {
		AudioSource newTrack = null;

		if (!string.IsNullOrEmpty(id) && m_tracks.ContainsKey(id)) {
			newTrack = m_tracks[id];
		}

		if (m_currentTrack == newTrack) return;

		// A track still fading out from an earlier cross-fade is stopped before its reference is
		// replaced.
		if (m_previousTrack != null && m_previousTrack != newTrack) {
			m_previousTrack.Stop();
		}

		// The outgoing track keeps playing and Update fades it down; an unknown id fades to
		// silence.
		m_previousTrack = m_currentTrack;
		m_currentTrack = newTrack;
		m_crossFadeActive = true;
		m_crossFadeTimer = 0f;
		m_crossFadeDuration = duration;
		m_crossFadePaused = false;

		if (m_currentTrack != null) {
			m_currentTrack.Play();
			// The new track starts at zero, so the first Update frame raises it from silence.
			m_currentTrack.volume = 0f;
		}
	}

	/// <summary>
	/// Sets every track, playing or not; Play and CrossFade later overwrite the volume of the track
	/// they start.
	/// </summary>
	public void SetVolume(float volume) {
		foreach (var track in m_tracks.Values) {
			track.volume = volume;
		}
	}

	void OnProfileLoaded() {
		SetVolume(Profile.Instance.settings.musicVolume);
	}
}
