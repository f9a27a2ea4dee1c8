using UnityEngine;

/// <summary>
/// A pooled on-screen effect: READY waits in the pool, DELAY counts down, PLAYING runs until every
/// tweener disables itself.
/// </summary>
public class OSF : MonoBehaviour {
	private enum State {
		INITIAL,
		READY,
		DELAY,
		PLAYING
	}

	private State m_state = State.INITIAL;
	private float m_timer = 0;

	// Cache values
	private Transform m_originalParent;
	private UITweener[] m_tweeners;
	private UILabel[] m_labels;

	private Transform m_attach;
	private bool m_attached = false;
	private float m_delayDuration = 0;

	// UI Camera we need to calculate the position at ToPlay method,
	// Game Camera too as we need to check if an animation (like bump) has been set as world is is shake.
	private Camera m_uiCamera;
	private Camera m_gameCamera;

	#region Unity entry points
	public void Awake() {
	
	}

	// Use this for initialization
	public void Start () {
		
	}

	public void Init(string visualPath) {
		// Instantiate object and child it to this object
		// Note this object, does not have to have a child visual!
		// Well... we can create an empty OSF type for those with code side effects like shake,
		// play sound, etc.

		// Try to load visual from Resource folder, log error if we canot find it
		try {
			// A failed load or instantiate is logged, and the OSF still initializes with no visual
			// child.
			GameObject visual = Resources.Load(visualPath) as GameObject;
			visual = (GameObject) Object.Instantiate(visual);
			visual.transform.parent = transform;
			visual.transform.localPosition = Vector3.zero;
			visual.transform.localScale = Vector3.one;
		} catch {
			Debug.LogError(string.Format("OSF prefab not found: '{0}'. Make sure that the path:\n* Does not include a file extension\n* Does not start with a '/'", visualPath));
		}

		// Store parent, its going to be changed when .Play() is called (parent will be the hud)
		m_originalParent = transform.parent;

		// Read all tweeners associated to the asset.
		m_tweeners = gameObject.GetComponentsInChildren<UITweener>(true);
        m_labels = gameObject.GetComponentsInChildren<UILabel>(true);

		// Update name
		gameObject.name = visualPath.Substring(visualPath.LastIndexOf("/") + 1);

		// Store the UI camera so we can calculate the
		// real local position on to play.
		m_uiCamera = FindObjectOfType<UICamera>().gameObject.GetComponent<Camera>();

		// Set initial status
		SetState(State.READY);
	}

	// Update is called once per frame
	public void Update () {	
		switch (m_state) {
			// Nothing
			case State.INITIAL:
			case State.READY:
				break;

			// Wait until delay is complete
			case State.DELAY:
				// Update timer
				m_timer += Time.deltaTime;
				
				// Time to start?
				if(m_timer >= m_delayDuration) {
					SetState(State.PLAYING);
				}
				break;

			// Wait until last tween ends
			case State.PLAYING:
				// Is it attached to any object?
				if(m_attached) {
					// It the object has been destroyed, stop player
					if (m_attach == null || m_attach.gameObject == null || !m_attach.gameObject.activeSelf) {
						SetState(State.READY);
						break;
					}
				}

				// All tweens end?
				bool end = true;
				// The effect counts as finished only once every tweener has disabled itself.
				foreach (UITweener tweener in m_tweeners) {
					if (tweener.enabled) {
						end = false;
						break;
					}
				}
								
				// Yes? then we're ready for the next time
				if(end) {
					SetState(State.READY);
				} else {
					// Has an attach reference?
					if(m_attach != null) {
						// Follows the target by reconverting its world position each frame into UI
						// space.
						transform.localPosition = ConvertWolrdToUI(m_attach.position);
						transform.rotation = m_attach.rotation;
					}
				}
				break;
		}
	}

	// Query state
	public bool ready {
		get { return m_state == State.READY; }
	}
	#endregion

	public void Play(Vector3 pos, Transform parent, float rotationAngle = 0, Transform attach = null, float delay = 0, string text = "") {
		// Calls on a busy OSF are ignored, so the pool must hand out ready instances only.
		if (m_state != State.READY) return;

		// Store reference to the game camera, it will change any time we play an odf, so we make sure we have the
		// right one to place it.
		m_gameCamera = Camera.main;

		// Set parent, position and rotation
		transform.parent = parent;
		transform.localRotation = Quaternion.Euler(0,0, rotationAngle);
		transform.localPosition = pos;	// Let it completely inside the parent bounds
										// (if not, we'll get screen scaled problems

		// Attach
		if(attach != null) {
			m_attach = attach;
			m_attached = true;
		} else {
			m_attach = null;
			m_attached = false;
		}

		// Set text for all the labels (only labels), if the text is null or empty there is no need to 
		// do it.
		if (text != string.Empty && m_labels != null) {
			foreach (UILabel label in m_labels) {
				label.text = text;
			}
		}

		// Enable ourselves
		gameObject.SetActive(true);

		// Play
		if(delay <= 0) {
			SetState(State.PLAYING);
		} else {
			m_delayDuration = delay;
			SetState(State.DELAY);
		}
	}

	// World position (automatically converted to UI coordinates)
	public void PlayInWorldPosition(Vector3 pos, Transform parent, float rotationAngle = 0, Transform attach = null, float delay = 0, string text = "") {
		// The game camera is set here because the conversion runs before Play refreshes it.
		m_gameCamera = Camera.main;
		Play(ConvertWolrdToUI(pos), parent, rotationAngle, attach, delay, text);
	}

	public void Stop() {
		SetState(State.READY);
	}
	
	/// <summary>
	/// World to screen through the game camera, then screen to world through the UI camera, then
	/// divided by the UI root's scale.
	/// </summary>
	private Vector3 ConvertWolrdToUI(Vector3 worldPos) {
		// Convert world position to the camera's screen space
		Vector3 viewportPos = m_gameCamera.WorldToScreenPoint(worldPos);
		
		// Take that screen position and convert it back to a world position with the UI camera
		Vector3 finalPos = m_uiCamera.ScreenToWorldPoint(viewportPos);
		
		// Having done the final conversion of screen to OSF coordinates we need to take into account the scale of the OSF
		finalPos.x /= m_uiCamera.transform.parent.localScale.x;
		finalPos.y /= m_uiCamera.transform.parent.localScale.y;
		
		return finalPos;
	}
	
	private void SetState(State state) {

		m_state = state;
		// Every state change restarts the timer, so DELAY counts from the moment it is entered.
		m_timer = 0;

		switch (m_state) {
			case State.INITIAL:
				break;

			case State.READY:
				// Back to original parent, hide the OSF and reset position and visual status
				m_attach = null;
				m_attached = false;

				transform.position = Vector3.zero;
				transform.rotation = Quaternion.identity;
                
				// reset all tweeners
				foreach (UITweener tweener in m_tweeners) {
					// Tweeners are rewound while still active so the next play starts from the
					// first frame.
					tweener.ResetToBeginning();
                }
                
				// Disable ourselves
				gameObject.SetActive(false);

				// will be moved again when Play is called.
				transform.parent = m_originalParent;
				break;

			case State.DELAY:
				break;

			case State.PLAYING:
				// Start tweens, asume they are disabled and don't have any delay
				foreach (UITweener tweener in m_tweeners) {
					tweener.PlayForward();
				}
				break;
		}
	} 
}
