using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset world, a fresh data folder and the shipped data files.</summary>
public abstract class WorldTest : IDisposable
{
	protected readonly string m_dataDir;
	private readonly string m_resources = Resources.root;

	protected WorldTest()
	{
		Player.Reset();
		m_dataDir = Directory.CreateTempSubdirectory("game-test").FullName;
		Player.dataPath = m_dataDir;
	}

	public virtual void Dispose()
	{
		Player.Reset();
		Resources.root = m_resources;
		Directory.Delete(m_dataDir, true);
	}

	/// <summary>Writes a data file under a fresh resources folder that Resources.Load reads.</summary>
	protected string WriteResource(string path, string text)
	{
		if (Resources.root == m_resources) Resources.root = Path.Combine(m_dataDir, "Resources");
		string file = Path.Combine(Resources.root, path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
		return file;
	}

	protected static void Frames(float seconds)
	{
		for (float t = 0; t < seconds - 1e-4f; t += 1f / 60f) Player.Step();
	}
}
