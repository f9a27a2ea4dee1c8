/*
 * Runs Init on every ManagerBase found in the scene, in ascending priority order, from a single
 * instance that persists across scene loads. Init spreads the work so each Update initializes one
 * manager; InitAll does them all in one call. Entering DONE raises
 * EventManager.RaiseOnManagersInitialized. Both entry points act only from IDLE, so an instance
 * runs its managers once.
 */
using UnityEngine;
using System;

/// <summary>
/// Periodically initializes ManagerBase managers.
/// </summary>
public class InitializationManager : MonoBehaviour
{
	// Members

	private static InitializationManager m_instance = null;
	
	public static InitializationManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	private ManagerBase[] m_managers;
	
	private enum State
	{
		IDLE,
		INITIALIZING,
		DONE
	};
	
	private State m_state;
	private int m_index;

	// MonoBehaviour

	public void Awake()
	{
		// A second instance destroys its own game object, and the first stays registered.
		if (m_instance != null) 
		{
			m_index = 0;
			Destroy(gameObject); // Only keep a single instance.
		}
		else
		{
			m_instance = this;
			DontDestroyOnLoad(this);
			
			SetState(State.IDLE);
		}
	}

	public void Update()
	{
		switch (m_state)
		{
		case State.IDLE:
			break;
			
		case State.INITIALIZING:
			if (!InitNext()) 
			{
				SetState(State.DONE);
			}
			break;
			
		case State.DONE:
			break;
		}
	}

	// Properties

	public bool done 
	{
		get
		{
			return m_state == State.DONE;
		}
	}

	public bool initializing 
	{
		get
		{
			return m_state == State.INITIALIZING;
		}
	}

	public float progress 
	{
		get
		{
			switch(m_state) 
			{
			case State.IDLE:
				return 0;

			case State.INITIALIZING:
				// Reports the share of managers already processed; 3 of 8 gives 0.375.
				return m_managers.Length == 0 ? 0 : (float)m_index / m_managers.Length;

			case State.DONE:
				return 1;
			}
			return 0;
		}
	}


	// Implement

	public void Init()
	{
		if (m_state == State.IDLE) 
		{
			SetState(State.INITIALIZING);
		}
	}

	public void InitAll()
	{
		if (m_state == State.IDLE) 
		{
			SetState(State.INITIALIZING);
			// The empty body loops on InitNext alone until it reports that every index is used.
			do{ 			
			} 
			while (InitNext());
			SetState (State.DONE);
		}
	}

	private bool InitNext()
	{
		// Null entries are skipped but still advance the index, so progress and completion count
		// them.
		if (m_index >= m_managers.Length) 
		{
			return false;
		}

		if (m_managers[m_index] != null)
		{
			m_managers[m_index].Init();
			GC.Collect();
		}
		m_index++;
		return true;
	}

	private void SetState(State state)
	{
		m_state = state;
		switch (m_state)
		{
		case State.IDLE:
			break;
			
		case State.INITIALIZING:
			// The manager list is taken when initialization starts, so managers that appear later
			// are not included.
			m_managers = FindObjectsOfType<ManagerBase>();
			
			Array.Sort<ManagerBase>(m_managers, new Comparison<ManagerBase>(ManagerBase.Sort));
			
			m_index = 0;
			break;
			
		case State.DONE:
			EventManager.RaiseOnManagersInitialized();
			break;
			
		}
	}
}
