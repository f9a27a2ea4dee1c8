using UnityEngine;

/// <summary>
/// Applies a pulsing alpha to a mesh.
/// </summary>
public class MeshAlphaAnimation : MonoBehaviour 
{
	// Members

	public MeshRenderer m_renderer;
	public float m_cycleDuration = 1f;
	public bool m_manual;
	public bool m_synchronized;
	
	[Range(0.0f, 1.0f)]
	public float m_offset;
	[Range(0.0f, 1.0f)]
	public float m_maxAlpha = 1f;
	[Range(0.0f, 1.0f)]
	public float m_minAlpha = 0f;

	private Mesh m_mesh;
	private Color32[] m_colors;
	private float m_timer;
	
	// MonoBehaviour

	public void Awake()
	{
		// Find a MeshRenderer.
		if (m_renderer == null) 
		{
			m_renderer = gameObject.GetComponent<MeshRenderer>();
		}
		if (m_renderer == null) 
		{
			m_renderer = gameObject.GetComponentInChildren<MeshRenderer>();
		}
		if (m_renderer != null) 
		{
			// Reading .mesh gives this renderer its own mesh copy, so changing its colours leaves
			// other objects sharing the asset untouched.
			m_mesh = m_renderer.GetComponent<MeshFilter>().mesh;
		}
		if (m_mesh != null) 
		{
			m_colors = m_mesh.colors32;
			if (m_colors == null || m_colors.Length == 0) 
			{
				// No colours found! Don't panic, create a new array.
				m_colors = new Color32[m_mesh.vertexCount];
			}
		}
		
		// Set all colours to white.
		if (m_colors != null)
		{
			for (int i = 0; i < m_colors.Length; i++) 
			{
				m_colors[i] = Color.white;
			}
		}
	}

	public void Update() 
	{
		// Mesh has no vertices to animate.
		if (m_colors == null || m_colors.Length <= 0) 
		{
			return;
		}

		// In manual mode the alpha changes only through SetAlpha calls.
		if (m_manual)
		{
			return;
		}
		
		// Update timer.
		if (m_synchronized)
		{
			m_timer = Time.time;	// Absolute time.
		}
		else 
		{
			m_timer += Time.deltaTime;		// Can be affected by time scaling. 
		}
		// The offset is a fraction of the cycle; 0.25 on a 2 second cycle shifts the phase by 0.5
		// seconds.
		float phase = (m_timer + m_offset * m_cycleDuration) % m_cycleDuration;	// Apply phase offset and wrap around the period.

		// Calculate 'pulsing' oscillation. 
		float percent = Mathf.Sin(2.0f * Mathf.PI * (phase / m_cycleDuration));	
		percent = percent / 2.0f + 0.5f; 	// Convert [-1, 1] to [0, 1] range.
		
		// Apply alpha.
		SetAlpha(m_minAlpha  + percent * (m_maxAlpha - m_minAlpha));
	}

	public void SetAlpha(float alpha) 
	{
		// Mesh has no vertices to animate.
		if (m_colors == null || m_colors.Length <= 0) 
		{
			return;
		}
		
		// Alpha is rounded to 0..255 and clamped, so values outside 0..1 saturate rather than
		// wrap.
		byte a = (byte)Mathf.Clamp(Mathf.RoundToInt(alpha * 255), 0, 255);
		
		for (int i = 0; i < m_colors.Length; i++) 
		{
			m_colors[i].a = a;
		}

		// The array must be assigned back for the mesh to take the new colours.
		m_mesh.colors32 = m_colors;
	}
}
