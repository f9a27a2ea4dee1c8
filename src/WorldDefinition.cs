/*
 * Holds one world's id, display name and background, read from XML attributes with empty defaults.
 * It also carries a runtime unlocked flag that LevelManager and Level set.
 */
using System.Xml;

public class WorldDefinition
{
	#region Private variables
	private string				m_id;
	private string				m_name;
	private string				m_background;
	private bool				m_unlocked;
	#endregion

	#region Properties
	public string id				{ get { return m_id; } }
	public string name				{ get { return m_name; } }
	public string background		{ get { return m_background; } }
	public bool unlocked			{ get { return m_unlocked; } set { m_unlocked = value; } }

	/// <summary>
	/// A world is valid only with a non-empty id and name; the background may be empty.
	/// </summary>
	public bool valid				{ get { return !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name); } }
	#endregion

	#region Methods
	public WorldDefinition()
	{}

	public WorldDefinition( string id, string name)
	{
		m_id		= id;
		m_name		= name;
	}

	public WorldDefinition( XmlNode xml)
	{
		m_id		= XMLHelper.GetAttributeString( xml, "id", string.Empty);
		m_name		= XMLHelper.GetAttributeString( xml, "name", string.Empty);
		m_background= XMLHelper.GetAttributeString( xml, "background", string.Empty);
	}
	#endregion
}
