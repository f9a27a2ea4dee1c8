/*
 * Base for menu screens. On Awake, each screen routes every child button's click to one delegate
 * and registers itself with MenuManager under its GameObject name, which SetScreen expects. Show
 * and Hide run the subclass hook before toggling the GameObject and raising a screen event.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public abstract class MenuScreen : MonoBehaviour {
    protected MenuManager m_menuManager;
    protected UIPanel m_panel;

    protected bool m_initialized;

    protected EventDelegate m_eventDelegate;

    public virtual void Awake() {
        m_panel = GetComponent<UIPanel>();

        m_eventDelegate = new EventDelegate(OnClick);
               
        // find a button and register it to our general delegate
        UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
        // The true argument includes inactive buttons, so buttons hidden at start still report
        // clicks.
        foreach(UIButton button in buttons)
            RegisterButton(button);

        m_menuManager = GameObject.FindObjectOfType<MenuManager>();
        m_menuManager.Register(gameObject.name, this);
    }

    public virtual void Init() {
        OnInit();
        m_initialized = true;
    }

    public virtual void Show(string param = null) {
        OnShow(param);
        NGUITools.SetActive(gameObject, true);
        EventManager.RaiseOnMenuScreenShown(this);		
    }

    public virtual void Hide() {
        OnHide();
        NGUITools.SetActive(gameObject, false);
        EventManager.RaiseOnMenuScreenHidden(this);		
    }

    protected void OnClick() {
        // UIButton.current is the button now firing, so subclasses switch on its GameObject name,
        // such as BackButton.
        string name = UIButton.current.name;
        OnButtonClicked(name);
		EventManager.RaiseOnMenuButtonPressed(this, name);
    }

    protected abstract void OnInit();
    protected abstract void OnShow(string param);
    protected abstract void OnHide();

    protected abstract void OnButtonClicked(string name);

    protected void RegisterButton(UIButton button) {
        button.onClick.Add(m_eventDelegate);
    }
}
