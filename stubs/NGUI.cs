// Stand-in for the UI toolkit (NGUI): a small working replacement of the members the scripts call.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_callback;

	public EventDelegate(Callback call) { m_callback = call; }

	public void Execute() { if (m_callback != null) m_callback(); }

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick runs now.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool dragHighlight;

	/// <summary>Whether the gaze is on it.</summary>
	public bool hovered { get; private set; }

	/// <summary>Clickable: enabled, with its collider enabled.</summary>
	public bool isEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return enabled && (c == null || c.enabled);
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}

	private void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}

	private void OnHover(bool isOver) { hovered = isOver && isEnabled; }
	private void OnDragOver() { if (dragHighlight) hovered = isEnabled; }
	private void OnDragOut() { if (dragHighlight) hovered = false; }
}

public class UICamera : MonoBehaviour
{
	/// <summary>Sends the message to an active object.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Runs from its start to its end over its duration in real time, then disables itself.</summary>
public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	private float tweenFactor;

	public void PlayForward()
	{
		enabled = true;
	}

	public void ResetToBeginning() { tweenFactor = 0f; }

	private void Update()
	{
		tweenFactor = duration > 0 ? Mathf.Clamp01(tweenFactor + Time.unscaledDeltaTime / duration) : 1f;
		if (tweenFactor >= 1f) enabled = false;
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}

public static class NGUIText
{
	/// <summary>The colour as RRGGBB hex, for [RRGGBB] markup.</summary>
	public static string EncodeColor(Color c)
	{
		Color32 c32 = c;
		return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
	}
}
