/*
 * Holds one visual effect definition read from an XML node's id, path and cacheSize attributes,
 * passing an empty string, an empty string and 1 to XMLHelper as the fallbacks.
 */
using System.Xml;

public class VisualEffectProperties {
	
	#region members
	private string m_id;
	private string m_path;
	private int m_cacheSize;
	#endregion

	#region public
	public VisualEffectProperties(XmlNode xml) {
		m_id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		m_path = XMLHelper.GetAttributeString(xml, "path", string.Empty);
		m_cacheSize = XMLHelper.GetAttributeInt(xml, "cacheSize", 1);
	}

	public string id {
		get { return m_id; }
	}

	public string path {
		get { return m_path; }
	}

	public int cacheSize {
		get { return m_cacheSize; }
	}
	#endregion
}
