/*
 * Loads the world and level catalogues from XML resources, links each level to its world, and
 * overlays saved progress from the profile. Worlds must load before levels, because a level is
 * kept only if its world id resolves. A level's index is its position in the list. Lookups are
 * linear searches that return null when nothing matches, and the array properties return new
 * arrays built from the lists.
 */
using System.Collections.Generic;
using System.Xml;

public class LevelManager : ManagerBase
{
	private List<LevelDefinition> m_levels;
	private List<WorldDefinition> m_worlds;

	public LevelDefinition[] levels		{ get { return m_levels.ToArray(); } }
	public WorldDefinition[] worlds		{ get { return m_worlds.ToArray(); } }

	public static LevelManager instance { get; private set; }

	public override void Init()
	{
		m_worlds		= new List<WorldDefinition>();
		m_levels		= new List<LevelDefinition>();

		LoadWorldsFromXML();
		LoadLevelsFromXML();

		LoadLevelsProfileData();

		instance		= this;
	}

	public LevelDefinition GetLevelById( string id)
	{
		for( int i = 0; i < m_levels.Count; ++i)
		{
			if( m_levels[i].id == id)
			{
				return m_levels[i];
			}
		}

		return null;
	}

	public LevelDefinition GetLevelByIndex( int index)
	{
		// Only the upper bound is checked, so an index equal to Count, such as the one after the
		// last level, returns null.
		if( m_levels.Count > index)
		{
			return m_levels[index];
		}

		return null;
	}

	public LevelDefinition GetLastLevel()
	{
		return m_levels[m_levels.Count -1];
	}

	public LevelDefinition[] GetLevelByWorldId( string id)
	{
		List<LevelDefinition> result = new List<LevelDefinition>();
		for( int i = 0; i < m_levels.Count; ++i)
		{
			if( m_levels[i].worldId == id)
			{
				result.Add(m_levels[i]);
			}
		}

		return result.ToArray();
	}

	public WorldDefinition GetWorldById( string id)
	{
		for( int i = 0; i < m_worlds.Count; ++i)
		{
			if( m_worlds[i].id == id)
			{
				return m_worlds[i];
			}
		}

		return null;
	}

	private void LoadLevelsProfileData()
	{
		// Load completion data from profile
		ProfileLevels.Stats[] stats = Profile.Instance.levels.GetAllStats();
		if( stats != null)
		{
			for( int i = 0; i < stats.Length; ++i)
			{
				ProfileLevels.Stats s = stats[i];

				LevelDefinition levelDef = GetLevelById( s.levelID);
				if( levelDef != null)
				{
					levelDef.unlocked		= s.unlocked;
					levelDef.complete		= s.complete;
					levelDef.score			= s.score;
					// An unlocked level also unlocks its world, so a world becomes reachable from
					// any of its levels.
					if( levelDef.unlocked)
					{
						levelDef.world.unlocked	= true;
					}
				}
			}
		}

		// The first level and first world are unlocked whatever the saved data says. Both lists
		// must be non-empty at this point.
		m_levels[0].unlocked	= true;
		m_worlds[0].unlocked	= true;
	}

	private void LoadWorldsFromXML()
	{
		XmlDocument xml		= XMLHelper.LoadResource("Levels/Worlds.xml");
		XmlNodeList worlds	= xml.SelectNodes("Worlds/World");
		
		for( int i = 0; i < worlds.Count; ++i)
		{
			WorldDefinition definition = new WorldDefinition(worlds[i]);
			if( definition.valid)
			{
				m_worlds.Add(definition);
			}
		}
	}

	private void LoadLevelsFromXML()
	{
		XmlDocument xml		= XMLHelper.LoadResource("Levels/Levels.xml");
		XmlNodeList levels	= xml.SelectNodes("Levels/Level");

		for( int i = 0; i < levels.Count; ++i)
		{
			LevelDefinition definition = new LevelDefinition(levels[i]);
			if( definition.valid)
			{
				WorldDefinition worldDef = GetWorldById(definition.worldId);
				if( worldDef != null)
				{
					definition.world		= worldDef;
					// The index is assigned before Add, so it equals the level's position in
					// m_levels. Invalid levels and levels with an unknown world take no index.
					definition.levelIndex	= m_levels.Count;
					m_levels.Add(definition);
				}
			}
		}
	}
}
