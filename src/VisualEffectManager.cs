using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Keeps pooled effects per definition ID; an effect is reused only while it reports ready,
/// otherwise a new one is added to its pool.
/// </summary>
public sealed class VisualEffectManager : ManagerBase {
	// Definitions file path (don't add file extension, will be added automatically)
	private const string PATH = "XML/VisualEffects.xml";

	#region members
	// All definitions found at the XML file
	// Key: effect ID (curse sensitive)
	// Value: properties
	private Dictionary<string, VisualEffectProperties> m_properties;

	// Cached visual effects
	// Key: visual effect ID (curse sensitive)
	// Value: list of all effects created from the definition
	private Dictionary<string, List<VisualEffect>> m_effects;
	#endregion

	#region singleton

	// Shared instance
	private static VisualEffectManager m_instance;

	// Referencia publica
	public static VisualEffectManager Instance {
		get { return m_instance; }
	}
	#endregion

	#region ManagerBase implementation
	// Initializes the manager
	public void Awake() {
		m_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// GameManager will invoke this when all managers
	// have been instantiated
	public void Start() {
		// Overriding their Start(), this class will initialize later.
	}

	/// <summary>
	/// If the XML fails to load, the manager stays uninitialized and Play returns null for every
	/// ID.
	/// </summary>
	public override void Init() {
		// We load the definitions XML, logging a warning and giving up if it can't be loaded.
		XmlDocument xml;
		try {
			xml = XMLHelper.LoadResource(PATH);
		} catch(System.Exception e) {
			Debug.LogWarning(string.Format("Failed to load visual effects definitions from '{0}' ({1})", PATH, e.Message));
			return;
		}
		if(xml == null) {
			Debug.LogWarning(string.Format("Failed to load visual effects definitions from '{0}'", PATH));
			return;
		}

		m_properties = new Dictionary<string, VisualEffectProperties>();
		foreach(XmlNode node in xml.SelectSingleNode("VisualEffects").ChildNodes) {
			VisualEffectProperties properties = new VisualEffectProperties(node);
			// The first definition of a duplicate ID wins; later ones are only logged.
			if(m_properties.ContainsKey(properties.id)) {
				Debug.LogWarning(string.Format("Multiple definitions found for visual effect ID '{0}'", properties.id));
			} else {
				m_properties.Add(properties.id, properties);
			}
		}

		// Create a cache for it
		int count = 0;
		m_effects = new Dictionary<string, List<VisualEffect>>();
		foreach(VisualEffectProperties properties in m_properties.Values) {
			// A cacheSize of zero or less still yields one pooled effect per definition, so every
			// defined ID has a list before Play runs.
			Cache(properties.id, Mathf.Max(1,properties.cacheSize), true);	// At least one # even if cacheSize is not properly initialized
			count += Mathf.Max(1,properties.cacheSize);
		}

		// Yep, done!
		m_initialized = true;
	}

	public void Stop() {
		// Stop can run before Init or after a failed load, so it checks both flags instead of
		// touching a null dictionary.
		if (!m_initialized || m_effects == null) return;

		// stop All effects
		foreach (List<VisualEffect> list in m_effects.Values) {
			foreach (VisualEffect effect in list) {
				effect.Stop();
			}
		}
	}
	#endregion

	#region public

	/// <summary>
	/// Takes the reference by ref so the caller's field is nulled after stopping, and a second
	/// Clear on it does nothing.
	/// </summary>
	public void Clear(ref VisualEffect effect) {
		if (effect != null) {
			effect.Stop();
			effect = null;
		}
	}

	// Play visual effect at the given position and rotation, optionally attached to a transform.
	public VisualEffect Play(string id, Vector3 pos, Quaternion? rotation = null, Transform attach = null, bool create = true) {
		// Check current state
		if(!m_initialized || m_effects == null) return null;

		// Check !
		if(string.IsNullOrEmpty(id) || !m_effects.ContainsKey(id)) {
			return null;
		}

		// Look for a free OSF
		VisualEffect effect = null;
		// First ready effect in pool order is reused; pool order is creation order.
		foreach(VisualEffect osf in m_effects[id]) {
			if(osf.ready) {
				effect = osf;	// this one!
				break;
			}
		}

		// no one found? if we need an OSF...
		if(effect == null) {
			// The pool grows by one per call when all effects are busy and is never shrunk.
			if(create) {	// by creating a new one
				effect = Cache(id, 1);
			} else {
				return null;
			}
		}

		// ok play!
		effect.Play(pos, rotation, attach);
		return effect;
	}
	#endregion

	#region internal

	// Create [count] VisualEffectPlayer instances to be cached
	// Return the last one created (probably there is no need to use it outside of this class
	// so we also can move this method to "private" protection)
	private VisualEffect Cache(string id, int count, bool loadToGPU = false) {
		// Unknown IDs or a non-positive count create nothing and return null.
		if(count <= 0 || m_properties == null || m_effects == null || !m_properties.ContainsKey(id)) return null;
		if(!m_effects.ContainsKey(id)) {
			m_effects.Add(id, new List<VisualEffect>());
		} else if(m_effects[id] == null) {
			m_effects[id] = new List<VisualEffect>();
		}

		VisualEffect osfAux = null;
		for(int i = 0; i < count; i++) {
			GameObject gameObject = new GameObject();
			gameObject.transform.parent = transform;
			gameObject.transform.localPosition = Vector3.zero;
			VisualEffect osf = gameObject.AddComponent<VisualEffect>();
			osf.Init(m_properties[id].path);
			m_effects[id].Add(osf);
			osfAux = osf;	// Will return the last one created

			// Only the first instance of a batch is pushed to the GPU, and only during Init.
			if(i == 0 && loadToGPU) {
				AssetGPULoader.Instance.Load(osf.gameObject);	// force to be loaded to the GPU by enabling it. 
															// Will be disabled again, that's why we dont need to account for
															// the object in the cache count.
			}
		}
		return osfAux;
	}
	#endregion
}
