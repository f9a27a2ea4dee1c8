/*
 * Keeps every menu screen registered by name, plus a stack of visited names whose top is the
 * screen on display. Screens register before Init, which initializes and hides each of them.
 * SetScreen hides the current top, shows the target and pushes it, and Back pops one level.
 * Instance is the first MenuManager to wake, and it survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : ManagerBase {
    private Dictionary<string, MenuScreen> m_menuScreens = new Dictionary<string, MenuScreen>();
    private Stack<string> m_navigationStack = new Stack<string>();

    private static MenuManager m_instance = null;

    public static MenuManager Instance {
        get { return m_instance; }
    }

    public void Awake() {
        // Only the first instance becomes the singleton; a later copy destroys its GameObject.
        if (m_instance == null) {
            m_instance = this;
        } else {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    public override void Init() {
        // Only screens registered before this call are initialized and hidden; a later
        // registration gets neither call.
        foreach (MenuScreen screen in m_menuScreens.Values) {
            screen.Init();
            screen.Hide();
        }

        m_initialized = true;
    }

    public void Update() {

    }

    public void Register(string name, MenuScreen menuScreen) {
        // A null screen, an empty name or a name already taken is dropped silently, so the first
        // screen to register a name keeps it.
        if (m_menuScreens != null && menuScreen != null && !string.IsNullOrEmpty(name) && !m_menuScreens.ContainsKey(name)) {
            m_menuScreens.Add(name, menuScreen);
        } else {
            // Error registering menu screen.
        }
    }
        

    public MenuScreen GetCurrentScreen() {
        if (m_navigationStack.Count > 0) {
            return m_menuScreens[m_navigationStack.Peek()];
        } else {
            return null;
        }
    }

    public string currentScreenName {
        get { return (m_navigationStack.Count > 0) ? m_navigationStack.Peek() : string.Empty; }
    }

    public MenuScreen GetScreen(string name) {
        if (m_menuScreens.ContainsKey(name)) {
            return m_menuScreens[name];
        }

        return null;
    }

    public void SetScreen(string name, string param = null, bool resetNavigation = false) {
        if (!m_menuScreens.ContainsKey(name)) {
            Debug.LogError(string.Format("Trying to navigate to an unregsitered screen ('{0}')", name));
            return;
        }

        string current = (m_navigationStack.Count > 0) ? m_navigationStack.Peek() : null;
        if (current != null) {
            m_menuScreens[current].Hide();
        }
            
        m_menuScreens[name].Show(param);
            
        // The stack is cleared after the old top is hidden, leaving only the new name on it.
        if(resetNavigation) {
            m_navigationStack.Clear();
        }

        m_navigationStack.Push(name);
    }
    
    public void SetScreen(string name, bool resetNavigation) {
        SetScreen(name, string.Empty, resetNavigation);
    }

    public bool Back() {
        // The bottom entry is never popped. With the stack [MainScreen, AboutScreen], Back hides
        // AboutScreen, reshows MainScreen with a null param and returns true; a second call
        // returns false.
        if (m_navigationStack.Count > 1) {
            m_menuScreens[m_navigationStack.Pop()].Hide();
            m_menuScreens[m_navigationStack.Peek()].Show();
            return true;
        }
        return false;
    }

    public bool CanUseBack() {
        return (true);
    }
}
