/*
 * Startup object that persists across scene loads: Awake freezes game time, prepares the profile
 * and counts a session, and Start runs the startup chain outside the Loading scene.
 */
using UnityEngine;
using System.IO;


	public class Game : MonoBehaviour
	{
		public const string VERSION = "0.0.06";

        public void Awake()
        {
            // A timeScale of 0 also stops Time.deltaTime, so Board movement timers stand still
            // until other code raises it.
            Time.timeScale = 0.0f;

            if (!Profile.Instance.ready)
            {
                Profile.Instance.Init();
            }

            Profile.Instance.meta.sessions++;

            
            DontDestroyOnLoad(gameObject);
			
			Application.targetFrameRate = 60;
			Application.runInBackground = true;
			// -1 is SleepTimeout.NeverSleep, which keeps the screen on.
			Screen.sleepTimeout = -1;
        }
		

		public void Start()
		{
            
            // Skipped in the Loading scene, and while InitializationManager is already
            // initializing, so a second chain does not start on top of one in progress.
            if (Application.loadedLevelName != "Loading" && !InitializationManager.Instance.initializing)
			{
				Config.Instance.Load();
				InitializationManager.Instance.InitAll();
				Instantiate(Resources.Load("Prefabs/CardboardPrefab"));
				EventManager.RaiseOnProfileLoaded();
				MenuManager.Instance.SetScreen("MainScreen", true);
			}

        }
		
		public void LateUpdate()
		{
		}
		
		public void OnApplicationQuit()
		{
			Profile.Instance.Save();
		}
		
		private static void SaveScreenshot()
		{
			string dir = Application.dataPath + "/Screenshots";
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			
			// The name carries VERSION and a local timestamp; "hh" is the 12-hour clock hour.
			string fileName = string.Format("{0}/DiamondsVR_{1}_{2}.png", dir, VERSION, System.DateTime.Now.ToString("yyyyMMddhhmmss"));
			Utils.TakeScreenshot(1080, 1920, fileName);
		}
	}
