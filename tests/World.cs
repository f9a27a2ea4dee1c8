using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset world, a fresh data folder and the shipped data files.</summary>
public abstract class WorldTest : IDisposable
{
	protected readonly string m_dataDir;
	private readonly string m_resources = Resources.root;
	private readonly CultureInfo m_culture = CultureInfo.CurrentCulture;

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
		CultureInfo.CurrentCulture = m_culture;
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

	/// <summary>Sets a serialized field, as a scene would, before the engine awakes the component.</summary>
	protected static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new ArgumentException(field);
	}

	/// <summary>An inactive object, so that fields can be set before Awake.</summary>
	protected static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	protected static Mesh Quad(GameObject go)
	{
		Mesh mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0) } };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		return mesh;
	}

	protected static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	protected static void Frames(float seconds)
	{
		for (float t = 0; t < seconds - 1e-4f; t += 1f / 60f) Player.Step();
	}
}
