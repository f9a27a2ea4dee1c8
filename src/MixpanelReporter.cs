/*
 * Forwards analytics events unchanged to Mixpanel, tagging them with the profile's guid as the
 * distinct user id.
 */
using System.Collections.Generic;
using UnityEngine;

public class MixpanelReporter : AnalyticsReporter
{
	public MixpanelReporter()
	{
	}

	public override void Initialize()
	{
		Mixpanel.Token = "YOUR_MIXPANEL_TOKEN";
		Mixpanel.DistinctID = Profile.Instance.meta.guid;
	}

	public override void ReportEvent(string eventName, Dictionary<string, object> data)
	{
		Mixpanel.SendEvent(eventName, data);
	}
}
