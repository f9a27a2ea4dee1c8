/*
 * Keeps one child object per background, keyed by child name, and shows at most one at a time;
 * Init must run before SetBackground because it fills the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundManager : ManagerBase {
	public static BackgroundManager instance{ get; private set;}
	Dictionary<string, GameObject> m_backgrounds;
	
	public override void Init(){
		m_backgrounds = new Dictionary<string, GameObject>();
		foreach(Transform child in transform){
			m_backgrounds.Add(child.name, child.gameObject);
			child.gameObject.SetActive(false);
			Debug.Log(child.name);
		}
		instance = this;
	}
	
	/// <summary>
	/// An unknown name leaves every background hidden.
	/// </summary>
	public void SetBackground(string name){
		foreach(var background in m_backgrounds.Values){
			background.SetActive(false);
		}
		if(m_backgrounds.ContainsKey(name)){
			m_backgrounds[name].SetActive(true);
		}
	}
}
