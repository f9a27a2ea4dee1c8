/*
 * Holds profile bookkeeping: format version, first-run and menu tutorial flags, session count,
 * language, creation and modification times, and an identifier. Save writes them as '|'-separated
 * key:value pairs. Load lower-cases each key, so "firstRun" from Save matches "firstrun", and
 * ignores keys it does not recognise. Reset supplies fresh defaults, with a new GUID and the
 * current UTC time.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ProfileMeta : ProfileEntryBase
{
	public ProfileMeta()
	{
		m_key = "meta";
	}

	// Reset the data to defaults
	// 
	public override void Reset()
	{
		// The version is reset to the current format, and Profile.Save sets it again before every
		// write.
		m_profileVersion = Profile.FORMAT_VERSION;
		m_firstRun = true;
		m_sessions = 0;
		m_language = "en_US";
		m_createdTimestamp = DateTime.UtcNow;
		m_modifiedTimestamp = DateTime.UtcNow;
		m_guid = Guid.NewGuid().ToString();
		m_menuTutorial = true;
	}

	// Load the data from the save data string
	// 
	public override void Load(string data, int version)
	{
		string[] split = data.Split('|');
		foreach(string entry in split)
		{
			// Every piece needs a ':' or the [1] index throws, and an empty data string fails the
			// same way; a value containing another ':' is cut at it.
			string key = entry.Split(':')[0];
			string val = entry.Split(':')[1];
			switch(key.ToLower())
			{
				case "profile":
					m_profileVersion = int.Parse(val);
					break;

				case "firstrun":
					m_firstRun = (int.Parse(val) != 0);
					break;

				case "sessions":
					m_sessions = int.Parse(val);
					break;
                
                case "language":
                    m_language = val;
					break;
                
				case "created":
					// Uses the same fixed format and invariant culture that Save writes, accurate
					// to the second; the parsed value has Kind Unspecified rather than Utc.
					m_createdTimestamp = DateTime.ParseExact(val, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
					break;

				case "modified":
					m_modifiedTimestamp = DateTime.ParseExact(val, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
					break;

				case "guid":
					m_guid = val;
					break;

				case "menutut":
					m_menuTutorial = (int.Parse(val) != 0);
					break;
			}
		}
	}

	// Save the data to a save data string
	// 
	public override string Save()
	{
		// Each save restamps the modification time, even if nothing else changed.
		m_modifiedTimestamp = DateTime.UtcNow;

		return string.Format("profile:{0}|firstRun:{1}|sessions:{2}|language:{3}|created:{4}|modified:{5}|guid:{6}|menutut:{7}",
				m_profileVersion,
				m_firstRun ? 1 : 0,
				m_sessions,
                m_language,
				m_createdTimestamp.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
				m_modifiedTimestamp.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
				m_guid,
				m_menuTutorial ? 1 : 0);
    }

	// These properties control the values saved to the profile
	// And they should be set/get via their public accessors
	/// 
	private int m_profileVersion;
	private bool m_firstRun;
	private int m_sessions;
    private string m_language;
	private DateTime m_createdTimestamp;
	private DateTime m_modifiedTimestamp;
	private string m_guid;
	private bool m_menuTutorial;
	public int profileVersion { get { return m_profileVersion; } set { m_profileVersion = value; } }
	public bool firstRun { get { return m_firstRun; } set { m_firstRun = value; } }
	public bool menuTutorial { get { return m_menuTutorial; } set { m_menuTutorial = value; } }
	public int sessions { get { return m_sessions; } set { m_sessions = value; } }
	public string language { get { return m_language; } set { m_language = value; } }
	public DateTime createdTimestamp { get { return m_createdTimestamp; } }
	public DateTime modifiedTimestamp { get { return m_modifiedTimestamp; } }
	public string guid { get { return m_guid; } }
}
