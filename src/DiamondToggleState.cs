using UnityEngine;

public class DiamondToggleState : BlockEffectListener
{
	[SerializeField]
	private Material m_activeMaterial;

	[SerializeField]
	private Material m_inactiveMaterial;

	private Renderer m_renderer;

	/// <summary>
	/// The handler is added in Awake and removed in OnDestroy, so the static event lets go of it.
	/// </summary>
	void Awake()
	{
		Level.OnDiamondsExposed += OnDiamondsExposed;
		Binding.BindComponent(this, ref m_renderer, "Diamond_Glass");
	}

	void OnDestroy()
	{
		Level.OnDiamondsExposed -= OnDiamondsExposed;
	}

	private void OnDiamondsExposed(Level level)
	{
		m_renderer.sharedMaterial = m_activeMaterial;
	}

	public override void OnHit()
	{

	}

	public override void OnBreak()
	{

	}

	/// <summary>
	/// A reset turns the glass back to the inactive material until the diamonds are exposed again.
	/// </summary>
	public override void OnReset()
	{
		m_renderer.sharedMaterial = m_inactiveMaterial;
	}

}
