/*
 * Checks the Utils helpers on small scenes built inside each test. The cases cover name lookups in
 * a hierarchy (including inactive objects and lower-case names), binding components and objects by
 * name, point-in-collider and ray-plane tests, shuffles, hex colours, collision sides and
 * screenshots saved as PNG files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilsTests : WorldTest
{
	[Fact]
	public void FindsAndBindsInAHierarchy()
	{
		GameObject root = new GameObject("Root");
		GameObject child = new GameObject("Child");
		child.transform.parent = root.transform;
		GameObject deep = new GameObject("Deep");
		deep.transform.parent = child.transform;
		deep.SetActive(false);
		deep.AddComponent<Spinner>();

		// The search includes the root itself. With the extra true argument the lower-case name
		// still finds the inactive Deep, while FindGameObject without it returns null.
		Assert.Same(root.transform, Utils.FindTransform(root.transform, "Root"));
		Assert.Same(deep.transform, Utils.FindTransform(root.transform, "deep", true));
		Assert.Null(Utils.FindGameObject(root.transform, "deep"));
		Assert.Single(Utils.FindGameObjects(root.transform, "Root"));
		// A null root gives null rather than an empty result.
		Assert.Null(Utils.FindGameObjects(null, "Root"));
		Spinner spinner = null;
		// The named descendant is bound even though it is inactive.
		Utils.BindComponent(ref spinner, "Deep", root.transform);
		Assert.Same(deep.GetComponent<Spinner>(), spinner);
		GameObject bound = null;
		Utils.BindGameObject(ref bound, "Child", root.transform);
		Assert.Same(child, bound);
		Transform found = null;
		Binding.BindComponent(root.transform, ref found, "Deep");
		Assert.Same(deep.transform, found);
	}

	[Fact]
	public void TestsPointsInCollidersAndMeetsRaysWithPlanes()
	{
		BoxCollider box = new GameObject("Box").AddComponent<BoxCollider>();
		box.size = new Vector3(2, 2, 2);
		Assert.True(Utils.IsPointInCollider(new Vector3(0.5f, 0, 0), box));
		Assert.False(Utils.IsPointInCollider(new Vector3(3, 0, 0), box));

		// A ray pointing straight down from (1, 5, 0) meets the ground plane at (1, 0, 0). A ray
		// parallel to the plane misses, and the out point is left at zero.
		Assert.True(Utils.GetRayPlaneIntersection(new Ray(new Vector3(1, 5, 0), new Vector3(0, -1, 0)), new Plane(Vector3.up, Vector3.zero), out Vector3 point));
		Near(new Vector3(1, 0, 0), point);
		Assert.False(Utils.GetRayPlaneIntersection(new Ray(new Vector3(1, 5, 0), Vector3.right), new Plane(Vector3.up, Vector3.zero), out point));
		Assert.Equal(Vector3.zero, point);
	}

	[Fact]
	public void ShufflesKeepEveryElement()
	{
		int[] array = Enumerable.Range(0, 20).ToArray();
		Utils.ShuffleArray(ref array);
		Assert.Equal(Enumerable.Range(0, 20), array.OrderBy(i => i));
		// With 20 elements the shuffle is expected to change the order, while sorting must still
		// give back 0 to 19.
		Assert.NotEqual(Enumerable.Range(0, 20), array);
		List<int> list = Enumerable.Range(0, 20).ToList();
		Utils.ShuffleList(ref list);
		Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(i => i));
		Assert.NotEqual(Enumerable.Range(0, 20), list);
	}

	[Fact]
	public void TurnsColoursToHexAndFindsTheCollisionSide()
	{
		// Alpha is dropped, so 255, 128, 0 gives FF, 80, 00.
		Assert.Equal("FF8000", Utils.ColorToHex(new Color32(255, 128, 0, 7)));
		CircleCollider2D ball = new GameObject("Ball").AddComponent<CircleCollider2D>();
		Collision2D collision = new Collision2D { contacts = new[] { new ContactPoint2D { point = new Vector2(0.1f, 0.5f) } } };
		// Without the flag the raw contact point comes back. With it the point snaps to its larger
		// axis, so (0.1, 0.5) gives (0, 1) and (-0.5, 0.1) gives (-1, 0).
		Assert.Equal(new Vector2(0.1f, 0.5f), Utils.FindCollisionSide(ball, collision));
		Assert.Equal(new Vector2(0, 1), Utils.FindCollisionSide(ball, collision, true));
		collision.contacts[0].point = new Vector2(-0.5f, 0.1f);
		Assert.Equal(new Vector2(-1, 0), Utils.FindCollisionSide(ball, collision, true));
	}

	[Fact]
	public void TakesAScreenshotToAPngFile()
	{
		new GameObject("Camera").AddComponent<Camera>();
		Camera mirror = new GameObject("Mirror").AddComponent<Camera>();
		RenderTexture target = mirror.targetTexture = new RenderTexture(8, 8, 24);
		string file = Path.Combine(m_dataDir, "shot.png");
		Utils.TakeScreenshot(64, 32, file);
		// The mirror camera must hold the same render texture after the shot as before it.
		Assert.Same(target, mirror.targetTexture);
		byte[] png = File.ReadAllBytes(file);
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
		// By the PNG layout, bytes 19 and 23 are the low bytes of the header width and height, so
		// the file is 64 by 32 as requested, not 8 by 8.
		Assert.Equal(64, png[19]);
		Assert.Equal(32, png[23]);
	}
}
