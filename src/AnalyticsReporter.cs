/*
 * Defines the contract every analytics backend implements: one-time setup, then forwarding named
 * events with their data.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AnalyticsReporter : MonoBehaviour
{
	protected AnalyticsReporter()
	{
	}

	public abstract void Initialize();

	public abstract void ReportEvent(string eventName, Dictionary<string, object> data);
}
