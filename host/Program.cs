using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The program: plays the engine's part (loads scenes, runs frames, delivers the headset, key and
/// contact input) and reads typed commands. It holds no game logic.
/// </summary>
public class GameHost
{
	private const float FRAME = 1f / 60f;

	private static readonly Dictionary<Board.TileType, char> TILE_CHARS = new Dictionary<Board.TileType, char>
	{
		{ Board.TileType.EMPTY, '.' }, { Board.TileType.PLAYER_START, 'X' }, { Board.TileType.WALL, 'W' },
		{ Board.TileType.KILLER, '~' }, { Board.TileType.DIAMOND, 'O' }, { Board.TileType.PUSHABLE, 'P' },
		{ Board.TileType.RESET_COLOR, 'C' }, { Board.TileType.BRUSH_RED, 'R' }, { Board.TileType.BRUSH_GREEN, 'G' },
		{ Board.TileType.BRUSH_BLUE, 'B' }, { Board.TileType.BRUSH_YELLOW, 'Y' }, { Board.TileType.COLOR_RED, 'r' },
		{ Board.TileType.COLOR_GREEN, 'g' }, { Board.TileType.COLOR_BLUE, 'b' }, { Board.TileType.COLOR_YELLOW, 'y' },
		{ Board.TileType.MOVING_WALL, 'W' }, { Board.TileType.MOVING_KILLER, '~' }, { Board.TileType.MOVING_DIAMOND, 'O' },
		{ Board.TileType.MOVING_RESET_COLOR, 'C' }, { Board.TileType.MOVING_BRUSH_RED, 'R' }, { Board.TileType.MOVING_BRUSH_GREEN, 'G' },
		{ Board.TileType.MOVING_BRUSH_BLUE, 'B' }, { Board.TileType.MOVING_BRUSH_YELLOW, 'Y' }, { Board.TileType.MOVING_COLOR_RED, 'r' },
		{ Board.TileType.MOVING_COLOR_GREEN, 'g' }, { Board.TileType.MOVING_COLOR_BLUE, 'b' }, { Board.TileType.MOVING_COLOR_YELLOW, 'y' },
	};

	private readonly TextWriter m_out;

	public GameHost(TextWriter output) { m_out = output; }

	public bool quit { get { return Player.hasQuit; } }

	/// <summary>Registers the layouts, then loads the first scene with the given data folder.</summary>
	public void Start(string scene, string dataDir)
	{
		Player.Reset();
		Player.dataPath = dataDir;
		Cardboard.headRotation = Quaternion.identity;
		foreach (KeyValuePair<string, Action> s in Layout.Scenes) Player.RegisterScene(s.Key, s.Value);
		foreach (KeyValuePair<string, Func<GameObject>> p in Layout.Prefabs) Player.RegisterPrefab(p.Key, p.Value);
		Player.LoadScene(scene);
		Player.Step(FRAME);
	}

	/// <summary>Runs one command line.</summary>
	public void Run(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		switch (words[0])
		{
			case "wait":
				for (int i = Mathf.RoundToInt(Number(words, 1, 0) / FRAME); i > 0 && !quit; i--) Player.Step(FRAME);
				break;
			case "look":
				Cardboard.headRotation = Quaternion.Euler(-Number(words, 2, 0), Number(words, 1, 0), 0);
				Player.Step(FRAME);
				break;
			case "gaze":
				Gaze(string.Join(" ", words, 1, words.Length - 1));
				break;
			case "trigger":
				Cardboard.PullTrigger();
				Player.Step(FRAME);
				break;
			case "key":
				if (words.Length > 1 && words[1] == "escape") Player.PressKey(KeyCode.Escape);
				Player.Step(FRAME);
				break;
			case "hit":
				Hit((int)Number(words, 1, 0), (int)Number(words, 2, 0), words.Length > 3 ? words[3] : "below");
				break;
			case "show":
				m_out.Write(Show());
				break;
			case "quit":
				Player.Quit();
				break;
			default:
				m_out.WriteLine("unknown command: " + line);
				break;
		}
	}

	private static float Number(string[] words, int index, float fallback)
	{
		return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
	}

