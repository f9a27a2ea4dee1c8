/*
 * Holds a block's class and colour and relays hits, breaks and resets to the effect listener
 * components found among its children at Awake. Break deactivates the object and raises
 * OnBlockDestroyed, and Exit plays the optional exit effect.
 */
using UnityEngine;

public class Block : MonoBehaviour {
	public enum BlockClass
	{
		Brush,
		MovingBrush,
		Block,
		MovingBlock,
		Diamond,
		MovingDiamond,
		Wall,
		MovingWall,
		Killer,
		MovingKiller,
		ResetColor,
		MovingResetColor,
		Pushable,
	}
	
	public enum BlockColor
	{
		LightBlue,
		Blue,
		Green,
		Red,
		Yellow,
		None,
	}
	
	public delegate void BlockDestroyed(Block block);
	public static event BlockDestroyed OnBlockDestroyed;
	
	[SerializeField] protected BlockClass m_class;
	[SerializeField] protected BlockColor m_color;
	
	BlockEffectListener[] m_effectListeners;
	BlockExitEffect m_exitEffect;

	void Awake () {
		m_effectListeners = GetComponentsInChildren<BlockEffectListener>();
		m_exitEffect = GetComponentInChildren<BlockExitEffect>();
	}
	
	public BlockClass blockClass
	{
		get
		{
			return m_class;
		}
	}
	
	public BlockColor blockColor
	{
		get
		{
			return m_color;
		}
	}
	
	/// <summary>
	/// A block counts as alive while its own object is active, which Break switches off.
	/// </summary>
	public bool alive
	{
		get
		{
			return gameObject.activeSelf;
		}
	}
	
	
	public void Init (BlockClass blockClass, BlockColor blockColor)
	{
		m_class = blockClass;
		m_color = blockColor;
	}
	
	public void Hit ()
	{
		for (int i=0; i<m_effectListeners.Length; i++)
		{
			m_effectListeners[i].OnHit();
		}
	}
	
	public virtual void Break ()
	{
		// This guard makes repeated Break calls do nothing, so listeners and OnBlockDestroyed fire
		// only once until the object is active again.
		if (!alive) return;
		
		for (int i=0; i<m_effectListeners.Length; i++)
		{
			m_effectListeners[i].OnBreak();
		}
		
		gameObject.SetActive(false);
		
		if (OnBlockDestroyed != null)
		{
			OnBlockDestroyed(this);
		}
	}
	
	/// <summary>
	/// Reset does not reactivate the object; only the exit effect and the listeners are reset.
	/// </summary>
	public virtual void Reset()
	{
		// reset exit effect if any
		if (m_exitEffect != null) {
			m_exitEffect.Reset();
		}
		
		for (int i=0; i<m_effectListeners.Length; i++)
		{
			m_effectListeners[i].OnReset();
		}
	}

	public void Exit(float delay = 0f) {
		if (m_exitEffect != null) {
			m_exitEffect.Play(delay);
		}
	}
}

/// <summary>
/// Block calls these hooks; the ContextMenu attributes also let them be triggered by hand from the
/// editor inspector.
/// </summary>
public abstract class BlockEffectListener : MonoBehaviour
{
    [ContextMenu("Hit")]
	public abstract void OnHit();
    [ContextMenu("Break")]
    public abstract void OnBreak();
    [ContextMenu("Reset")]
	public abstract void OnReset();
}
