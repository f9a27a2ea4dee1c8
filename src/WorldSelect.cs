/*
 * WorldButtonContainer indexes the WorldSelectButton components below it by world id and drives
 * them as a group: SelectWorld fades every button out and then marks one as selected, and ShowAll
 * brings them back. Each WorldSelectButton is a state machine whose SetState sets collider, child
 * objects and widget alpha, while Update animates only the fades. Locked is entered and left only
 * through UpdateState, which reads the world definition, so Hide, Show and Select leave locked
 * buttons untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldButtonContainer : MonoBehaviour {
	
	private Dictionary<string, WorldSelectButton> m_buttonById;
	
	private void Awake() {
		m_buttonById = new Dictionary<string, WorldSelectButton>();
		
		// Only active children are found, and each must already have its id from Initialize; a
		// duplicate or null id makes Add throw.
		var buttons = GetComponentsInChildren<WorldSelectButton>();
		
		foreach (var btn in buttons) {
			m_buttonById.Add(btn.worldId, btn);
		}
	}
	
	/// <summary>
	/// Hiding all first lets the chosen button's Select override its Hiding state; an unknown id
	/// throws KeyNotFoundException.
	/// </summary>
	public void SelectWorld(string worldId) {
		// hide all
		foreach (var btn in m_buttonById.Values) {
			btn.Hide();
		}
		
		// select one
		m_buttonById[worldId].Select();
	}

	public void ShowAll() {
		foreach (var btn in m_buttonById.Values) {
			btn.Show();
		}
	}
}

public class WorldSelectButton : MonoBehaviour {
	private const float HIDDEN_ALPHA = 0.4f;
	private const float VISIBLE_ALPHA = 1.0f;
	private const float SHOW_DURATION = 0.25f;
	private const float HIDE_DURATION = 0.25f;
	private const EasingType HIDE_EASING = EasingType.OUT_QUADRATIC;
	private const EasingType SHOW_EASING = EasingType.OUT_QUADRATIC;
	
	private GameObject m_buttonContainer;
	
	private GameObject m_selectedBackground;
	
	private Collider m_collider;
	private UILabel m_label;
	private UIButton m_button;
	private UIWidget m_widget;
	
	private GameObject m_buttonObject;
	private GameObject m_lockedObject;
    
    private string m_worldId;  
    public string worldId {
        get { return m_worldId; }
    }  
	
	private enum State {
		Visible,
		Showing,
		Hiding,
		Hidden,
		Selected,
		Locked
	}
	private State m_state;
	private float m_timer = 0.0f;
	private WorldDefinition m_worldDefinition;
	
	/// <summary>
	/// Needs Awake to have bound the label and button first; also moves the button under container
	/// at its origin with unit scale.
	/// </summary>
	public void Initialize(WorldDefinition world, Transform container) {
		m_worldId = world.id;		
		m_label.text = world.name;
		m_buttonContainer.name = string.Format("_world-{0}", world.id);	

        transform.parent = container;        
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;	
		
		m_worldDefinition = world;
	}
	
	public void Hide() {
		if (m_state != State.Locked) {
			SetState(State.Hiding);
		}
	}
	
	/// <summary>
	/// Only a fully Hidden button fades back in; any other unlocked state, even mid-fade, snaps
	/// straight to Visible.
	/// </summary>
	public void Show() {
		if (m_state != State.Locked) {
			if (m_state == State.Hidden) {
				SetState(State.Showing);
			} else {
				SetState(State.Visible);	
			}
		}
	}
	
	public void Select() {
		if (m_state != State.Locked) {
			SetState(State.Selected);
		}
	}
	
	/// <summary>
	/// m_state starts as Visible, the enum default, without SetState having run, so child objects
	/// keep their scene setup until this is called.
	/// </summary>
	public void UpdateState() {
		if (m_worldDefinition.unlocked) {
			SetState(State.Visible);
		} else {
			SetState(State.Locked);
		}
	}
	
	private void Awake() {		
		Binding.BindGameObject(this, ref m_selectedBackground, "SelectedBackground");
		Binding.BindGameObject(this, ref m_buttonObject, "WorldSelectButton");
		Binding.BindGameObject(this, ref m_lockedObject, "LockedForeground");
		Binding.BindComponent<UILabel>(this, ref m_label, "Label");
        m_widget = GetComponent<UIWidget>();
        m_button = GetComponentInChildren<UIButton>();
        m_collider = m_button.GetComponent<Collider>();    
        // The UIButton's own GameObject is the one toggled on and off in SetState.
        m_buttonContainer = m_button.gameObject;		
	}
	
	private void OnEnable() {
	}
	
	private void OnDisable() {
	}
	
	private void Update() {
		m_timer += Time.unscaledDeltaTime;
		
		switch (m_state) {
		case State.Hiding:
			m_widget.alpha = Easing.Apply(VISIBLE_ALPHA, HIDDEN_ALPHA, m_timer, HIDE_DURATION, HIDE_EASING);
			if (m_timer >= HIDE_DURATION) {
				SetState(State.Hidden);
			}
			break;
		case State.Showing:
			m_widget.alpha = Easing.Apply(HIDDEN_ALPHA, VISIBLE_ALPHA, m_timer, SHOW_DURATION, SHOW_EASING);
			if (m_timer >= SHOW_DURATION) {
				SetState(State.Visible);
			}
			break;
		default:
			break;
		}
	}
	
	private void SetState(State state) {
		this.m_state = state;
		m_timer = 0.0f;
		
		switch (m_state) {
		// Only Visible enables the collider, so only a visible, unlocked button takes input
		// through it.
		case State.Visible:
			m_buttonContainer.SetActive(true);
			m_collider.enabled = true;			
			m_lockedObject.SetActive(false);
			m_selectedBackground.SetActive(false);
			m_label.gameObject.SetActive(true);
			m_widget.alpha = VISIBLE_ALPHA;
			break;
		case State.Locked:
			m_buttonContainer.SetActive(false);
			m_collider.enabled = false;			
			m_lockedObject.SetActive(true);
			m_selectedBackground.SetActive(false);
			m_label.gameObject.SetActive(false);
			m_widget.alpha = VISIBLE_ALPHA;
			break;
		// The fade states change only alpha and collider, keeping whichever objects the previous
		// state activated.
		case State.Showing:
			m_collider.enabled = false;
			m_widget.alpha = HIDDEN_ALPHA;
			break;
		case State.Hidden:
			m_collider.enabled = false;
			m_widget.alpha = HIDDEN_ALPHA;
			break;
		case State.Hiding:
			m_collider.enabled = false;
			m_widget.alpha = VISIBLE_ALPHA;
			break;
		case State.Selected:
			m_buttonContainer.SetActive(false);
			m_collider.enabled = false;
			m_selectedBackground.SetActive(true);
			m_widget.alpha = VISIBLE_ALPHA;
			break;
		}
	}
}
