using System;
using System.IO;
using UnityEngine;

/// <summary>Starts the game through the host, as the program does, and keeps what it prints.</summary>
public abstract class HostTest : WorldTest
{
	protected readonly StringWriter m_output = new StringWriter();
	private readonly TextWriter m_console = Console.Out;
	protected readonly GameHost m_host;

	protected HostTest()
	{
		Console.SetOut(m_output);
		m_host = new GameHost(m_output);
	}

	public override void Dispose()
	{
		Console.SetOut(m_console);
		base.Dispose();
	}

	/// <summary>A fresh start of the program: the profile singleton outlives a reset, so it reads
	/// the data folder again, as a new process would.</summary>
	protected void Start(string scene = "Main")
	{
		Player.dataPath = m_dataDir;
		Profile.Instance.Reset();
		Profile.Instance.Init();
		m_host.Start(scene, m_dataDir);
	}

	protected void Run(params string[] commands)
	{
		foreach (string command in commands) m_host.Run(command);
	}

	protected string Show()
	{
		return m_host.Show();
	}

	protected string profile { get { return File.ReadAllText(Path.Combine(m_dataDir, "profile.dat")); } }

	protected string currentScreen { get { return MenuManager.Instance.currentScreenName; } }

	/// <summary>From the main menu, opens a world's levels and starts a level by gaze and trigger,
	/// then waits until play begins.</summary>
	protected void PlayLevel(string world, string level)
	{
		Run("wait 0.6", "gaze _world-" + world, "trigger", "wait 0.6", "gaze _level-" + level, "trigger", "wait 0.6");
		for (int frame = 0; frame < 1200 && Time.timeScale == 0; frame++) Player.Step();
		Run("wait 0.3");
	}
}
