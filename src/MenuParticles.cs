/*
 * Keeps a menu particle system drawn at a chosen render queue and advancing in real time.
 */
using UnityEngine;

public class MenuParticles : MonoBehaviour {
	private ParticleSystem m_particleSystem;
	public int m_renderQueue = 3000;
	
	public void Awake () {
		m_particleSystem = GetComponent<ParticleSystem>();
	}

	// Use this for initialization
	public void Start () {
		
	}

	public void OnEnable() {
		m_particleSystem.GetComponent<Renderer>().material.renderQueue = m_renderQueue;
	}

	public void OnDisable() {
	
	}
	
	// Update is called   once per frame
	public void Update () {
		// Unscaled time keeps particles moving while Time.timeScale is 0.
		m_particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
	}
}
