/*
 * Plays whole levels through the host with scripted commands and reads the results from Show(),
 * the log and the profile. StartWith writes a profile whose levels entry unlocks the given levels,
 * then starts. BoardRows cuts the text board out of Show(), one string per row, with a character
 * per tile. The tests cover level start, steering, contacts, pushing and moving blocks, losing,
 * winning, leaving and profile persistence.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : HostTest
{
	private Ball ball { get { return Level.instance.ball; } }

	/// <summary>The main menu with the first world's levels up to the given one unlocked.</summary>
	private void StartWith(string levels)
	{
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta]profile:1|firstRun:0|menutut:0\n[levels]" + levels + "\n");
		Start();
	}

	private string[] BoardRows()
	{
		string shown = Show();
		// Takes the lines after the one reading board for as long as they start with two spaces,
		// and trims them.
		return shown.Split('\n').SkipWhile(l => l != "board").Skip(1).TakeWhile(l => l.StartsWith("  ")).Select(l => l.Trim()).ToArray();
	}

	[Fact]
	public void ALevelStartsWithItsBoardBallHudBackgroundAndMusic()
	{
		Start();
		// Reaches the level through the menus by gaze and trigger rather than PlayLevel, with a
		// wait for each screen change.
		Run("wait 0.6", "gaze _world-crystal", "trigger", "wait 0.6", "gaze _level-1-1", "trigger", "wait 1.2");
		Assert.Equal("HUD", currentScreen);
		Assert.Contains("label LabelIntroOSF: LEVEL 1", Show());
		Assert.Equal(new[] { "WWWWWWWWWW", "W..rr..O.W", "W........W", "W.R......W", "W...X....W", "W~~~~~~~~W" }, BoardRows());
		Assert.Equal(Block.BlockColor.LightBlue, ball.color);
		// The ball starts light blue at column 4, x = 4 × 2.85, at height 2.
		Assert.Equal(new Vector3(4 * 2.85f, 2f, 0f), ball.transform.position);
		Assert.True(GameObject.FindObjectOfType<BackgroundManager>().transform.Find("Cave").gameObject.activeSelf);
		Assert.False(GameObject.FindObjectOfType<BackgroundManager>().transform.Find("Menu").gameObject.activeSelf);
		Run("wait 2.5");
		Assert.Contains("label LabelIntroTutorial: Turn your head to steer the ball.\\nBreak the blocks", Show());
		Assert.Contains("audio Level volume 1.00", Show());
		// Nine seconds later the time scale is 1 and the timer reads 001, against a best of 999.
		Run("wait 9");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("label LabelCurrentTimeSeconds: 001", Show());
		Assert.Contains("label LabelBestScoreSeconds: 999", Show());
	}

	[Fact]
	public void TurningTheHeadSteersTheBallAlongTheBentBoard()
	{
		StartWith("");
		PlayLevel("crystal", "1-1");
		// Looking 60° sets the ball's target x to 19, and looking -60° sets it to 9.5; the ball
		// moves toward each target within the wait.
		Run("look 60", "wait 1.5");
		Assert.Equal(19f, ball.targetX, 3);
		Assert.True(ball.transform.position.x > 15f);
		Run("look -60", "wait 2");
		Assert.Equal(9.5f, ball.targetX, 3);
		Assert.True(ball.transform.position.x < 13f);
	}

	[Fact]
	public void ContactsHitWallsBreakTheBallsColourRecolourAndReset()
	{
		// The levels entry unlocks level 1-2 of the crystal world.
		StartWith("crystal:1-2:1:0:0:999.99|");
		PlayLevel("crystal", "1-2");
		// A wall hit leaves the top row as it was and plays the hit sound; hitting the block at
		// column 2, row 1 turns it to g.
		Run("hit 0 0");
		Assert.Equal("WWWWWWWWWW", BoardRows()[0]);
		Assert.Contains("audio Hit", Show());
		Run("hit 2 1");
		Assert.Equal('g', BoardRows()[1][2]);
		// Touching column 2, row 3 from above paints the ball green. The green ball then breaks
		// the g block and turns column 3 to y, and column 3, row 4 hit from the left resets the
		// ball to light blue.
		Run("hit 2 3 above");
		Assert.Equal(Block.BlockColor.Green, ball.color);
		Run("hit 2 1", "hit 3 1");
		Assert.StartsWith("W..y", BoardRows()[1]);
		Run("hit 3 4 left");
		Assert.Equal(Block.BlockColor.LightBlue, ball.color);
	}

	[Fact]
	public void APushableBlockMovesOneTileAwayFromTheBallOnEachSide()
	{
		StartWith("crystal:1-2:1:0:0:999.99|");
		PlayLevel("crystal", "1-2");
		// Each hit moves the block one tile away from the side touched: from below to row 2, from
		// above back to row 3, from the left to column 6 and from the right back to column 5. It
		// ends exactly on its tile position.
		Run("hit 5 3 below", "wait 1");
		Assert.Equal('P', BoardRows()[2][5]);
		Run("hit 5 2 above", "wait 1");
		Assert.Equal('P', BoardRows()[3][5]);
		Run("hit 5 3 left", "wait 1");
		Assert.Equal('P', BoardRows()[3][6]);
		Run("hit 6 3 right", "wait 1");
		Assert.Equal('P', BoardRows()[3][5]);
		Assert.Equal(GameObject.FindObjectOfType<Board>().GetTilePosition(5, 3), GameObject.FindObjectOfType<PushableBlock>().transform.localPosition);
	}

	[Fact]
	public void MovingBlocksFollowTheirWaypoints()
	{
		// The waypoint data must load the same under a culture with decimal commas.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		StartWith("crystal:1-2:1:0:0:999.99|");
		PlayLevel("crystal", "1-2");
		Board board = GameObject.FindObjectOfType<Board>();
		string path = "";
		// Records the column of b in row 1 each frame, adding a digit only when it changes, so
		// 78767 is a move out and back along the row.
		for (int frame = 0; frame < 300; frame++)
		{
			char column = (char)('0' + BoardRows()[1].IndexOf('b'));
			if (path.Length == 0 || path[path.Length - 1] != column) path += column;
			Player.Step();
		}
		Assert.Contains("78767", path);
		int last = BoardRows()[1].IndexOf('b');
		// Waits for the next move to start, then lets it finish before comparing the block with
		// its tile position.
		for (int frame = 0; frame < 120 && BoardRows()[1].IndexOf('b') == last; frame++) Player.Step();
		Run("wait 0.6");
		Assert.Equal(board.GetTilePosition(BoardRows()[1].IndexOf('b'), 1), GameObject.FindObjectOfType<MovingBlock>().transform.localPosition);

		// A block whose next cell holds a moving block that stays put waits behind it.
		Board row = new GameObject("Row").AddComponent<Board>();
		Board.MoveProperties[,] moves = new Board.MoveProperties[1, 3];
		// The red block's waypoint is the blue block's cell and the blue block's waypoint is the
		// wall, so blue stays and red must wait; one UpdateMoving leaves the row unchanged.
		moves[0, 0] = new Board.MoveProperties { delay = 1, duration = 0.5f, initialWait = true, wayPoints = new List<Vector2> { new Vector2(1, 0) } };
		moves[0, 1] = new Board.MoveProperties { delay = 1, duration = 0.5f, initialWait = true, wayPoints = new List<Vector2> { new Vector2(2, 0) } };
		row.Create(new[,] { { Board.TileType.MOVING_COLOR_RED, Board.TileType.MOVING_COLOR_BLUE, Board.TileType.WALL } }, moves);
		row.UpdateMoving();
		Assert.Equal(new[] { Board.TileType.MOVING_COLOR_RED, Board.TileType.MOVING_COLOR_BLUE, Board.TileType.WALL }, row.tiles.Cast<Board.TileType>());
	}

	[Fact]
	public void AKillerKillsTheBallAndTheSameLevelRestarts()
	{
		StartWith("");
		PlayLevel("crystal", "1-1");
		// After column 3, row 1, the killer at column 4, row 5 ends the run. Within 2.2 s the LOST
		// result is logged, the level starts a second time, and the board and ball are back as
		// they began.
		Run("hit 3 1", "hit 4 5", "wait 2.2");
		Assert.Contains("result=LOST", m_output.ToString());
		Assert.Equal(2, m_output.ToString().Split("level-start level-id=1-1").Length - 1);
		Assert.Equal("W..rr..O.W", BoardRows()[1]);
		Assert.Equal(Block.BlockColor.LightBlue, ball.color);
	}

	[Fact]
	public void ClearingTheColoursExposesTheDiamondsAndBreakingTheLastWins()
	{
		StartWith("");
		PlayLevel("crystal", "1-1");
		Renderer glass = GameObject.FindObjectsOfType<DiamondToggleState>()[0].transform.Find("Diamond_Glass").GetComponent<Renderer>();
		Assert.Equal("DiamondInactive", glass.sharedMaterial.name);
		// Clearing the coloured blocks turns column 7, row 1 into the diamond O. Breaking column
		// 4, row 1 plays the gem sound and switches the diamond glass to active.
		Run("hit 2 3", "hit 7 1", "hit 3 1");
		Assert.Equal('O', BoardRows()[1][7]);
		Run("hit 4 1");
		Assert.Contains("audio Gem", Show());
		Assert.Equal("DiamondActive", glass.sharedMaterial.name);
		// Breaking the last diamond with the head turned 60° plays the end sound and an end effect
		// yawed 150°, and moves the exit blocks off scale one.
		Run("look 60", "hit 7 1", "wait 1.5");
		Assert.Contains("audio End", Show());
		Assert.Contains("effect Prefabs/Effects/EndSequence", Show());
		Assert.Equal(150f, GameObject.FindObjectsOfType<VisualEffect>().Single(e => e.name == "Prefabs/Effects/EndSequence").transform.eulerAngles.y, 2);
		Transform wall = GameObject.FindObjectsOfType<BlockExitEffect>()[0].transform;
		Assert.NotEqual(Vector3.one, wall.localScale);
		Run("wait 4");
		// The win is saved with 1-1 complete and 1-2 unlocked, logged as WON, and level 2 follows.
		Assert.Contains("crystal:1-1:1:1:0:", profile);
		Assert.Contains("crystal:1-2:1:0:0:999.99", profile);
		Assert.Contains("result=WON", m_output.ToString());
		Assert.Contains("label LabelIntroOSF: LEVEL 2", Show());
	}

	[Fact]
	public void DiamondsNeedAColouredBallAndTheLastLevelEndsInTheMenu()
	{
		StartWith("ember:2-1:1:0:0:999.99|");
		PlayLevel("ember", "2-1");
		// Hits with the light blue ball leave the diamond at column 7, row 5 standing. Once the
		// ball is coloured at column 2, row 3, the diamond breaks, and as this is the last level
		// the win ends in MainScreen with CompleteLabel shown.
		Run("hit 2 3", "hit 2 1", "hit 3 1", "hit 6 3", "hit 6 1", "hit 7 1", "hit 3 4");
		Assert.Equal(Block.BlockColor.LightBlue, ball.color);
		Run("hit 7 5");
		Assert.Equal('O', BoardRows()[5][7]);
		Run("hit 2 3", "hit 7 5", "wait 6");
		Assert.Equal("MainScreen", currentScreen);
		Assert.Contains("label CompleteLabel", Show());
		Assert.True(LevelManager.instance.GetLastLevel().complete);
	}

	[Fact]
	public void LeavingALevelReturnsToTheMenuWithItsNewTimes()
	{
		StartWith("");
		PlayLevel("crystal", "1-1");
		// Escape in the level that follows the win goes back to MainScreen and logs ABORTED. The
		// world screen then shows the new time and a button for 1-2.
		Run("hit 2 3", "hit 3 1", "hit 4 1", "hit 7 1", "wait 6", "key escape", "wait 1");
		Assert.Equal("MainScreen", currentScreen);
		Assert.Contains("result=ABORTED", m_output.ToString());
		Run("gaze _world-crystal", "trigger", "wait 0.6");
		string menu = Show();
		Assert.Contains("label LabelTimeSeconds: 000", menu);
		Assert.Contains("button _level-1-2", menu);

		PlayLevel("crystal", "1-2");
		// The back button leaves a level the same way.
		Run("gaze BackButton", "trigger", "wait 1");
		Assert.Equal("MainScreen", currentScreen);
	}

	[Fact]
	public void TheProfileKeepsProgressAcrossStartsAndAnUnreadableOneGivesDefaults()
	{
		StartWith("");
		PlayLevel("crystal", "1-1");
		// The quit command ends the session. The profile is saved under a German culture and read
		// back under an Arabic one, so the stored values must not depend on culture.
		Run("hit 2 3", "hit 3 1", "hit 4 1", "hit 7 1", "wait 6", "quit");
		float best = Profile.Instance.levels.GetStats("crystal", "1-1").score;
		Profile.Instance.settings.musicVolume = 0.4f;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Profile.Instance.Save();

		CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
		Start();
		// Score, unlocks, completion and music volume survive the restart; menutut:0 keeps the
		// menu tutorial off, and sessions counts both starts.
		Assert.Equal(best, Profile.Instance.levels.GetStats("crystal", "1-1").score);
		Assert.True(LevelManager.instance.GetLevelById("1-2").unlocked);
		Assert.True(LevelManager.instance.GetLevelById("1-1").complete);
		Assert.Equal(0.4f, Profile.Instance.settings.musicVolume);
		Assert.False(Profile.Instance.meta.menuTutorial);
		Assert.Equal(2, Profile.Instance.meta.sessions);

		// A profile cut off inside its first header is replaced by defaults: first run, zero
		// sessions, en_US, full volumes and level 1-2 locked.
		File.WriteAllText(Path.Combine(m_dataDir, "profile.dat"), "[meta\n");
		Start();
		Assert.Contains("[meta]profile:1|firstRun:1|sessions:0|language:en_US|", profile);
		Assert.Contains("[settings]music:1.0|effects:1.0", profile);
		Assert.False(LevelManager.instance.GetLevelById("1-2").unlocked);
	}
}
