/*
 * Drives a ball body through a small state machine. Starting it gives an upward impulse. While it
 * is active, FixedUpdate pushes it sideways toward targetX, damps its sideways speed near that
 * target and pushes it further along its current vertical direction. Hits on blocks are reported
 * through the static OnBallCollision event, and sideways contacts get an extra horizontal push.
 * Killing the ball makes it kinematic, and once DEATH_DURATION seconds have passed in Update it
 * raises OnBallDestroyed. SetColor tints the material, and the colour, together with the
 * exposed-diamonds signal from Level, decides canDestroyDiamonds.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour {
	public delegate void BallCollision(Ball ball, Block block, Collision2D collision);
	public static event BallCollision OnBallCollision;
	public delegate void BallDestroyed(Ball ball);
	public static event BallDestroyed OnBallDestroyed;
	
	const float DEATH_DURATION = 1.0f;
	
	enum State
	{
		IDLE,
		ACTIVE,
		DYING,
		DEAD,
	};
	
	/// <summary>
	/// Tint that SetColor writes into the ball material for each listed block colour.
	/// </summary>
	Dictionary<Block.BlockColor, Color32> BLOCK_COLOR_TO_DISPLAY_COLOR
		= new Dictionary<Block.BlockColor, Color32>
	{
		{Block.BlockColor.LightBlue, 	new Color32(255, 255, 255, 255)},
		{Block.BlockColor.Blue, 		new Color32( 45, 100, 254, 255)},
		{Block.BlockColor.Green, 		new Color32( 45, 223,   0, 255)},
		{Block.BlockColor.Red, 			new Color32(255,   0,   0, 255)},
		{Block.BlockColor.Yellow, 		new Color32(255, 255,   0, 255)},
	};
	
	float m_initialImpulse;
	float m_horizontalForce;
	float m_verticalForce;
	float m_stoppingDistance;
	float m_stoppingDuration;
	float m_sidewaysWallCollisionBounceForce;
	float m_drag;
	
	/// <summary>
	/// Velocity state that Mathf.SmoothDamp carries between physics steps; it is reset to 0
	/// whenever the ball is outside the stopping distance, so each new stop starts fresh.
	/// </summary>
	float m_smoothStop = 0;
	float m_targetX;
	
	Rigidbody2D m_rigidbody;
	Material m_material;
	
	Block.BlockColor m_color;
	bool m_canDestroyDiamonds;
	State m_state;
	float m_timer;

	void Awake () {
		LoadConfig();
		
		m_rigidbody = GetComponent<Rigidbody2D>();
		m_rigidbody.drag = m_drag;
		
		m_color = Block.BlockColor.None;
		m_canDestroyDiamonds = false;
		// The shared material is tinted directly, so the colour change shows on every renderer
		// that uses it.
		m_material = GetComponentInChildren<MeshRenderer>().sharedMaterial;
		SetState(State.IDLE);
	}
	
	void OnEnable () {
		Level.OnDiamondsExposed += OnDiamondsExposed;
	}
	
	void OnDisable () {
		Level.OnDiamondsExposed -= OnDiamondsExposed;
	}
	
	void Update () {
		// SetState zeroes the timer, so this measures time since the last state change.
		m_timer += Time.deltaTime;
		
		switch (m_state)
		{
			case State.DYING:
			{
				if (m_timer >= DEATH_DURATION)
				{
					SetState(State.DEAD);
				}
			} break;
		}
	}
	
	void FixedUpdate () {
		switch (m_state)
		{
			case State.ACTIVE:
			{
				float dx = m_targetX - transform.position.x;
				
				if (dx < 0)
				{
					m_rigidbody.AddForce(-Vector2.right*m_horizontalForce);
				}
				
				if (dx > 0)
				{
					m_rigidbody.AddForce(Vector2.right*m_horizontalForce);
				}
				
				// Example: with a stopping distance of 0.5 and the target 2 units away, only the
				// push applies; within 0.5 units, x velocity is also eased toward 0 over about
				// m_stoppingDuration.
				if (Mathf.Abs(dx) < m_stoppingDistance)
				{
					Vector2 velocity = m_rigidbody.velocity;
					velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref m_smoothStop, m_stoppingDuration);
					m_rigidbody.velocity = velocity;
				}
				else
				{
					m_smoothStop = 0;
				}
				
				if (m_rigidbody.velocity.y < 0)
				{
					m_rigidbody.AddForce(-Vector2.up*m_verticalForce);
				}
				else
				{
					m_rigidbody.AddForce(Vector2.up*m_verticalForce);
				}
			} break;
		}
	}
	
	void OnDiamondsExposed (Level level)
	{
		m_canDestroyDiamonds = true;
	}
	
	void OnCollisionEnter2D (Collision2D collision) {
		
		Block block = collision.collider.GetComponent<Block>();
		if (block != null && OnBallCollision != null)
		{
			OnBallCollision(this, block, collision);
		}
		
		// Only the first contact is used; a normal within 60 degrees of horizontal (|dot| > 0.5)
		// counts as a side hit, and the push follows the sign of the normal's x part.
		float dot = Vector3.Dot(collision.contacts[0].normal, Vector2.right);
		if (Mathf.Abs(dot) > 0.5f)
		{
			Vector2 impulse = m_sidewaysWallCollisionBounceForce*Vector2.right*Mathf.Sign(dot);
			m_rigidbody.AddForce(impulse);
		}
	}
	
	void SetState (State state)
	{
		m_state = state;
		m_timer = 0;
		
		switch(m_state)
		{
			case State.IDLE: break;
			case State.ACTIVE:
			{
				// Each entry into ACTIVE adds another impulse, so starting a ball that is already
				// moving adds to its speed.
				m_rigidbody.AddForce((Vector3.up*m_initialImpulse), ForceMode2D.Impulse);
			} break;
			
			case State.DYING:
			{
				// Physics no longer moves the ball, and FixedUpdate stops applying forces because
				// the state is not ACTIVE.
				m_rigidbody.isKinematic = true;
			} break;
			
			case State.DEAD:
			{
				if (OnBallDestroyed != null)
				{
					OnBallDestroyed(this);
				}
			} break;
		}
	}
	
	void LoadConfig ()
	{
		m_initialImpulse = Config.Instance.GetValue<float>("ball_initial_impulse");
		m_horizontalForce = Config.Instance.GetValue<float>("ball_horizontal_force");
		m_verticalForce = Config.Instance.GetValue<float>("ball_vertical_force");
		m_stoppingDistance = Config.Instance.GetValue<float>("ball_stopping_distance");
		m_stoppingDuration = Config.Instance.GetValue<float>("ball_stopping_duration");
		m_drag = Config.Instance.GetValue<float>("ball_drag");
		m_sidewaysWallCollisionBounceForce = Config.Instance.GetValue<float>("ball_sideways_wall_collision_bounce_force");
	}
	
	public float targetX
	{
		get
		{
			return m_targetX;
		}
		set
		{
			m_targetX = value;
		}
	}
	
	public Block.BlockColor color
	{
		get
		{
			return m_color;
		}
	}
	
	public bool canDestroyDiamonds
	{
		get
		{
			// A LightBlue ball never destroys diamonds, even after they are exposed.
			return m_canDestroyDiamonds && m_color != Block.BlockColor.LightBlue;
		}
	}
	
	public void SetColor (Block.BlockColor color)
	{
		if (m_color != color)
		{
			m_color = color;
			m_material.color = BLOCK_COLOR_TO_DISPLAY_COLOR[m_color];
		}
	}
	
	public void StartBall()
	{
		SetState(State.ACTIVE);
	}
	
	public void StopBall()
	{
		SetState(State.IDLE);
	}
	
	public void KillBall()
	{
		SetState(State.DYING);
	}
}
