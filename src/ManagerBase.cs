/*
 * Base for the managers that InitializationManager gathers and runs. Subclasses supply Init, and
 * Sort orders by priority ascending, so lower values initialize earlier.
 */
using UnityEngine;
using System;

/// <summary>
/// Base class for all initializable, persistent managers.
/// </summary>
[Serializable]
public abstract class ManagerBase : MonoBehaviour
{
	// Members

	public int m_initializationPriority;
	
	protected bool m_initialized;

	// Properties
	
	public bool initialized
	{
		get 
		{
			return m_initialized;
		}
	}
	
	public int initializationPriority
	{
		get 
		{
			return m_initializationPriority;
		}
	}

	// Abstract
	
	public abstract void Init();
	
	// Implement

	public static int Sort(ManagerBase manager1, ManagerBase manager2)
	{
		// A null on either side compares as equal, leaving its position to the sort.
		if (manager1 == null || manager2 == null) 
		{
			return 0;
		}

		return manager1.initializationPriority.CompareTo(manager2.initializationPriority);
	}
}
