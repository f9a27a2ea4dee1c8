/*
 * Runs one level as a state machine. Begin builds the board and ball, Update advances the timed
 * intro and outro states and feeds head yaw to the ball, and ball-collision and block-destroyed
 * events drive the moves between clearing coloured blocks, clearing diamonds, winning and losing.
 * SetState resets the shared timer and runs each state's entry actions, including saving progress
 * on a win. End tears the level down, pauses time and reports won, lost or aborted from the state
 * it was in. The handlers are attached only while the component is enabled.
 */
using UnityEngine;
using System.IO;

public class Level : ManagerBase
{
	#region Constants
	private const int		BASE_SCORE_VALUE	= 100;
	private const int		SCORE_MODIFIER		= 10;

	private const int		BASE_SCORE_GEM		= 500;
	private const int		GEM_MODIFIER		= 50;

	private const string	BALL_RESOURCE		= "Prefabs/Ball";

	private const float		INTRO_DURATION		= 0.25f;
	private const float		OUTRO_WIN_DURATION	= 5f;
	private const float		OUTRO_LOSE_DURATION	= 1f;
	#endregion

	#region Delegates
	public delegate void	LevelStarted(Level level);
	public delegate void	LevelEnded(Level level, Result result);
	public delegate void	LevelWon(Level level);
	public delegate void	LevelLost(Level level);
	public delegate void	DiamondsExposed(Level level);
	#endregion

	#region Enums
	public enum Result
	{
		WON,
		LOST,
		ABORTED
	}

	private enum State
	{
		INACTIVE,
		INTRO,
		CLEARING_BLOCKS,
		CLEARING_DIAMONDS,
		OUTRO_WIN,
		OUTRO_LOSE,
		LEVEL_WON,
		LEVEL_LOST,
		ENDED
	}
	#endregion

	#region Events
	public static event DiamondsExposed	OnDiamondsExposed;
	public static event LevelWon		OnLevelWon;
	public static event LevelLost		OnLevelLost;

	public static event LevelStarted	OnLevelStarted;
	public static event LevelEnded		OnLevelEnded;
	#endregion

	#region Variables
	private LevelDefinition				m_levelDefinition;
	private Board						m_board;
	private Ball						m_ball;

	private State						m_state;
	/// <summary>
	/// m_timer counts time in the current state and is reset by SetState. m_levelTimer counts only
	/// time spent in the two clearing states and is what gets saved as the level's score.
	/// </summary>
	private float						m_timer;
	private float						m_levelTimer;
	/// <summary>
	/// Set in Begin from the profile's stored score, or from a fixed fallback value when the level
	/// has no stats yet.
	/// </summary>
	private float						m_bestTime;
	#endregion

	#region Properties
	public static Level instance { get; private set; }
	public LevelDefinition currentLevel { get { return m_levelDefinition; } }
	public Ball ball { get { return m_ball; } }
	public float time { get { return m_levelTimer; } }
	public float bestTime { get { return m_bestTime; } }
	#endregion

	public override void Init ()
	{
		// While INACTIVE, Update's switch matches no case, so nothing happens until Begin moves to
		// INTRO.
		SetState(State.INACTIVE);
		m_board		= GameObject.FindObjectOfType<Board>();
		instance	= this;
	}

	public void Begin(LevelDefinition levelDefinition)
	{
		m_levelTimer				= 0;
		m_levelDefinition			= levelDefinition;
		ProfileLevels.Stats stats	= Profile.Instance.levels.GetStats(m_levelDefinition.worldId, m_levelDefinition.id);
		if( stats != null)
		{
			m_bestTime = stats.score;
		}
		else
		{
			m_bestTime = 999.99f;
		}

		// Applies this level's projection settings, so the later GetLookTarget conversions use
		// them.
		BendProjection.instance.radius			= levelDefinition.projectionRadius;
		BendProjection.instance.range			= levelDefinition.projectionRange;
		BendProjection.instance.degrees			= levelDefinition.projectionDegrees;

		BoardParser parser			= new BoardParser(levelDefinition.path);
		Board.TileType[,] tiles			= parser.ParseTiles();
		Board.MoveProperties[,] moving	= parser.ParseMoving();

		m_board.Create( parser.ParseTiles(), moving);

		// The ball is spawned at the position the board reports for it and parented under this
		// object, so End can destroy it separately from the board.
		GameObject	ballObject		= GameObject.Instantiate(Resources.Load(BALL_RESOURCE), m_board.FindBallPosition(), Quaternion.identity) as GameObject;
		ballObject.transform.parent	= this.transform;
		m_ball						= ballObject.GetComponent<Ball>();

		m_ball.SetColor(Block.BlockColor.LightBlue);

		// Passes the ball's height so the view pivot is raised to the level of play.
		InputManager.instance.SetInitialLookTarget( 0, m_ball.transform.position.y);

		// Restores normal time, since End leaves timeScale at 0.
		Time.timeScale = 1;
		if(OnLevelStarted != null)
		{
			OnLevelStarted(this);
		}

		SetState(State.INTRO);
	}

