using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Same pooling pattern as the visual effects, but for UI-space effects played under a given
/// parent.
/// </summary>
public sealed class OSFManager : ManagerBase {
	// Definitions file path (don't add file extension, will be added automatically)
	private const string PATH = "XML/OSF.xml";

	#region members
	// All definitions found at the XML file
	// Key: OSF lass id
	// Value: properties
	private Dictionary<string, OSFProperties> m_properties;

	// Cached OSFs
	// Key: OSF class id
	// Value: list of all OSFs for this class
	private Dictionary<string, List<OSF>> m_osfs;
	#endregion

	#region singleton

	// Shared instance
	private static OSFManager m_instance;

	// Referencia publica
	public static OSFManager Instance {
		get { return m_instance; }
	}
	#endregion

	#region ManagerBase implementation
	// Initializes the manager
	public void Awake() {
		m_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public override void Init() {
		// We load the OSFs definitions XML, logging a warning and giving up if it can't be loaded.
		XmlDocument xml;
		try {
			xml = XMLHelper.LoadResource(PATH);
		} catch(System.Exception e) {
			Debug.LogWarning(string.Format("Failed to load OSF definitions from '{0}' ({1})", PATH, e.Message));
			return;
		}

		m_properties = new Dictionary<string, OSFProperties>();
		foreach(XmlNode node in xml.SelectSingleNode("OSFs").ChildNodes) {
			OSFProperties properties = new OSFProperties(node);
			if(m_properties.ContainsKey(properties.id)) {
				Debug.LogWarning(string.Format("Multiple definitions found for OSF ID '{0}'", properties.id));
			} else {
				m_properties.Add(properties.id, properties);
			}
		}

		// Create a cache for it
		int count = 0;
		m_osfs = new Dictionary<string, List<OSF>>();
		foreach(OSFProperties properties in m_properties.Values) {
			// A cacheSize of zero or less still pools one OSF per definition.
			Cache(properties.id, Mathf.Max(1,properties.cacheSize));	// At least one # even if cacheSize is not properly initialized
			count += Mathf.Max(1,properties.cacheSize);
		}

		// Yep, done!
		m_initialized = true;
	}

	/// <summary>
	/// Assumes Init succeeded; m_osfs is null if the XML failed to load.
	/// </summary>
	public void Stop() {
		// stop all OSFs
		foreach (List<OSF> list in m_osfs.Values) {
			foreach (OSF osf in list) {
				osf.Stop();
			}
		}
	}
	#endregion

	#region public
	public OSF Play(string id, Transform parent, Vector3 pos = new Vector3(), float rotationAngle = 0, Transform attach = null, float delay = 0, string text = "", bool create = true) {
		if(string.IsNullOrEmpty(id)) {
			return null;
		}

		// Check existence
		if (!m_osfs.ContainsKey(id)) {
			return null;
		}

		// Look for a free OSF
		OSF osf = GetFreeOSF(id, create);

		// Found?
		if (osf != null) {
			// ok play!
			osf.Play(pos, parent, rotationAngle, attach, delay, text);
		}

		// Play it and returns reference
		return osf;
	}

	// Overload, used to show OSFs transition to any position,i.e. we are playing a squad movement and we need
	// to transition to the new player area
	public OSF Play(string id, Transform parent, float delay, string text) {
        return this.Play(id, parent, new Vector3(), 0, null, delay, text);
	}

	// Note this works without delay just because the world position does not changes
	public OSF PlayInWorldPosition(string id, Transform parent, Vector3 pos, float rotationAngle = 0, Transform attach = null, float delay = 0, string text = "", bool create = true) {
        if(string.IsNullOrEmpty(id) || !m_osfs.ContainsKey(id)) {
			return null;
		}

		// Look for a free OSF
		OSF osf = GetFreeOSF(id, create);

		// Found?
		if (osf != null) {
			// ok play!
			osf.PlayInWorldPosition(pos, parent, rotationAngle, attach, delay, text);
		}

		// Play it and returns reference
		return osf;
	}

	// Helper
	private OSF GetFreeOSF(string id, bool create = true) {
		// Look for a free OSF
		OSF osf = null;
		// Reuses the first ready OSF; otherwise creates one when allowed, so the pool only grows.
		foreach(OSF example in m_osfs[id]) {
			if(example.ready) {
				osf = example;	// this one!
				break;
			}
		}

		// no one found? if we need an OSF...
		if(osf == null) {
			if(create) {	// by creating a new one
				osf = Cache(id, 1);
			} else {
				return null;
			}
		}

		return osf;
	}
	#endregion

	#region internal

	// Create [count] OSF instances to be cached
	// Return the last one created (probably there is no need to use it outside of this class
	// so we also can move this method to "private" protection)
	private OSF Cache(string id, int count) {
		if(count <= 0 || m_properties == null || m_osfs == null || !m_properties.ContainsKey(id)) return null;
		if(!m_osfs.ContainsKey(id)) {
			m_osfs.Add(id, new List<OSF>());
		} else if(m_osfs[id] == null) {
			m_osfs[id] = new List<OSF>();
		}

		OSF osfAux = null;
		for(int i = 0; i < count; i++) {
			GameObject gameObject = new GameObject();
			gameObject.transform.parent = transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;

			OSF osf = gameObject.AddComponent<OSF>();
			osf.Init(m_properties[id].path);
			m_osfs[id].Add(osf);
			osfAux = osf;	// Will return the last one created
		}
		return osfAux;
	}
	#endregion
}
