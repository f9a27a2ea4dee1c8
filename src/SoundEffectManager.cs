/*
 * Plays sound effects defined in an XML resource through a pool of SoundEffect players. Init reads
 * tags first, which cap how many effects sharing them may sound at once. It then reads effect
 * definitions, each listing candidate clips and tag ids, and creates 32 pooled players. Play takes
 * the first stopped player and grows the pool when none is free. A SoundEffect counts itself into
 * its tags when it starts and out again when it stops. Update stops a player once its AudioSource
 * has finished, which frees it for reuse. Volumes come from the profile's effects volume.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SoundEffect : MonoBehaviour {

	public enum State {
		STOPPED,
		PLAYING,
		PAUSED,
	}

	private State m_state;
	private SoundEffectProperties m_properties;
	private AudioSource m_source;
	private Transform m_attach;
	private bool m_attached;
	private float m_panFactor;

	/// <summary>
	/// Reuses an AudioSource already on the object and adds one only when none is present.
	/// </summary>
	public void Awake() {
		m_source = GetComponent<AudioSource>();

		if (m_source == null) {
			m_source = gameObject.AddComponent<AudioSource>();
		}

	}

	public void Update() {
		if (m_state != State.PLAYING) {
			return;
		}

		// Attached effects follow their target each frame; once the target is destroyed, the
		// effect stays at its last position.
		if (m_attached && m_attach != null) {
			transform.position = m_attach.position;

			if (m_panFactor != 0) {
				// Pan is x divided by panFactor, clamped: with panFactor 10, x = 5 pans 0.5 right
				// and x = -20 pans fully left.
				m_source.panStereo = Mathf.Clamp(transform.position.x / m_panFactor, -1f, 1f);
			}
		}

		// A clip that ends makes isPlaying false, so the effect stops itself and releases its
		// tags; paused effects return earlier and are not stopped here.
		if (m_source == null || m_source.clip == null || !m_source.isPlaying) {
			// Effect is done, stop
			Stop();
		}
	}

	public bool Play(SoundEffectProperties props, Vector3 pos, Transform attach, bool loop, float volume, float pitch = 1.0f) {
		if (m_state != State.STOPPED || props == null) {
			return false;
		}

		m_properties = props;

		bool shouldPlay=true;
		// Every tag is checked before any is counted, so a refused play leaves all counts
		// unchanged; for example, limit 2 with count 2 refuses, while UNLIMITED (-1) never blocks.
		foreach (SoundEffectTag tag in m_properties.tags)
		{
			if (tag.count >= tag.limit && tag.limit >= 0) {
				shouldPlay=false;
				break;
			}
		}
		if (!shouldPlay) {
			return false;
		}

		// The clip is picked at random on each call, and entries from empty paths are null, so a
		// play can fail on one try and succeed on another.
		AudioClip clip = m_properties.clip;

		if (clip == null) {
			return false;
		}

		foreach (SoundEffectTag tag in m_properties.tags) {
			tag.Add();
		}

		transform.position = pos;

		if (attach == null) {
			m_attach = null;
			m_attached = false;
		} else {
			m_attach = attach;
			m_attached = true;
		}

		if (m_panFactor != 0) {
			m_source.panStereo = Mathf.Clamp(transform.position.x / m_panFactor, -1f, 1f);
		} else {
			m_source.panStereo = 0;
		}
		m_source.clip = clip;
		m_source.volume = volume;
		m_source.loop = loop;
		m_source.pitch = pitch;
		m_source.Play();

		m_state = State.PLAYING;
		return true;
	}

	public bool Stop() {
		if (m_state == State.STOPPED) {
			return false;
		}

		foreach (SoundEffectTag tag in m_properties.tags) {
			tag.Remove();
		}

		m_source.Stop();
		m_state = State.STOPPED;
		return true;
	}

	public bool Pause() {
		if (m_state != State.PLAYING) {
			return false;
		}

		m_source.Pause();
		m_state = State.PAUSED;
		return true;
	}

	public bool Resume() {
		if (m_state != State.PAUSED) {
			return false;
		}

		m_source.Play();
		m_state = State.PLAYING;
		return true;
	}
	public State state {
		get {
			return m_state;
		}
	}

	public float volume {
		get {
			// A paused effect reports 0 while its source keeps its level; setting the volume is
			// ignored while stopped.
			return m_state == State.PAUSED ? 0.0f : m_source.volume;
		}
		set {
			if (m_state != State.STOPPED) {
				m_source.volume = value;
			}
		}
	}

	public float panFactor {
		get {
			return m_panFactor;
		}
		set {
			m_panFactor = value;
		}
	}
}

public class SoundEffectProperties {

	private string m_id;
	private AudioClip[] m_clips;
	private List<SoundEffectTag> m_tags;

	/// <summary>
	/// Unknown tag ids are logged and left out; found tags are the shared objects from the manager,
	/// so their counts span every effect that uses them.
	/// </summary>
	public SoundEffectProperties(XmlNode xml, Dictionary<string, SoundEffectTag> tags) {
		m_id = XMLHelper.GetAttributeString(xml, "id", string.Empty);

		XmlNode files = xml.SelectSingleNode("Files");
		int n = 0;
		m_clips = new AudioClip[files.ChildNodes.Count];
		foreach (XmlNode file in files.ChildNodes) {
			string path = XMLHelper.GetAttributeString(file, "path", string.Empty);

			if (path == string.Empty) {
				m_clips[n++] = null;
				continue;
			}

			m_clips[n++] = Resources.Load(path) as AudioClip;
		}

		XmlNode tagList = xml.SelectSingleNode("Tags");
		m_tags = new List<SoundEffectTag>();
		foreach (XmlNode tag in tagList.ChildNodes) {
			string tagId = XMLHelper.GetAttributeString(tag, "id", string.Empty);

			if (tags.ContainsKey(tagId)) {
				m_tags.Add(tags[tagId]);
			}
			else {
				Debug.LogWarning(string.Format("Invalid tag defined for sound effect '{0}': '{1}'", m_id, tagId));
			}
		}
	}

	public string id {
		get {
			return m_id;
		}
	}

	public List<SoundEffectTag> tags {
		get {
			return m_tags;
		}
	}

	public AudioClip clip {
		get {
			if (m_clips != null && m_clips.Length > 0) {
				return m_clips[Random.Range(0, m_clips.Length)];
			}

			return null;
		}
	}

}

public class SoundEffectTag {
	public const int UNLIMITED = -1;

	private string m_id;
	private int m_limit;
	private int m_count;

	public SoundEffectTag(XmlNode xml) {
		m_id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		m_limit = XMLHelper.GetAttributeInt(xml, "limit", 0);
		m_count = 0;

		// A missing, zero or negative limit means unlimited.
		if (m_limit <= 0) {
			m_limit = UNLIMITED;
		}
	}

	public void Reset() {
		m_count = 0;
	}

	public void Add() {
		if (m_count <= m_limit || m_limit == UNLIMITED) {
			m_count++;
		}
	}

	public void Remove() {
		if (m_count > 0) {
			m_count--;
		}
	}

	public string id {
		get {
			return m_id;
		}
	}

	public int limit {
		get {
			return m_limit;
		}
	}

	public int count {
		get {
			return m_count;
		}
	}
}

public sealed class SoundEffectManager : ManagerBase {

	private const string PATH = "XML/SoundEffects.xml";

	private static SoundEffectManager m_instance;
	private Dictionary<string, SoundEffectTag> m_tags;
	private Dictionary<string, SoundEffectProperties> m_props;
	private List<SoundEffect> m_effects;

	public float m_panFactor;

	public static SoundEffectManager Instance {
		get {
			return m_instance;
		}
	}

	public void Awake() {
		if (m_instance != null) {
			// instance is already defined
			Destroy(this.gameObject);
			return;
		}

		m_instance = this;
		DontDestroyOnLoad(this);
	}


	public override void Init() {
		XmlDocument xml;
		try {
			xml = XMLHelper.LoadResource(PATH);
		} catch (System.Exception e) {
			Debug.LogWarning(string.Format("Failed to load sound effect definitions from '{0}' ({1})", PATH, e.Message));
			return;
		}

		m_tags = new Dictionary<string, SoundEffectTag>();
		XmlNode tagList = xml.SelectSingleNode("SoundsEffects/Tags");
		foreach (XmlNode tag in tagList.ChildNodes) {
			SoundEffectTag t = new SoundEffectTag(tag);

			if (m_tags.ContainsKey(t.id)) {
				Debug.LogWarning(string.Format("Multiple definitions found for sound effect tag ID '{0}'", t.id));
			} else {
				m_tags.Add(t.id, t);
			}

		}

		m_props = new Dictionary<string, SoundEffectProperties>();
		XmlNode fxList = xml.SelectSingleNode("SoundsEffects/Effects");
		foreach (XmlNode effect in fxList.ChildNodes) {
			SoundEffectProperties p = new SoundEffectProperties(effect, m_tags);

			if (m_props.ContainsKey(p.id)) {
				Debug.LogWarning(string.Format("Multiple definitions found for sound effect ID '{0}'", p.id));
			} else {
				m_props.Add(p.id, p);
			}
		}

		m_effects = new List<SoundEffect>();
		// 32 players are created up front, and the pool never shrinks.
		for (int i = 0; i < 32; i++) {
			GameObject obj = new GameObject();
			obj.transform.parent = transform;
			obj.name = "SoundEffect";
			SoundEffect fx = obj.AddComponent<SoundEffect>();
			fx.panFactor = m_panFactor;
			m_effects.Add(fx);
		}

		SetVolume(0f);
	}

	public void OnEnable() {
		EventManager.OnProfileLoaded += OnProfileLoaded;
	}

	public void OnDisable() {
		EventManager.OnProfileLoaded -= OnProfileLoaded;
	}

	public SoundEffect Play(string id, Vector3 pos = default(Vector3), Transform attach = null, bool loop = false, float volume = 1f, float pitch = 1f) {
		if (id == string.Empty) {
			return null;
		}

		if (!m_props.ContainsKey(id)) {
			Debug.LogWarning(string.Format("Trying to play an undefined sound effect: '{0}'", id));
			return null;
		}

		SoundEffect source = null;
		// Only stopped players are reused; paused ones keep their slot.
		foreach (SoundEffect sfx in m_effects) {
			if (sfx.state == SoundEffect.State.STOPPED) {
				source = sfx;
				break;
			}
		}

		if (source == null) {
			// No free SoundEffect objects from the pool, add a new one
			GameObject newObj = new GameObject();
			newObj.transform.parent = transform;
			newObj.name = "SoundEffect";
			source = newObj.AddComponent<SoundEffect>();
			source.panFactor = m_panFactor;
			m_effects.Add(source);
		}

		// The requested volume is clamped to 0..1 and scaled by the profile effects volume: 1.5
		// with an effects volume of 0.8 plays at 0.8. A refused play (tag limit or null clip)
		// returns null, and any player just added stays in the pool.
		if (source.Play(m_props[id], pos, attach, loop, Profile.Instance.settings.effectsVolume * Mathf.Clamp01(volume), pitch)) {
			return source;
		} else {
			return null;
		}
	}

	public void Stop() {
		foreach (SoundEffect fx in m_effects) {
			fx.Stop();
		}
	}

	public void Pause() {
		foreach (SoundEffect fx in m_effects) {
			fx.Pause();
		}
	}

	public void Resume() {
		foreach (SoundEffect fx in m_effects) {
			fx.Resume();
		}
	}

	/// <summary>
	/// SoundEffect.volume ignores stopped players, so only playing or paused effects take the
	/// value; the same value also goes to NGUITools.soundVolume.
	/// </summary>
	public void SetVolume(float volume) {
		foreach (SoundEffect fx in m_effects) {
			fx.volume = volume;
		}
		NGUITools.soundVolume = volume;
	}

	void OnProfileLoaded() {
		SetVolume(Profile.Instance.settings.effectsVolume);
	}
}