	public void End()
	{
		GameObject.Destroy( m_ball.gameObject);
		m_board.Clear();

		VisualEffectManager.Instance.Stop();

		// Pause the game world.
		Time.timeScale = 0;

		if(OnLevelEnded != null)
		{
			// The result is inferred from the state at the moment End is called. A win or loss
			// still in its outro counts, while INTRO, either clearing state or INACTIVE is
			// reported as ABORTED.
			if( m_state == State.OUTRO_WIN || m_state == State.LEVEL_WON)
			{
				OnLevelEnded(this, Result.WON);
			}
			else if( m_state == State.OUTRO_LOSE || m_state == State.LEVEL_LOST)
			{
				OnLevelEnded(this, Result.LOST);
			}
			else
			{
				OnLevelEnded(this, Result.ABORTED);
			}
		}
	}

	private void OnEnable()
	{
		Block.OnBlockDestroyed		+= OnBlockDestroyed;

		Ball.OnBallDestroyed		+= OnBallDestroyed;
		Ball.OnBallCollision		+= OnBallCollision;
	}

	private void OnDisable()
	{
		Block.OnBlockDestroyed		-= OnBlockDestroyed;

		Ball.OnBallDestroyed		-= OnBallDestroyed;
		Ball.OnBallCollision		-= OnBallCollision;
	}

	/// <summary>
	/// Losing the ball starts the lose outro from whatever state the level is in.
	/// </summary>
	private void OnBallDestroyed(Ball ball)
	{
		SetState(State.OUTRO_LOSE);
	}

	private void OnBallCollision( Ball ball, Block block, Collision2D collision)
	{
		// A block class and its moving variant always share a response, and each case either hits
		// or breaks the block.
		switch( block.blockClass)
		{
			case Block.BlockClass.Wall:
			case Block.BlockClass.MovingWall:
			{
				block.Hit();
			}
			break;

			case Block.BlockClass.Block:
			case Block.BlockClass.MovingBlock:
			{
				// Only a ball of matching colour breaks a coloured block; a mismatched colour only
				// registers a hit.
				if( block.blockColor == ball.color)
				{
					block.Break();
				}
				else
				{
					block.Hit();
				}
			}
			break;

			case Block.BlockClass.Killer:
			case Block.BlockClass.MovingKiller:
			{
				block.Hit();
				ball.KillBall();
			}
			break;

			case Block.BlockClass.Brush:
			case Block.BlockClass.MovingBrush:
			{
				block.Hit();
				ball.SetColor( block.blockColor);
			}
			break;

			case Block.BlockClass.ResetColor:
			case Block.BlockClass.MovingResetColor:
			{
				block.Hit();
				ball.SetColor( Block.BlockColor.LightBlue);
			}
			break;

			case Block.BlockClass.Diamond:
			case Block.BlockClass.MovingDiamond:
			{
				if(ball.canDestroyDiamonds)
				{
					block.Break();
				}
				else
				{
					block.Hit();
				}
			}
			break;

			case Block.BlockClass.Pushable:
			{
				block.Hit();
				// A block that is already being pushed ignores further pushes.
				if(!(block as PushableBlock).isPushed)
				{
					Vector2 collisionSide	= Utils.FindCollisionSide( ball.gameObject.GetComponent<Collider2D>(), collision, true);
					Vector2 index			= m_board.GetTileIndex(block.transform.localPosition);
					// The collision side's y is negated when it is added to the tile index. For
					// example, side (1, 1) at index (3, 4) targets (4, 3).
					Vector2 target			= index + new Vector2( collisionSide.x, -collisionSide.y);
					bool isValid			= false;
					if( m_board.IsValidIndex( (int)target.x, (int)target.y))
					{
						isValid				= true;
					}
					else 
					{
						bool foundEmpty;
						// If the tile straight ahead is not a valid index, any empty neighbour is
						// tried instead. When none is found, isValid stays false and the block
						// does not move.
						target				= m_board.FindEmptyNeighbour( (int)index.x, (int)index.y, out foundEmpty);
						if( foundEmpty)
						{
							isValid			= foundEmpty;
						}
					}

					if(isValid)
					{
						// The target tile is claimed before the old tile is emptied, and then the
						// block is moved toward the target's world position.
						m_board.UpdateTile( (int)target.x, (int)target.y, Board.TileType.PUSHABLE, block);
						m_board.UpdateTile( (int)index.x, (int)index.y, Board.TileType.EMPTY, null);
						(block as PushableBlock).Push( m_board.GetTilePosition((int)target.x, (int)target.y));
					}
				}
			}
			break;
		}
	}

