/*
 * Keeps per-level progress, indexed by world and then by level, and converts it to and from one
 * string. Save writes each record as world:level:unlocked:complete:stars:score followed by '|'.
 * Load splits that text back and passes each six-field record to SetStats. GetStats returns null
 * instead of throwing for any unknown or empty ID.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ProfileLevels : ProfileEntryBase
{
	private Dictionary<string, Dictionary<string, Stats>> m_data;

	public ProfileLevels()
	{
		m_key = "levels";
		m_data = new Dictionary<string, Dictionary<string, Stats>>();
	}

	// Reset the data to defaults
	// 
	public override void Reset()
	{
		// The base constructor calls Reset before this class's constructor assigns m_data, so the
		// field is still null on that first call.
		if(m_data != null)
		{
			m_data.Clear();
		}
	}

	// Load the data from the save data string
	// 
	public override void Load(string data, int version)
	{
		m_data.Clear();

		string[] levels = data.Split('|');

		foreach(string worldData in levels)
		{
			string[] sub = worldData.Split (':');
			// The empty piece after the trailing '|' fails this test, as does any record without
			// exactly six fields; a non-numeric stars or score still makes Parse throw.
			if(string.IsNullOrEmpty(worldData) == false && sub.Length == 6)
			{
				Stats stats = new Stats();
				stats.worldID = sub[0];
				stats.levelID = sub[1];
				// Any value but exactly "1" loads as false.
				stats.unlocked = sub[2] == "1";
				stats.complete = sub[3] == "1";
				stats.stars = int.Parse (sub[4]);
				// Parsing and the writing in Save both use the invariant culture, so a file reads
				// the same whatever the device's locale.
				stats.score = float.Parse (sub[5], CultureInfo.InvariantCulture);
				// If a world and level repeat, the last record wins.
				SetStats(stats.worldID, stats.levelID, stats);
			}
		}
	}

	// Save the data to a save data string
	// 
	public override string Save()
	{
		if(m_data == null)
		{
			return string.Empty;
		}

		StringBuilder builder = new StringBuilder();

		foreach(Dictionary<string, Stats> category in m_data.Values)
		{
			foreach(Stats stats in category.Values)
			{
				// IDs must not contain ':' or '|', or the record will not split back into six
				// fields on load.
				builder.Append(stats.worldID);
				builder.Append(':');
				builder.Append(stats.levelID);
				builder.Append(':');
				builder.Append(stats.unlocked ? "1" : "0");
				builder.Append(':');
				builder.Append(stats.complete ? "1" : "0");
				builder.Append(':');
				builder.Append(stats.stars);
				builder.Append(':');
				builder.Append(stats.score.ToString(CultureInfo.InvariantCulture));
				builder.Append('|');
			}
		}

		return builder.ToString();
	}

	public Stats GetStats(string worldID, string levelID)
	{
		if(m_data == null || string.IsNullOrEmpty(worldID) || string.IsNullOrEmpty(levelID) || !m_data.ContainsKey(worldID) || !m_data[worldID].ContainsKey(levelID))
		{
			return null;
		}

		return m_data[worldID][levelID];
	}

	public Stats[] GetAllStats()
	{
		if(m_data == null)
		{
			return null;
		}

		List<Stats> levels = new List<Stats>();
		foreach(string worldID in m_data.Keys)
		{
			levels.AddRange(m_data[worldID].Values);
		}

		return levels.ToArray();
	}

	public void SetStats(string worldID, string levelID, Stats stats)
	{
		if(m_data != null)
		{
			if(m_data.ContainsKey(worldID) == false)
			{
				m_data.Add(worldID, new Dictionary<string, Stats>());
			}

			m_data[worldID][levelID] = stats;
		}
	}

	public void SetStats(string worldID, string levelID, bool unlocked, bool complete, int stars, float score)
	{
		if(m_data != null)
		{
			if(m_data.ContainsKey(worldID) == false)
			{
				m_data.Add(worldID, new Dictionary<string, Stats>());
			}

			// A new Stats object replaces the old one, so references obtained earlier from
			// GetStats no longer match the stored data.
			m_data[worldID][levelID] = new Stats(worldID, levelID, unlocked, complete, stars, score);
		}
	}

	public class Stats
	{
		public string worldID;
		public string levelID;
		public bool unlocked;
		public bool complete;
		public int stars;
		public float score;

		public Stats() { }
		public Stats(string _worldID, string _levelID, bool _unlocked = false, bool _complete = false, int _stars = 0, float _score = 0)
		{
			worldID = _worldID;
			levelID = _levelID;
			unlocked = _unlocked;
			complete = _complete;
			stars = _stars;
			score = _score;
		}
	}
}
