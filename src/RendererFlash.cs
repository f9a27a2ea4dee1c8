/*
 * Briefly swaps the material on each non-shadow child renderer for a red copy that uses the
 * "GUI/Text Shader" shader, then restores the recorded originals. Flash records the current shared
 * materials and enters FLASHING. Update counts unscaled time and returns to IDLE after the
 * duration. The red copies live in a static cache keyed by original material, so every instance
 * shares one copy per material.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds a settable flash to renderers 
/// </summary>
public class RendererFlash : MonoBehaviour 
{

	private enum State
	{
		IDLE,
		FLASHING
	}

	private State m_state;
	
	private float m_flashDuration;
	private float m_timer;
	
	private Dictionary<Renderer, Material> m_originalMaterials;
	private static Dictionary<Material, Material> m_materials = new Dictionary<Material, Material>();

	public void Awake()
	{
		m_originalMaterials = new Dictionary<Renderer, Material>();
		m_state = State.IDLE;
	}
	
	public void Start()
	{
		Refresh();
	}
	
	public void OnEnable()
	{
	}
		
	/// <summary>
	/// Unscaled time lets a flash end even while the game is paused by time scale.
	/// </summary>
	public void Update()
	{		
		// Timer.
		m_timer += Time.unscaledDeltaTime;
		
		switch (m_state)
		{
		case State.IDLE:
			break;

		case State.FLASHING:
			if (m_timer >= m_flashDuration) 
			{
				SetState(State.IDLE);
			}
			break;
		}
	}
	
	public void Flash(float duration = 0.1f)
	{
		// A flash already in progress is neither restarted nor extended.
		if (m_state == State.FLASHING) 
		{
			return; 
		}

		// Re-reading renderers here picks up ones added or changed since Start.
		Refresh();
		
		m_flashDuration = duration;
		SetState(State.FLASHING);
	}

	public void Reset()
	{
		SetState(State.IDLE);
	}

	private void Refresh()
	{
		m_originalMaterials.Clear();
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers) 
		{
			// Ignore shadows.
			if (renderer.sharedMaterial != null && !renderer.name.StartsWith("Shadow")  && !renderer.name.StartsWith("shadow")) 
			{
				m_originalMaterials.Add(renderer, renderer.sharedMaterial);

				// A copy is made only the first time a material is seen, across all instances.
				if (!m_materials.ContainsKey(renderer.sharedMaterial)) 
				{
					Material material = new Material(renderer.sharedMaterial);
					material.shader = Shader.Find("GUI/Text Shader");
					material.color = Color.red;
					m_materials.Add(renderer.sharedMaterial, material);
				}
			}	
		}
	}
	
	private void SetState(State state)
	{
		m_state = state;
		
		// The timer restarts on every state change, so FLASHING measures from zero.
		m_timer = 0;
		
		switch (m_state)
		{
		case State.IDLE:
			foreach (KeyValuePair<Renderer, Material> pair in m_originalMaterials) 
			{	
				pair.Key.material = pair.Value;
			}
			break;
			
		case State.FLASHING:
			foreach (KeyValuePair<Renderer, Material> pair in m_originalMaterials) 
			{		
				// The lookup depends on Refresh having cached a copy for each recorded material.
				pair.Key.material = m_materials[pair.Value];
			}
			break;

		}
	}

}