	private void OnBlockDestroyed(Block block)
	{
		// The tile is removed from the board first, so the HasColorBlocks and HasDiamonds checks
		// below already see it gone.
		Vector2 index			= m_board.GetTileIndex(block.transform.localPosition);
		m_board.DestroyTile((int)index.x, (int)index.y);
		switch( m_state)
		{
			// Diamonds count only once all coloured blocks are gone. The last coloured block
			// either exposes the diamonds or, if there are none, wins outright.
			case State.CLEARING_BLOCKS:
			{
				if(!m_board.HasColorBlocks())
				{
					if(m_board.HasDiamonds())
					{
						SetState(State.CLEARING_DIAMONDS);
					}
					else
					{
						SetState( State.OUTRO_WIN);
					}
				}
			}
			break;

			case State.CLEARING_DIAMONDS:
			{
				if(!m_board.HasDiamonds())
				{
					SetState(State.OUTRO_WIN);
				}
			}
			break;
		}
	}

	private void Update()
	{
		// Uses scaled time, so state durations stall while timeScale is 0.
		m_timer	+= Time.deltaTime;

		switch(m_state)
		{
			case State.INTRO:
			{
				if(m_timer >= INTRO_DURATION)
				{
					// After INTRO_DURATION (0.25 s) the ball starts. A board with no coloured
					// blocks goes straight to the diamond phase.
					m_ball.StartBall();

					if(m_board.HasColorBlocks())
					{
						SetState(State.CLEARING_BLOCKS);
					}
					else
					{
						SetState(State.CLEARING_DIAMONDS);
					}
				}
			}
			break;

			case State.OUTRO_WIN:
			{
				if(m_timer >= OUTRO_WIN_DURATION)
				{
					SetState(State.LEVEL_WON);
				}
			}
			break;

			case State.OUTRO_LOSE:
			{
				if(m_timer >= OUTRO_LOSE_DURATION)
				{
					SetState(State.LEVEL_LOST);
				}
			}
			break;

			case State.CLEARING_BLOCKS:
			case State.CLEARING_DIAMONDS:
			{
				// Only the clearing states add to the score timer and move the board, so intro and
				// outro time is never scored.
				m_levelTimer			+= Time.deltaTime;

				m_ball.targetX			= InputManager.instance.GetLookTarget();
				Debug.DrawRay( new Vector3( m_ball.targetX, 0, 0), Vector3.up, Color.red);

				m_board.UpdateMoving();
			}
			break;
		}
	}

	private void SetState(State state)
	{
		m_state						= state;
		// Resetting the timer here gives every duration check in Update a fresh start for the new
		// state.
		m_timer						= 0;

		switch(m_state)
		{
			case State.CLEARING_DIAMONDS:
			{
				// The sound plays only when something is subscribed to OnDiamondsExposed.
				if(OnDiamondsExposed != null)
				{
					SoundEffectManager.Instance.Play("gem-enable");
					OnDiamondsExposed(this);
				}
			}
			break;

			case State.OUTRO_WIN:
			{
				m_ball.StopBall();
				m_board.Outro();
				SoundEffectManager.Instance.Play("end-sequence");

				// The effect is turned 90 degrees about Y from the main camera's current yaw.
				var rotation = Quaternion.Euler( 0, Camera.main.transform.eulerAngles.y + 90, 0);
				VisualEffectManager.Instance.Play( "end-sequence", Camera.main.transform.position, rotation, null, true);
			}
			break;

			case State.LEVEL_WON:
			{
				ProfileLevels.Stats stats	= Profile.Instance.levels.GetStats( m_levelDefinition.worldId, m_levelDefinition.id);
				// Keeps the smaller of the stored score and this run. For example, stored 42.5 and
				// run 38.1 saves 38.1, and with no stats the run time is saved as is.
				float bestTime				= stats != null ? (stats.score < m_levelTimer ? stats.score : m_levelTimer) : m_levelTimer;

				m_levelDefinition.unlocked	= true;
				// The in-memory definition takes this run's time, while the profile receives the
				// best time computed above.
				m_levelDefinition.score		= m_levelTimer;
				m_levelDefinition.complete	= true;
				
				Profile.Instance.levels.SetStats( m_levelDefinition.worldId, m_levelDefinition.id, true, true, 0, bestTime);
				// The next level in list order is unlocked along with its world and gets a profile
				// entry marked incomplete. After the last level, GetLevelByIndex returns null and
				// this step is skipped.
				LevelDefinition next		= LevelManager.instance.GetLevelByIndex(m_levelDefinition.levelIndex + 1);
				if( next != null && !next.unlocked)
				{
					next.unlocked			= true;
					next.world.unlocked		= true;
					Profile.Instance.levels.SetStats( next.worldId, next.id, true, false , 0, 999.99f);
				}

				// Saved once, after both SetStats calls, so one write covers this level and the
				// unlocked next one.
				Profile.Instance.Save();

				if(OnLevelWon != null)
				{
					OnLevelWon(this);
				}
			}
			break;

			case State.LEVEL_LOST:
			{
				if(OnLevelLost != null)
				{
					OnLevelLost(this);
				}
			}
			break;
		}
	}
}
