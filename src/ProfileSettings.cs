using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Audio volumes, each kept in 0 to 1 through the property setters.
/// </summary>
public class ProfileSettings : ProfileEntryBase
{
	// Constructor
	//
	public ProfileSettings()
	{
		m_key = "settings";
	}

	// Reset the data to defaults
	// 
	public override void Reset()
	{
		m_musicVolume = 1.0f;
		m_effectsVolume = 1.0f;
	}

	// Load the data from the save data string
	// 
	public override void Load(string data, int version)
	{
		string[] split = data.Split('|');
		foreach(string entry in split)
		{
			string key = entry.Split(':')[0];
			string val = entry.Split(':')[1];
			switch(key.ToLower())
			{
				case "music":
					// Loading writes the field directly, so stored values outside 0 to 1 are not
					// clamped.
					m_musicVolume = float.Parse(val, CultureInfo.InvariantCulture);
					break;

				case "effects":
					m_effectsVolume = float.Parse(val, CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	// Save the data to a save data string
	// 
	public override string Save()
	{
		// Saved with one decimal place, so 0.75 comes back as 0.8 (or 0.7 by rounding mode).
		return string.Format(CultureInfo.InvariantCulture, "music:{0:0.0}|effects:{1:0.0}", m_musicVolume, m_effectsVolume);
	}

	// These properties control the values saved to the profile
	// And they should be set/get via their public accessors
	/// 
	private float m_musicVolume;
	private float m_effectsVolume;
	public float musicVolume { get { return m_musicVolume; } set { m_musicVolume = Mathf.Clamp01(value); } }
	public float effectsVolume { get { return m_effectsVolume; } set { m_effectsVolume = Mathf.Clamp01(value); } }
}
