using UnityEngine;

/// <summary>
/// Applies a pulsing scale to a mesh.
/// </summary>
public class MeshScaleAnimation : MonoBehaviour 
{
	// Members
	
	public MeshRenderer m_renderer;
	public float m_cycleDuration = 1f;
	public bool m_synchronized;

	[Range(0.0f, 1.0f)]
	public float m_offset;
	public float m_maxScale = 1f;
	public float m_minScale = 0f;

	private Mesh m_mesh;
	private Vector3[] m_originalVertices;
	private Vector3[] m_vertices;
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
			// Reading .mesh gives this renderer its own mesh copy, so scaling it leaves other
			// objects sharing the asset untouched.
			m_mesh = m_renderer.GetComponent<MeshFilter>().mesh;
		}
		if (m_mesh != null) 
		{
			// Get a reference to the original vertices, we need to reset to the original vertices every time in case we've visited a lower scale earlier.
			m_vertices = m_mesh.vertices;
			if (m_vertices == null || m_vertices.Length == 0) 
			{
				// No vertices found! Don't panic, create a new array.
				m_vertices = new Vector3[m_mesh.vertexCount];
			}
			
			// Record the original vertices so we can always set the vertices relative to the origin (avoid floating point artifacts, or just outright slight drifting of the vertices).
			m_originalVertices = new Vector3[m_mesh.vertexCount];
			for (int i = 0; i < m_originalVertices.Length; i++) 
			{		
				// Each read of mesh.vertices returns a new array, so this loop copies the whole
				// vertex list three times per vertex.
				m_originalVertices[i] = new Vector3(m_mesh.vertices[i].x, m_mesh.vertices[i].y, m_mesh.vertices[i].z);
			}
		}
	}
	
	public void Update() 
	{
		// Mesh has no vertices to animate.
		if (m_vertices == null || m_vertices.Length <= 0) 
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
		// The offset is a fraction of the cycle; with cycle 1 and offset 0.5 the pulse starts half
		// a period in.
		float phase = (m_timer + m_offset * m_cycleDuration) % m_cycleDuration;	// Apply phase offset and wrap around the period.
	
		// Calculate 'pulsing' oscillation. 
		float percent = Mathf.Sin(2.0f * Mathf.PI * (phase / m_cycleDuration));	
		percent = percent / 2.0f + 0.5f; 	// Convert [-1, 1] to [0, 1] range.
		
		// Apply scale.
		SetScale(m_minScale  + percent * (m_maxScale - m_minScale));
	}
	
	private void SetScale(float scale) 
	{
		// Mesh has no vertices to animate.
		if (m_vertices == null || m_vertices.Length <= 0) 
		{
			return;
		}

		// Scale relative to origin!
		for (int i = 0; i < m_vertices.Length; i++) 
		{			
			// Scaling is about the mesh's local origin, not its bounds centre.
			m_vertices[i].x = m_originalVertices[i].x * scale;
			m_vertices[i].y = m_originalVertices[i].y * scale;
			m_vertices[i].z = m_originalVertices[i].z * scale;
		}
		
		m_mesh.vertices = m_vertices;
	}
}
