/*
 * Fans gameplay and lifecycle events out to every AnalyticsReporter found among the object's
 * children, each as an event name plus a string-keyed data dictionary. Init gathers and
 * initializes the reporters, then reports a one-time device profile and a session start. OnEnable
 * subscribes to menu-screen and level events. Update accumulates session time, which OnDestroy
 * reports rounded into ten-second buckets.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsManager : ManagerBase
{
	private const string EVENT_NAME_FIRST_SESSION	= "first-session";
	private const string EVENT_NAME_SCREEN_SHOW		= "screen-shown";
	private const string EVENT_NAME_SESSION_START	= "session-start";
	private const string EVENT_NAME_SESSION_END		= "session-end";
	private const string EVENT_NAME_LEVEL_START		= "level-start";
	private const string EVENT_NAME_LEVEL_END		= "level-end";

	private AnalyticsReporter[] m_reporters;
	private float m_sessionTime;

	public override void Init()
	{
		m_sessionTime = 0;
		// Reporters are collected once here, and ReportEvent loops over this array, so Init must
		// run before any event is reported.
		m_reporters = GetComponentsInChildren<AnalyticsReporter>();
		foreach (AnalyticsReporter reporter in m_reporters) {
			reporter.Initialize();
		}

		if (Profile.Instance.meta.firstRun) {
			ReportEvent(EVENT_NAME_FIRST_SESSION, new Dictionary<string, object>{
				{ "device-model", SystemInfo.deviceModel },
				{ "device-type", SystemInfo.deviceType.ToString() },
				{ "graphics-device", SystemInfo.graphicsDeviceName },
				{ "graphics-vendor", SystemInfo.graphicsDeviceVendor },
				{ "operating-system", SystemInfo.operatingSystem },
				{ "system-memory", SystemInfo.systemMemorySize }
			});
			// Cleared after reporting, so a later Init with the same profile does not send the
			// device details again.
			Profile.Instance.meta.firstRun = false;
		}

		ReportEvent(EVENT_NAME_SESSION_START, new Dictionary<string, object>{
			{ "session-count", Profile.Instance.meta.sessions }
		});
	}

	void Update()
	{
		// Unscaled time keeps counting while Time.timeScale is zero, so paused time is included in
		// the session length.
		m_sessionTime += Time.unscaledDeltaTime;
	}

	void OnDestroy()
	{
		ReportEvent(EVENT_NAME_SESSION_END, new Dictionary<string, object>{
			{ "session-count", Profile.Instance.meta.sessions },
			{ "session-time", CreateTimeBucketDecaSeconds(m_sessionTime) }
		});
	}

	private void OnEnable()
	{
		// Each subscription made here is removed in OnDisable, which keeps the handlers from
		// firing on a disabled or destroyed manager.
		EventManager.OnMenuScreenShown += OnMenuScreenShown;
		Level.OnLevelStarted += OnLevelStarted;
		Level.OnLevelEnded += OnLevelEnded;
	}

	private void OnDisable()
	{
		EventManager.OnMenuScreenShown -= OnMenuScreenShown;
		Level.OnLevelStarted -= OnLevelStarted;
		Level.OnLevelEnded -= OnLevelEnded;
	}

	private void OnMenuScreenShown(MenuScreen screen)
	{
		ReportEvent(EVENT_NAME_SCREEN_SHOW, new Dictionary<string, object>{
			{ "screen-name", screen.name }
		});
	}

	private void OnLevelEnded(Level level, Level.Result result)
	{
		ReportEvent(EVENT_NAME_LEVEL_END, new Dictionary<string, object>{
			{ "level-id", level.currentLevel.id },
			{ "world-id", level.currentLevel.worldId },
			{ "result", result.ToString() },
			{ "duration", CreateTimeBucketDecaSeconds(level.time) }
		});
	}

	private void OnLevelStarted(Level level)
	{
		ReportEvent(EVENT_NAME_LEVEL_START, new Dictionary<string, object>{
			{ "level-id", level.currentLevel.id },
			{ "world-id", level.currentLevel.worldId }
		});
	}

	private string CreateTimeBucketDecaSeconds(float seconds)
	{
		// Floors to the lower multiple of ten. For example, 37.4 seconds gives 30 and the label
		// "30-40", and exactly 10 seconds gives "10-20".
		int bucket = Mathf.FloorToInt(seconds / 10) * 10;
		return string.Format("{0}-{1}", bucket, bucket + 10);
	}

	private void ReportEvent(string eventName, Dictionary<string, object> data)
	{
		foreach (AnalyticsReporter reporter in m_reporters) {
			reporter.ReportEvent(eventName, data);
		}
	}
}
