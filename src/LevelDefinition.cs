/*
 * Describes one level: its identity, its owning world, the board data path, the bend projection
 * settings and the tutorial text, read from XML attributes. It also carries progress flags and a
 * score that LevelManager and Level update at runtime. A definition counts as valid only when id,
 * name and path are all non-empty. The world and levelIndex are not read from XML; they are
 * assigned when the level is registered.
 */
using System.Xml;

public class LevelDefinition
{
	#region Private variables
	private string		m_id;
	private string		m_worldId;
	private string		m_name;
	private string		m_path;
	private float		m_projectionRadius;
	private float		m_projectionRange;
	private float		m_projectionDegrees;
	private bool		m_unlocked;
	private bool		m_complete;
	private float		m_score;
	private string		m_tutorialMessage;

	private WorldDefinition	m_worldDefinition;
	/// <summary>
	/// Position in LevelManager's level list. Level unlocks the following level by looking up this
	/// index plus 1.
	/// </summary>
	private int			m_levelIndex;
	#endregion

	#region Properties
	public string id					{ get { return m_id; } }
	public int levelIndex				{ get { return m_levelIndex; } set { m_levelIndex = value; } }
	public string worldId				{ get { return m_worldId; } }
	public string name					{ get { return m_name; } }
	public string path					{ get { return m_path; } }
	public bool unlocked				{ get { return m_unlocked; } set { m_unlocked = value; } }
	public bool complete				{ get { return m_complete; } set { m_complete = value; } }
	public float score					{ get { return m_score; } set { m_score = value; } }
	public float projectionRadius		{ get { return m_projectionRadius; } }
	public float projectionRange		{ get { return m_projectionRange; } }
	public float projectionDegrees		{ get { return m_projectionDegrees; } }
	public string tutorialMessage		{ get { return m_tutorialMessage; } }

	public WorldDefinition world		{ get { return m_worldDefinition; } set { m_worldDefinition = value; } }

	/// <summary>
	/// The world id is not checked here; a level whose world cannot be found is dropped by
	/// LevelManager instead.
	/// </summary>
	public bool valid					{ get { return !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path); } }
	#endregion

	#region Methods
	public LevelDefinition()
	{}

	public LevelDefinition( string id, string worldId, string name, string path)
	{
		m_id			= id;
		m_worldId		= worldId;
		m_name			= name;
		m_path			= path;
	}

	/// <summary>
	/// Missing attributes fall back to empty strings or 0, so an absent id, name or path leaves the
	/// definition invalid. Progress flags start false and are filled from the profile later.
	/// </summary>
	public LevelDefinition( XmlNode xml)
	{
		m_id			= XMLHelper.GetAttributeString( xml, "id", string.Empty);
		m_worldId		= XMLHelper.GetAttributeString( xml, "world_id", string.Empty);
		m_name			= XMLHelper.GetAttributeString( xml, "name", string.Empty);
		m_path			= XMLHelper.GetAttributeString( xml, "path", string.Empty);
		m_projectionRange= XMLHelper.GetAttributeFloat( xml, "projection_range", 0);
		m_projectionRadius	= XMLHelper.GetAttributeFloat( xml, "projection_radius", 0);
		m_projectionDegrees	= XMLHelper.GetAttributeFloat( xml, "projection_degress", 0);
		m_tutorialMessage	= XMLHelper.GetAttributeString( xml, "tutorial", string.Empty);
	}
	#endregion
}
