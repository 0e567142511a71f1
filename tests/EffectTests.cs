/*
 * Tests the game's effect scripts on top of the stub engine. Each test builds a small scene with
 * Make, Add, Text and Cam, and sets private fields through Engine.Set. Most then step the game
 * with Engine.Frame or Engine.Run and drive input with Engine.Mouse or Engine.Press. The checks
 * read transforms, colours, material properties, mesh vertices or locale selection, with Near
 * allowing for float error.
 */
using System;
using System.Linq;
using _Project.Scripts.AuthorSphere;
using _Project.Scripts.Common;
using _Project.Scripts.Managers;
using _Project.Scripts.Render;
using SpriteShadersUltimate;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

public class EffectTests : World
{
	// An object named "U" is UI: it gets a RectTransform.
	static GameObject Make(string name, float x = 0, float y = 0)
	{
		var g = new GameObject(name, name == "U" ? new[] { typeof(RectTransform) } : new Type[0]);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static T Add<T>(GameObject g, params object[] fields) where T : Component
	{
		var c = g.AddComponent<T>();
		// Fields come as name, value pairs. For example, ("radius", 4, "arcAngle", 90) sets radius
		// and then arcAngle. An odd count makes fields[i + 1] throw IndexOutOfRangeException.
		for (int i = 0; i < fields.Length; i += 2) Engine.Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}

	static TextMeshPro Text(GameObject parent, Color color)
	{
		var text = new GameObject("Text").AddComponent<TextMeshPro>();
		text.transform.SetParent(parent.transform, false);
		text.color = color;
		return text;
	}

	static GameObject Cam(float z)
	{
		var g = Make("Cam");
		g.transform.position = new Vector3(0, 0, z);
		g.tag = "MainCamera";
		g.AddComponent<Camera>();
		return g;
	}

	/// <summary>
	/// Near passes when the Euclidean distance is below within. The colour overload ignores alpha.
	/// The quaternion overload compares where each rotation sends forward and up, which pins the
	/// rotation down and treats q and -q alike.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float within = .01f) => Assert.True((expected - actual).magnitude < within, $"{expected} != {actual}");
	static void Near(Color expected, Color actual) => Near(new Vector3(expected.r, expected.g, expected.b), new Vector3(actual.r, actual.g, actual.b));
	static void Near(Quaternion expected, Quaternion actual)
	{
		Near(expected * Vector3.forward, actual * Vector3.forward);
		Near(expected * Vector3.up, actual * Vector3.up);
	}
	/// <summary>
	/// Each character owns four vertices starting at 4 * character, and the mean of its first and
	/// third vertex is taken as its centre.
	/// </summary>
	static Vector3 Middle(Vector3[] vertices, int character) => (vertices[4 * character] + vertices[4 * character + 2]) / 2;

	[Fact]
	public void BigSphereFollowsTheMouseAndAveragesSaturatedColours()
	{
		Cam(-10);
		var big = Make("Big");
		var labels = new[] { Text(big, Color.white), Text(big, Color.white) };
		big.AddComponent<SphereCollider>().isTrigger = true;
		Add<SphereController>(big, "isBigSphere", true, "ppp", labels);
		GameObject Piece(Color color)
		{
			var piece = Make("P", 30);
			piece.AddComponent<SphereCollider>();
			Text(piece, color);
			return piece;
		}
		var red = Piece(new Color(.6f, .3f, .3f));
		var blue = Piece(new Color(.3f, .3f, .6f));
		void Move(GameObject piece, float x, Color text, float scale, float label)
		{
			piece.transform.position = new Vector3(x, 0, 0);
			Engine.Run(1);
			Near(text, labels[0].color);
			Near(Vector3.one * scale, big.transform.localScale);
			Near(Vector3.one * label, labels[1].transform.localScale);
		}
		Engine.Mouse(960, 540);
		Engine.Frame(2);
		Assert.Equal(Vector3.zero, labels[0].transform.localScale);
		// Each entering piece multiplies the scale by 1.12 (1.12, then 1.2544), and each leaving
		// piece divides it by 1.1. labels[1] gains one factor of 1.12 per piece and is 0 after a
		// piece leaves. The colour runs (.6,0,0), then their mean (.3,0,.3), then (0,0,.6), then
		// white.
		Move(red, 0, new Color(.6f, 0, 0), 1.12f, MathF.Pow(1.12f, -4));
		Move(blue, 0, new Color(.3f, 0, .3f), 1.2544f, MathF.Pow(1.12f, -3));
		Move(red, 30, new Color(0, 0, .6f), 1.2544f / 1.1f, 0);
		Move(blue, 30, Color.white, 1.2544f / 1.21f, 0);
		Engine.Mouse(1440, 540);
		Engine.Run(3);
		// Taking (960, 540) as the screen centre, 480 pixels maps to 480 · 10 · tan 30° / 540 ≈
		// 5.13 units at depth 10. The corner, which maps to about (10.26, 5.77), is instead
		// expected to stop at (10, 5).
		Near(new Vector3(480 * MathF.Tan(MathF.PI / 6) / 54, 0, 0), big.transform.position, .05f);
		Engine.Mouse(1920, 1080);
		Engine.Run(3);
		Near(new Vector3(10, 5, 0), big.transform.position, .05f);
	}

	[Fact]
	public void PiecesWanderArePulledReleasedRecolouredAndBounded()
	{
		var big = Make("Big");
		big.tag = "BigSphere";
		big.AddComponent<SphereCollider>().isTrigger = true;
		Transform Piece(float x, params object[] fields)
		{
			var piece = Make("P", x);
			piece.AddComponent<SphereCollider>();
			Engine.Set(Add<SphereController>(piece, fields), "bigSphere", big.transform);
			return piece.transform;
		}
		var wanderer = Piece(7, "boundsX", new Vector2(5, 10), "boundsY", new Vector2(-1, 1), "changeDirTime", 1);
		var pulled = Piece(-2.5f, "magnetStrength", 20);
		var released = Piece(.5f, "releaseTime", .5f, "releaseForce", 4);
		var text = Text(released.gameObject, Color.white);
		var mark = Make("Mark", -6, 3.5f);
		var escaper = Piece(-6, "releaseTime", .5f);
		escaper.position = new Vector3(-6, 3, 0);
		Engine.Set(escaper.GetComponent<SphereController>(), "bigSphere", mark.transform);
		Vector3 Velocity(Transform piece) => piece.GetComponent<Rigidbody>().linearVelocity;
		Engine.Frame(3);
		Assert.True(Velocity(pulled).x > 4);
		var wander = Velocity(wanderer);
		Assert.Equal(2, wander.magnitude, 3);
		Assert.Equal(0, wander.z);
		mark.transform.position = new Vector3(-6, -20, 0);
		Engine.Run(.9f);
		// Before changeDirTime 1 has passed, the wander velocity is unchanged. After 0.4 more, it
		// has turned, released is pushed outward at releaseForce 4, and escaper, whose marker
		// moved away, moves at the wander speed 2.
		Assert.Equal(wander, Velocity(wanderer));
		Assert.True(released.position.magnitude < 1.2f);
		Assert.Equal(Color.white, text.color);
		Engine.Run(.4f);
		Assert.NotEqual(wander, Velocity(wanderer));
		Near(released.position.normalized * 4, Velocity(released));
		Assert.Equal(2, Velocity(escaper).magnitude, 3);
		Engine.Run(.25f);
		var back = Velocity(released);
		// A negative dot product of position and velocity means released is heading back toward
		// the origin. By then its label has been recoloured, with no channel reaching 0.65.
		Assert.True(released.position.x * back.x + released.position.y * back.y < 0);
		Assert.NotEqual(Color.white, text.color);
		Assert.True(new[] { text.color.r, text.color.g, text.color.b }.Max() < .65f);
		Engine.Run(5);
		foreach (var piece in new[] { wanderer, pulled, released, escaper })
		{
			var c = piece.GetComponent<SphereController>();
			Assert.InRange(piece.position.x, c.boundsX.x - .1f, c.boundsX.y + .1f);
			Assert.InRange(piece.position.y, c.boundsY.x - .1f, c.boundsY.y + .1f);
		}
	}

	/// <summary>
	/// With radius 4 and a 90° arc, the outer characters of "abc" sit at ±45° (k = 4·√0.5 ≈ 2.83)
	/// and the middle one at (0, 4). Each quad's first edge points away from the centre. Setting
	/// invert mirrors the characters below the centre.
	/// </summary>
	[Fact]
	public void CurveBendsTextAlongAnArc()
	{
		var g = Make("T");
		var text = g.AddComponent<TextMeshPro>();
		text.text = "abc";
		var curve = Add<TMP_Curve>(g, "radius", 4, "arcAngle", 90);
		Engine.Frame();
		var vertices = text.mesh.vertices;
		float k = 4 * MathF.Sqrt(.5f);
		Near(new Vector3(-k, k, 0), Middle(vertices, 0));
		Near(new Vector3(k, k, 0), Middle(vertices, 2));
		Near(new Vector3(0, 4, 0), Middle(vertices, 1));
		Near(new Vector3(-k, k, 0) / 4, vertices[1] - vertices[0]);
		Near(Vector3.up, vertices[5] - vertices[4]);
		curve.invert = true;
		Engine.Frame();
		vertices = text.mesh.vertices;
		Near(new Vector3(-k, -k, 0), Middle(vertices, 0));
		Near(new Vector3(0, -4, 0), Middle(vertices, 1));
	}

	[Fact]
	public void CutoutMaskRendersWithANotEqualStencilCopy()
	{
		var mask = Make("U").AddComponent<CutoutMaskUI>();
		mask.material.SetFloat("_A", 2);
		Engine.Frame();
		// 6 is CompareFunction.NotEqual. The rendered copy inherits _A = 2, while the mask's own
		// material keeps _StencilComp at 0.
		var rendered = mask.materialForRendering;
		Assert.NotSame(mask.material, rendered);
		Assert.Equal(6, rendered.GetFloat("_StencilComp"));
		Assert.Equal(2, rendered.GetFloat("_A"));
		Assert.Equal(0, mask.material.GetFloat("_StencilComp"));
	}

	[Fact]
	public void BillboardFacesAlongTheViewLineWithin25Units()
	{
		var cam = Cam(-10);
		var sprite = Make("S", 3);
		sprite.AddComponent<SpriteBillboard>();
		void At(float z, Vector3 forward)
		{
			cam.transform.position = new Vector3(0, 0, z);
			Engine.Frame();
			Near(forward.normalized, sprite.transform.rotation * Vector3.forward);
		}
		// At z = -10 the sprite is 10.4 units away and faces along (3, 0, 10). At z = -30 (30.1
		// units, past 25) it keeps that facing. At z = -20 (20.2 units) it turns to (3, 0, 20).
		At(-10, new Vector3(3, 0, 10));
		At(-30, new Vector3(3, 0, 10));
		At(-20, new Vector3(3, 0, 20));
	}

	[Fact]
	public void CatsSpinEitherWayAndDieOutOfRange()
	{
		var cats = Enumerable.Range(0, 6).Select(_ => Add<RotatingCat>(Make("Cat", 3), "rotationSpeed", 90, "destroyRange", 5)).ToArray();
		Engine.Run(1);
		// A 90° turn about z takes the x axis to y = +1 or -1 depending on direction, and both
		// values must occur among the six cats.
		Assert.Equal(new[] { -1.0, 1.0 }, cats.Select(c => Math.Round((c.transform.rotation * new Vector3(1, 0, 0)).y, 3)).Distinct().OrderBy(y => y));
		// (3, 4, 0) lies exactly 5 units from the origin, which equals destroyRange. That cat
		// goes, while cats at distance 3 stay.
		cats[0].transform.position = new Vector3(3, 4, 0);
		Engine.Frame();
		Assert.True(cats[0] == null);
		Assert.False(cats[1] == null);
	}

	[Fact]
	public void ShaderExamplesAnimateAndStep()
	{
		var dissolve = Add<U10PS_DissolveOverTime>(Make("D")).GetComponent<MeshRenderer>().material;
		var snow = Add<U10PS_SnowOverTime>(Make("S")).GetComponent<MeshRenderer>().material;
		var title = Make("U").AddComponent<Text>();
		var objects = new[] { Make("A"), Make("B"), Make("C") };
		foreach (var g in objects) g.SetActive(false);
		Add<U10PS_ExampleReview>(Make("R"), "exampleName", title, "examples", objects.Select(g => new Example { objects = new[] { g }, name = g.name }).ToArray());
		string Shown() => title.text + string.Concat(objects.Select(g => g.activeSelf ? 1 : 0));
		Engine.Frame();
		Assert.Equal("A100", Shown());
		Assert.Equal(0, dissolve.GetFloat("_Cutoff"));
		Assert.Equal(0, snow.GetFloat("_SnowAmount"), 3);
		Engine.Run(1);
		Assert.Equal(MathF.Sin(.5f), dissolve.GetFloat("_Cutoff"), 3);
		Assert.Equal((MathF.Sin(5.31f) + 1) / 2, snow.GetFloat("_SnowAmount"), 3);
		void Step(KeyCode key, int times, string shown)
		{
			for (int i = 0; i < times; i++) Engine.Press(key);
			Assert.Equal(shown, Shown());
		}
		// Two presses right from B end on C, and three presses left from C end on A. Stepping
		// therefore stops at the ends instead of wrapping.
		Step(KeyCode.RightArrow, 1, "B010");
		Step(KeyCode.RightArrow, 2, "C001");
		Step(KeyCode.LeftArrow, 3, "A100");
	}

	[Fact]
	public void TiltFollowsTheMouseAbsoluteOrFromTheStartPose()
	{
		RectTransform Panel(params object[] fields)
		{
			var g = Make("U", 100, 50);
			g.transform.localRotation = Quaternion.Euler(0, 0, 30);
			Add<UITilt>(g, fields);
			return (RectTransform)g.transform;
		}
		var plain = Panel();
		var raws = Enumerable.Range(0, 4).Select(_ => Make("U").AddComponent<RawImage>()).ToArray();
		var chto = Panel("chto", true, "chtoRaw", raws, "chtoDir", new Vector2(1, 0), "chtoSpeed", .5f);
		Engine.Mouse(1920, 1080);
		// Plain is set outright to offset (-5, -2.8125), where 2.8125 = 5 × 1080/1920, and to
		// rotation tilt. Chto keeps its start pose: it moves four times that offset to (80, 38.75)
		// and rotates by Euler(0, 0, 30) * tilt. Each raw image's uvRect shifts by chtoDir ×
		// chtoSpeed.
		Engine.Run(1);
		var tilt = Quaternion.Euler(2.8125f, -5, 0);
		Near(new Vector3(-5, -2.8125f, 0), plain.localPosition);
		Near(tilt, plain.localRotation);
		Near(new Vector3(80, 38.75f, 0), chto.localPosition);
		Near(Quaternion.Euler(0, 0, 30) * tilt, chto.localRotation);
		Assert.All(raws, r => Near(new Vector3(.5f, 0, 0), r.uvRect.position));
	}

	[Fact]
	public void SpriteShadersGetOwnMaterialsAndWindX()
	{
		var shared = new Material();
		shared.SetFloat("_A", 2);
		var image = Make("U").AddComponent<Image>();
		image.material = shared;
		var imageInstancer = Add<MaterialInstancerSSU>(image.gameObject);
		var mesh = Make("M").AddComponent<MeshRenderer>();
		mesh.sharedMaterials = new[] { shared, shared };
		var meshInstancer = Add<MaterialInstancerSSU>(mesh.gameObject);
		var wind = Make("W", 3);
		wind.AddComponent<MeshRenderer>();
		wind.AddComponent<WindParallaxSSU>();
		// Each renderer ends up with its own copies carrying _A = 2. The mesh's two slots get
		// distinct copies, and runtimeMaterial is the first copy. _WindXPosition equals the wind
		// object's x of 3.
		Engine.Frame();
		Assert.NotSame(shared, image.material);
		Assert.Same(image.material, imageInstancer.runtimeMaterial);
		Assert.Equal(2, image.material.GetFloat("_A"));
		var copies = mesh.sharedMaterials;
		Assert.DoesNotContain(shared, copies);
		Assert.NotSame(copies[0], copies[1]);
		Assert.Same(copies[0], meshInstancer.runtimeMaterial);
		Assert.Equal(2, copies[1].GetFloat("_A"));
		Assert.Equal(3, wind.GetComponent<MeshRenderer>().material.GetFloat("_WindXPosition"));
	}

	[Fact]
	public void LangManagerSelectsTheLocale()
	{
		var locales = LocalizationSettings.AvailableLocales.Locales;
		locales.AddRange(new[] { new Locale(), new Locale() });
		var manager = new LangManager();
		// Initialize(1) is expected to select Locales[1] and register this manager as Instance.
		manager.Initialize(1);
		Assert.Same(locales[1], LocalizationSettings.SelectedLocale);
		Assert.Same(manager, LangManager.Instance);
	}

	[Fact]
	public void LangManagerRejectsAMissingLocale()
	{
		LocalizationSettings.AvailableLocales.Locales.Add(new Locale());
		// With a single locale, index 1 is out of range, and ArgumentOutOfRangeException is what a
		// List indexer throws for that.
		Assert.Throws<ArgumentOutOfRangeException>(() => new LangManager().Initialize(1));
	}
}