	/// <summary>The head turns toward the active object of that name that a gaze can hit.</summary>
	private void Gaze(string name)
	{
		CardboardHead head = UnityEngine.Object.FindObjectOfType<CardboardHead>();
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			if (c.name != name || !c.enabled || head == null) continue;
			Vector3 euler = Quaternion.LookRotation(c.bounds.center - head.transform.position).eulerAngles;
			Cardboard.headRotation = Quaternion.Euler(euler.x, euler.y, 0);
			Player.Step(FRAME);
			return;
		}
		m_out.WriteLine("nothing to gaze at named " + name);
	}

	/// <summary>The ball touches the block at that board cell from that side: it is put beside the
	/// block and gets its collision message, with the contact point and normal.</summary>
	private void Hit(int column, int row, string side)
	{
		Board board = UnityEngine.Object.FindObjectOfType<Board>();
		Ball ball = UnityEngine.Object.FindObjectOfType<Ball>();
		if (board == null || ball == null || !board.IsValidIndex(column, row))
		{
			m_out.WriteLine("no ball or no such cell");
			return;
		}
		Vector3 cell = board.transform.TransformPoint(board.GetTilePosition(column, row));
		Collider2D block = Physics2D.OverlapPoint(cell);
		if (block == null)
		{
			m_out.WriteLine(string.Format("nothing at {0} {1}", column, row));
			return;
		}
		Collider2D ballCollider = ball.GetComponent<Collider2D>();
		Bounds bounds = block.bounds;
		Vector2 normal = side == "above" ? Vector2.up : side == "left" ? -Vector2.right : side == "right" ? Vector2.right : -Vector2.up;
		Vector2 contact = (Vector2)bounds.center + new Vector2(normal.x * bounds.extents.x, normal.y * bounds.extents.y);
		ball.transform.position = contact + normal * ballCollider.bounds.extents.y;
		ContactPoint2D point = new ContactPoint2D { point = contact, normal = normal, collider = block, otherCollider = ballCollider };
		ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = block, otherCollider = ballCollider, contacts = new[] { point } });
		Player.Step(FRAME);
	}

	public string Show()
	{
		StringBuilder s = new StringBuilder();
		foreach (var draw in GUI.drawn)
		{
			s.AppendLine(string.Format(CultureInfo.InvariantCulture, "texture {0} {1} alpha {2:0.00}", string.IsNullOrEmpty(draw.texture.name) ? "(backdrop)" : draw.texture.name, draw.rect, draw.color.a));
		}
		MenuManager menu = MenuManager.Instance;
		MenuScreen screen = menu != null ? menu.GetCurrentScreen() : null;
		if (screen != null)
		{
			UIPanel panel = screen.GetComponent<UIPanel>();
			s.AppendLine(string.Format(CultureInfo.InvariantCulture, "screen {0} alpha {1:0.00}", screen.name, panel.alpha));
			foreach (UILabel label in screen.GetComponentsInChildren<UILabel>())
			{
				if (Alpha(label.transform) > 0 && !string.IsNullOrEmpty(label.text)) s.AppendLine(string.Format("label {0}: {1}", label.name, label.text.Replace("\n", "\\n")));
			}
		}
		foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
		{
			if (button.isEnabled) s.AppendLine("button " + button.name + (button.hovered ? " (hovered)" : ""));
		}
		Level level = Level.instance;
		Board board = UnityEngine.Object.FindObjectOfType<Board>();
		if (level != null && level.ball != null && board != null && board.height > 0)
		{
			s.AppendLine("board");
			for (int row = 0; row < board.height; row++)
			{
				StringBuilder line = new StringBuilder("  ");
				for (int column = 0; column < board.width; column++) line.Append(TILE_CHARS[board.tiles[row, column]]);
				s.AppendLine(line.ToString());
			}
			s.AppendLine(string.Format(CultureInfo.InvariantCulture, "ball {0} at {1} time {2:0.00} best {3:0.00}", level.ball.color, level.ball.transform.position, level.time, level.bestTime));
		}
		foreach (AudioSource audio in UnityEngine.Object.FindObjectsOfType<AudioSource>())
		{
			if (audio.isPlaying) s.AppendLine(string.Format(CultureInfo.InvariantCulture, "audio {0} volume {1:0.00}", audio.clip.name, audio.volume));
		}
		foreach (VisualEffect effect in UnityEngine.Object.FindObjectsOfType<VisualEffect>())
		{
			if (!effect.ready) s.AppendLine("effect " + effect.name);
		}
		return s.ToString();
	}

	/// <summary>What the UI toolkit would draw: the product of the widget and panel alphas above.</summary>
	private static float Alpha(Transform t)
	{
		float alpha = 1f;
		for (; t != null; t = t.parent)
		{
			UIWidget widget = t.GetComponent<UIWidget>();
			UIPanel panel = t.GetComponent<UIPanel>();
			alpha *= (widget != null ? widget.alpha : 1f) * (panel != null ? panel.alpha : 1f);
		}
		return alpha;
	}

	public static int Main(string[] args)
	{
		string scene = "Loading", data = Directory.GetCurrentDirectory();
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--scene") scene = args[++i];
			else if (args[i] == "--data") data = args[++i];
		}
		Directory.CreateDirectory(data);
		GameHost host = new GameHost(Console.Out);
		host.Start(scene, data);
		string line;
		while (!host.quit && (line = Console.ReadLine()) != null) host.Run(line);
		Player.Quit();
		return 0;
	}
}
