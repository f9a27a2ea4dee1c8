/*
 * Exercises the sprite animation components on meshes the tests build themselves. A 2x2 grid sheet
 * covers playback order, callbacks, reversal, queueing and the XML round trip, and a Starling
 * atlas covers importing sequences, frames and pivots and the UVs and quad size that result. Frame
 * reads the shown cell back from the mesh UVs, and Frames advances 0.1 seconds per step, one frame
 * at 10 fps, so each digit of an expected string is one frame.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SpriteAnimationTests : WorldTest
{
	private static SpriteAnimation.Sequence Sequence(string id, int start, int end, SpriteAnimation.Sequence.Mode mode, int trigger = -1)
	{
		return new SpriteAnimation.Sequence { id = id, start = start, end = end, mode = mode, trigger = trigger };
	}

	/// <summary>A 2x2 sheet at 10 frames a second, its fields set before the engine awakes it.</summary>
	private static GridSpriteAnimation Grid(out Mesh mesh)
	{
		GameObject go = new GameObject("Sprite");
		go.SetActive(false);
		// Four vertices give the quad whose UVs Frame later reads back.
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
		go.AddComponent<MeshRenderer>();
		GridSpriteAnimation grid = go.AddComponent<GridSpriteAnimation>();
		grid.m_fps = 10;
		grid.m_sheet = new GridSpriteAnimation.Sheet { rows = 2, columns = 2 };
		grid.m_animSequences = new[]
		{
			Sequence("once", 0, 3, SpriteAnimation.Sequence.Mode.CLAMPED, 2),
			Sequence("loop", 0, 1, SpriteAnimation.Sequence.Mode.LOOPING),
			Sequence("bounce", 0, 2, SpriteAnimation.Sequence.Mode.PING_PONG),
		};
		go.SetActive(true);
		mesh = go.GetComponent<MeshFilter>().mesh;
		return grid;
	}

	/// <summary>The cell the mesh shows, read back from its first UV.</summary>
	private static int Frame(Mesh mesh)
	{
		Vector2 uv = mesh.uv[0];
		// Each cell is half the sheet in each direction. The column is uv.x / 0.5 and the row
		// counts down from the top, so UV (0.5, 0) is column 1, row 1, cell 1 + 2 = 3.
		return Mathf.RoundToInt(uv.x / 0.5f) + 2 * Mathf.RoundToInt((0.5f - uv.y) / 0.5f);
	}

	private static string Frames(Mesh mesh, int count)
	{
		// The first digit is the frame shown now, before any time passes, so count digits take
		// count - 1 steps.
		string frames = "" + Frame(mesh);
		for (int i = 1; i < count; i++)
		{
			Frames(0.1f);
			frames += Frame(mesh);
		}
		return frames;
	}

	[Fact]
	public void GridSequencesClampLoopPingPongReverseAndQueue()
	{
		GridSpriteAnimation grid = Grid(out Mesh mesh);
		List<string> calls = new List<string>();
		grid.sequenceOverCallback = (a, id) => calls.Add("over " + id);
		grid.triggerCallback = (a, id) => calls.Add("trigger " + id);

		grid.Play("once");
		Assert.Equal("0123", Frames(mesh, 4));
		// One more step past the last frame stops the clamped sequence, and the trigger set on
		// frame 2 has fired before the over callback.
		Frames(0.1f);
		Assert.False(grid.playing);
		Assert.Equal(new[] { "trigger once", "over once" }, calls);

		grid.Play("loop");
		Assert.Equal("01010", Frames(mesh, 5));
		grid.Play("bounce");
		// Ping-pong with end 2 walks 0, 1, 2 and back down and up again without repeating the
		// turning frames.
		Assert.Equal("0121012", Frames(mesh, 7));
		grid.PlayReversed("once");
		Assert.Equal("3210", Frames(mesh, 4));
		grid.PlayReversed("once");
		grid.PlayQueued("loop");
		// The queued loop starts only once the reversed sequence has ended, giving 3210 then 010.
		Assert.Equal("3210010", Frames(mesh, 7));

		grid.Play("once");
		grid.PlayQueued("loop");
		// Queued after a forward run, the loop follows 0123 directly, and currentSequenceID then
		// reports loop.
		Assert.Equal("012301", Frames(mesh, 6));
		Assert.Equal("loop", grid.currentSequenceID);
		grid.Stop();
		Assert.False(grid.playing);
		// Start 0 to end 3 at 10 fps gives (3 - 0) / 10 = 0.3 seconds.
		Assert.Equal(0.3f, grid.GetSequenceDuration("once"), 3);
	}

	[Fact]
	public void GridSequencesGoToXmlAndBack()
	{
		GridSpriteAnimation grid = Grid(out Mesh mesh);
		string file = Path.Combine(m_dataDir, "grid.xml");
		grid.ToXML(file);
		GridSpriteAnimation copy = Grid(out mesh);
		// Emptying the copy's sequences means that the three compared afterwards can only come
		// from the file.
		copy.m_animSequences = new SpriteAnimation.Sequence[0];
		copy.FromXML(file);
		Assert.Equal(3, copy.m_animSequences.Length);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(grid.m_animSequences[i].id, copy.m_animSequences[i].id);
			Assert.Equal(grid.m_animSequences[i].end, copy.m_animSequences[i].end);
			Assert.Equal(grid.m_animSequences[i].mode, copy.m_animSequences[i].mode);
		}
	}

	[Fact]
	public void StarlingImportsAnAtlasIntoSequencesAndFrames()
	{
		string atlas = Path.Combine(m_dataDir, "atlas.xml");
		// The part between @ and the space names the sequence, and sequences keep their order of
		// first appearance; run has two frames, so its end is 1.
		File.WriteAllText(atlas, "<TextureAtlas>" +
			"<SubTexture name='hero@run 0001' x='0' y='0' width='256' height='256'/>" +
			"<SubTexture name='hero@run 0002' x='256' y='0' width='256' height='256'/>" +
			"<SubTexture name='hero@jump 0001' x='0' y='256' width='512' height='256' pivotX='64' pivotY='128'/>" +
			"</TextureAtlas>");
		GameObject go = new GameObject("Starling");
		go.SetActive(false);
		StarlingSpriteAnimation starling = go.AddComponent<StarlingSpriteAnimation>();
		starling.m_animSequences = new StarlingSpriteAnimation.StarlingSequence[0];
		starling.FromXML(atlas);
		Assert.Equal(new[] { "run", "jump" }, System.Array.ConvertAll(starling.m_animSequences, s => s.id));
		Assert.Equal(1, starling.m_animSequences[0].end);
		// Pixel values are divided by 2048, so the pivot (64, 128) becomes (0.03125, 0.0625). The
		// second frame, at x 256 and width 256, becomes a rect 0.125 wide starting at x 0.125,
		// with y flipped to 1 - 0.125.
		Assert.Equal(new Vector2(64f / 2048, 128f / 2048), starling.m_animSequences[1].pivotPoint);
		Assert.Equal(new Rect(0.125f, 1 - 0.125f, 0.125f, 0.125f), starling.m_frames[1]);

		go.SetActive(true);
		starling.Play("jump");
		Mesh mesh = go.transform.Find("Renderer").GetComponent<MeshFilter>().sharedMesh;
		// The jump frame sits at y 256 with height 256, so the first UV is (0, 1 - 0.25), and its
		// 512-wide frame makes the quad 2 units across.
		Assert.Equal(new Vector2(0, 1 - 0.25f), mesh.uv[0]);
		Assert.Equal(2f, mesh.vertices[1].x - mesh.vertices[0].x, 3);
	}
}
