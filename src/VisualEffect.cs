/*
 * Turns a prefab loaded from Resources into a reusable effect. Init instantiates it as a child,
 * gathers every Animation, SpriteAnimation and ParticleSystem beneath this object, and enters
 * READY, which resets them and hides the object. Play places, shows and starts them. While
 * PLAYING, LateUpdate follows an optional attach transform and returns to READY once no particle
 * system is alive and no animation of either kind is playing, or as soon as the attach target is
 * lost. An effect with none of these components plays until Stop is called or its target is lost.
 */
using UnityEngine;

[SelectionBase]
/// <summary>
/// A class which manages the prefab of a visual effect.
/// The prefab is expected to have a specific structure where specific GameObjects are arranged
/// like the ones generated from the VFX editor.
/// </summary>
public class VisualEffect : MonoBehaviour
{
	private enum State
	{
		INITIAL,
		READY,
		PLAYING,
	}

	private State m_state;
	private Animation[] m_animations;
	private SpriteAnimation[] m_spriteAnimations;
	private ParticleSystem[] m_particles;
	private Transform m_attach;
	private bool m_attached;

	public bool ready { get { return m_state == State.READY; } }

	/// <summary>
	/// Returns the longest default sequence among the sprite animations; particles and Animation
	/// clips are not counted, so without sprite animations this is 0.
	/// </summary>
	public float duration
	{
		get
		{
			float d = 0.0f;
			if(m_spriteAnimations != null)
			{
				foreach(SpriteAnimation anim in m_spriteAnimations)
				{
					d = Mathf.Max(d, anim.GetDefaultSequenceDuration());
				}
			}
			return d;
		}
	}

	public void Awake()
	{
	}

	public void Start()
	{
	}

	public void Init(string visualPath)
	{
		try
		{
			// If the path does not load, Instantiate throws; the warning is logged and Init goes
			// on, so the effect still becomes READY.
			GameObject visual = Instantiate(Resources.Load(visualPath) as GameObject) as GameObject;
			visual.transform.parent = transform;
			visual.transform.localPosition = Vector3.zero;
		}
		catch
		{
			Debug.LogWarning(string.Format("Visual effect prefab not found: '{0}'. Make sure that the path:\n* Does not include a file extension\n* Does not start with a '/'", visualPath));
		}

		// Inactive children are included, since READY deactivates the whole object.
		m_animations = gameObject.GetComponentsInChildren<Animation>(true);
		m_spriteAnimations = gameObject.GetComponentsInChildren<SpriteAnimation>(true);
		m_particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		gameObject.name = visualPath;

		SetState(State.READY);
	}

	public void LateUpdate()
	{
		switch(m_state)
		{
			case State.INITIAL:
				gameObject.SetActive(false);
				break;

			case State.READY:
				break;

			case State.PLAYING:
				// Only effects played with an attach target check it; a destroyed target, or one
				// inactive in the hierarchy, ends the effect.
				if(m_attached && (m_attach == null || m_attach.gameObject == null || !m_attach.gameObject.activeInHierarchy))
				{
					SetState(State.READY);
				}
				else if(m_particles.Length <= 0 && m_animations.Length <= 0 && m_spriteAnimations.Length <= 0)
				{
					if(m_attach != null)
					{
						gameObject.transform.position = m_attach.position;
						gameObject.transform.rotation = m_attach.rotation;
						gameObject.transform.localScale = m_attach.localScale;
					}
				}
				else
				{
					// Checks stop at the first component still running: particles first, then
					// Animation, then SpriteAnimation.
					bool finished = true;
					foreach(ParticleSystem system in m_particles)
					{
						if(system.IsAlive())
						{
							finished = false;
							break;
						}
					}
					if(finished)
					{
						foreach(Animation anim in m_animations)
						{
							if(anim.isPlaying)
							{
								finished = false;
								break;
							}
						}
					}
					if(finished)
					{
						foreach(SpriteAnimation anim in m_spriteAnimations)
						{
							if(anim.playing)
							{
								finished = false;
								break;
							}
						}
					}

					if(finished)
					{
						SetState(State.READY);
					}
					else if(m_attach != null)
					{
						gameObject.transform.position = m_attach.position;
						gameObject.transform.rotation = m_attach.rotation;
						gameObject.transform.localScale = m_attach.localScale;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Without a rotation the effect plays unrotated.
	/// </summary>
	public void Play(Vector3 pos, Quaternion? rotation = null, Transform attach = null)
	{
		// Ignored while playing or before Init; call Stop first to restart.
		if(m_state != State.READY)
		{
			return;
		}

		gameObject.transform.position = pos;
		gameObject.transform.rotation = rotation ?? Quaternion.identity;

		if(attach == null)
		{
			m_attach = null;
			m_attached = false;
		}
		else
		{
			m_attach = attach;
			m_attached = true;
		}
		gameObject.SetActive(true);
		SetState(State.PLAYING);
	}

	public void Stop()
	{
		if(m_state == State.PLAYING)
		{
			SetState(State.READY);
		}
	}

	private void SetState(State state)
	{
		m_state = state;
		switch(m_state)
		{
			case State.INITIAL:
				break;

			case State.READY:
				// Restores origin, identity rotation and unit scale and stops every component
				// before the object is hidden, so the next Play starts from defaults.
				m_attach = null;
				m_attached = false;
				gameObject.transform.position = Vector3.zero;
				gameObject.transform.rotation = Quaternion.identity;
				gameObject.transform.localScale = Vector3.one;

				foreach(ParticleSystem system in m_particles)
				{
					system.Stop();
					system.Clear();
				}
				foreach(Animation anim in m_animations)
				{
					anim.Rewind();
				}
				foreach(SpriteAnimation anim in m_spriteAnimations)
				{
					anim.Stop();
				}
				gameObject.SetActive(false);
				break;

			case State.PLAYING:
				foreach(ParticleSystem system in m_particles)
				{
					system.Play(true);
				}
				foreach(Animation anim in m_animations)
				{
					anim.Play();
				}
				foreach(SpriteAnimation anim in m_spriteAnimations)
				{
					anim.Play();
				}
				break;
		}
	}
}
