using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

// The Profile class saves persistent player data between sessions.
// It stores this in a serialised dictionary of categorised objects.
//
public sealed class Profile
{
	public const int FORMAT_VERSION = 1;

	private const string LOCAL_FILE_NAME = "/profile.dat";

	private enum State
	{
		INITIAL,
		READY,
	}

	/// <summary>
	/// Eagerly created singleton; entries are registered once, so their keys must be distinct or
	/// Add throws.
	/// </summary>
	private static readonly Profile m_instance = new Profile();
	private State m_state;

	private Dictionary<string, ProfileEntryBase> m_entries;
	private Dictionary<string, string> m_data;

	private ProfileMeta m_meta;
	private ProfileSettings m_settings;
	private ProfileLevels m_levels;

	// Constructor
	//
	private Profile()
	{
		m_state = State.INITIAL;

		m_entries = new Dictionary<string, ProfileEntryBase>();
		m_data = new Dictionary<string, string>();

		// meta data
		m_meta = new ProfileMeta();
		m_entries.Add(m_meta.key, m_meta);

		// settings
		m_settings = new ProfileSettings();
		m_entries.Add(m_settings.key, m_settings);

		// levels
		m_levels = new ProfileLevels();
		m_entries.Add(m_levels.key, m_levels);
	}

	// Get the instance of the profile
	//
	public static Profile Instance { get { return m_instance; } }

	// Initialise the profile, must be called at startup
	//
	public void Init()
	{
		// A missing or unreadable file leads to defaults being written straight away, so the next
		// start finds a file.
		if(Load() == false)
		{
			Reset();
			Save();
		}

		m_state = State.READY;
	}

	// Reset all profile data
	//
	public void Reset()
	{
		foreach(ProfileEntryBase entry in m_entries.Values)
		{
			entry.Reset();
		}
	}

	// Load the profile from local disk storage
	//
	public bool Load()
	{
		if(ReadLocalFile() == false)
		{
			return false;
		}
		OnDataLoaded();
		return true;
	}

	// Save the profile to local disk storage
	//
	public bool Save()
	{
		// The stamped version is the one this code writes, whatever version was read.
		m_meta.profileVersion = FORMAT_VERSION;

		m_data.Clear();
		// Every registered entry is re-serialised into m_data, replacing what was read.
		foreach(ProfileEntryBase entry in m_entries.Values)
		{
			m_data.Add(entry.key, entry.Save());
		}

		// A write failure is reported as false.
		return WriteLocalFile();
	}

	// Check that the profile is in the ready state
	//
	public bool ready { get { return m_state == State.READY; } }

	// Publicly accessible profile entries
	//
	public ProfileMeta meta { get { return m_meta; } }
	public ProfileSettings settings { get { return m_settings; } }
	public ProfileLevels levels { get { return m_levels; } }

	private void OnDataLoaded()
	{
		// Without a meta line the whole profile falls back to defaults, even if other lines
		// parsed.
		if(m_data == null || m_data.Count <= 0 || m_data.ContainsKey(m_meta.key) == false)
		{
			Reset();
		}
		else
		{
			// first load the meta data to get the profile version
			m_meta.Load(m_data[m_meta.key], FORMAT_VERSION);

			// now loop through each entry loading it if it exists
			foreach(KeyValuePair<string, string> pair in m_data)
			{
				if(pair.Key == m_meta.key)
				{
					// already loaded first
				}
				else if(m_entries.ContainsKey(pair.Key))
				{
					m_entries[pair.Key].Load(pair.Value, m_meta.profileVersion);
				}
			}
		}

		m_state = State.READY;
	}

	private bool ReadLocalFile()
	{
		try
		{
			using TextReader tr = File.OpenText(Application.persistentDataPath + LOCAL_FILE_NAME);

			m_data.Clear();

			string line;
			while((line = tr.ReadLine()) != null)
			{
				// Empty lines and lines starting with '#' are skipped; lines without a leading '['
				// are also ignored.
				if(line.Length > 0 && line[0] != '#')
				{
					// the only special character is a first character of square bracket which means this is a [type] entry
					if(line[0] == '[')
					{
						// A line missing ']' makes IndexOf return -1 and Substring throw, and a
						// repeated key makes Add throw; both end up as a failed read, and the file is
						// closed all the same.
						string key = line.Substring(1, line.IndexOf("]") - 1);
						string entry = line.Substring(line.IndexOf("]") + 1);
						m_data.Add(key, entry);
					}
				}
			}

			tr.Close();
			return true;
		}
		catch(System.IO.FileNotFoundException)
		{
			return false;
		}
		catch(Exception)
		{
			return false;
		}
	}

	private bool WriteLocalFile()
	{
		try
		{
			using TextWriter tw = File.CreateText(Application.persistentDataPath + LOCAL_FILE_NAME);

			foreach(KeyValuePair<string, string> pair in m_data)
			{
				tw.WriteLine(string.Format("[{0}]{1}", pair.Key, pair.Value));
			}

			tw.Close();
			return true;
		}
		catch(Exception)
		{
			return false;
		}
	}
}
