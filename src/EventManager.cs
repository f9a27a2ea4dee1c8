/*
 * Static game-wide events, each paired with a Raise method that invokes it only when a handler is
 * subscribed, so raising with no listeners does nothing. Because the events are static,
 * subscriptions last until removed; a subscriber must remove its own handler, as CrossHair does.
 */
using UnityEngine;

public class EventManager:MonoBehaviour
{
	public delegate void ManagersInitializedEventHandler();
 	public static event ManagersInitializedEventHandler OnManagersInitialized;
	 
	public static void RaiseOnManagersInitialized()
	{
		if (OnManagersInitialized != null) 
		{
			// Handlers run synchronously, in subscription order, on the raising thread.
			OnManagersInitialized();	
		}
	}
	 
	public delegate void ProfileLoadedEventHandler();
 	public static event ProfileLoadedEventHandler OnProfileLoaded;
	 
	public static void RaiseOnProfileLoaded()
	{
		if (OnProfileLoaded != null) 
		{
			OnProfileLoaded();	
		}
	}
	
	public delegate void GamePausedEventHandler();
 	public static event GamePausedEventHandler OnGamePaused;
	 
	public static void RaiseOnGamePaused()
	{
		if (OnGamePaused != null) 
		{
			OnGamePaused();	
		}
	}
	
	public delegate void GameResumedEventHandler();
 	public static event GameResumedEventHandler OnGameResumed;
	 
	public static void RaiseOnGameResumed()
	{
		if (OnGameResumed != null) 
		{
			OnGameResumed();	
		}
	}

    public delegate void MenuScreenShownEventHandler(MenuScreen screen);
    public static event MenuScreenShownEventHandler OnMenuScreenShown;

    public static void RaiseOnMenuScreenShown(MenuScreen screen)
    {
        if (OnMenuScreenShown != null)
        {
            OnMenuScreenShown(screen);
        }
    }

    public delegate void MenuScreenHiddenEventHandler(MenuScreen screen);
    public static event MenuScreenHiddenEventHandler OnMenuScreenHidden;

    public static void RaiseOnMenuScreenHidden(MenuScreen screen)
    {
        if (OnMenuScreenHidden != null)
        {
            OnMenuScreenHidden(screen);
        }
    }

    /// <summary>
    /// Handlers receive the screen the button belongs to and the button's name as a string.
    /// </summary>
    public delegate void MenuButtonPressedEventHandler(MenuScreen screen, string buttonName);
    public static event MenuButtonPressedEventHandler OnMenuButtonPressed;

    public static void RaiseOnMenuButtonPressed(MenuScreen screen, string buttonName)
    {
        if (OnMenuButtonPressed != null)
        {
            OnMenuButtonPressed(screen, buttonName);
        }
    }
}
