using UnityEngine;

/// <summary>
/// Base for one named section of the profile; m_key must be set by the subclass and be unique.
/// </summary>
public class ProfileEntryBase
{
	protected string m_key = string.Empty;

	// Constructor
	// 
	public ProfileEntryBase()
	{
		// Runs before the subclass constructor body, so overrides see their fields unset here.
		Reset();
	}

	// Reset the data to defaults
	// 
	public virtual void Reset()
	{
	}

	// Load the data from the save data string
	// 
	public virtual void Load(string data, int version)
	{
	}

	// Save the data to a save data string
	// 
	public virtual string Save()
	{
		return string.Empty;
	}

	public string key { get { return m_key; } }
}
