// The build's three scenes, built in code as Unity would load them from the scene files, and the
// FMOD banks they play.
using System;
using System.Linq;
using _Code.Scripts.VFX;
using _Project.Scripts.Common.EntryPoints;
using _Project.Scripts.Dialog;
using _Project.Scripts.HUD;
using _Project.Scripts.Managers;
using _Project.Scripts.osu_;
using _Project.Scripts.osu_.Align;
using _Project.Scripts.osu_.Hit;
using _Project.Scripts.Rabbit;
using _Project.Scripts.Sound;
using EvolveGames;
using FMODUnity;
using TMPEffects.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Paths the game's scripts create instances for; the FMOD stub throws for any path not
	/// registered here.
	/// </summary>
	public const string Ambience = "event:/Music/Amb+Noise", Footsteps = "event:/Player/Footsteps";
	public static readonly string[] Songs = { "event:/QTE Sound/Loosing Myself", "event:/QTE Sound/Foggy mind", "event:/QTE Sound/The Last Efforts" };
	/// <summary>
	/// Passing RectTransform among a new object's components makes its transform a RectTransform,
	/// which Panel relies on when it casts.
	/// </summary>
	static readonly Type UI = typeof(RectTransform);

	/// <summary>Registers the banks and the scenes of the build, in order.</summary>
	public static void Register()
	{
		// The ambience loops for 60 s and the footsteps for 0.5 s. Neither has a spectrum, so only
		// the songs feed the FFT that the beat triggers read.
		RuntimeManager.AddEvent(Ambience, 60000, true);
		RuntimeManager.AddEvent(Footsteps, 500, true);
		// Three songs that do not loop, of 30, 40 and 50 s at 120, 100 and 140 beats per minute.
		Song(Songs[0], 30000, 120);
		Song(Songs[1], 40000, 100);
		Song(Songs[2], 50000, 140);
		// Added in build order, so Boot is the scene 0 that Program loads first.
		Engine.AddScene(Boot);
		Engine.AddScene(Title);
		Engine.AddScene(World);
	}

	// A plain beat: a kick (60-250 Hz) on even beats, a snare (2-4 kHz) on odd ones, each sounding
	// for the first tenth of a second of its beat.
	static void Song(string path, int lengthMs, float bpm)
	{
		// Milliseconds per beat: 120 bpm gives 500, 100 gives 600, and 140 about 428.6.
		float beatMs = 60000 / bpm;
		RuntimeManager.AddEvent(path, lengthMs, false, (ms, hz) =>
		{
			// At 120 bpm, ms 1530 is beat 3 with 30 ms gone, so the snare sounds (0.8 between 2
			// and 4 kHz). Ms 1260 is beat 2 with 260 ms gone, past the first 100 ms, so every
			// frequency gives 0.
			int beat = (int)(ms / beatMs);
			if (ms - beat * beatMs >= 100) return 0;
			return beat % 2 == 0 ? (hz >= 60 && hz < 250 ? 1f : 0) : (hz >= 2000 && hz < 4000 ? 0.8f : 0);
		});
	}

	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		var g = new GameObject(name, components);
		// With worldPositionStays false, the local position, rotation and scale stay as given; a
		// null parent leaves the object at the scene root.
		g.transform.SetParent(parent, false);
		return g;
	}

	static GameObject Panel(string name, Transform parent, float width, float height, params Type[] components)
	{
		// The RectTransform goes first so the cast below holds; sizeDelta then gives the panel's
		// width and height.
		var g = Make(name, parent, new[] { UI }.Concat(components).ToArray());
		((RectTransform)g.transform).sizeDelta = new Vector2(width, height);
		return g;
	}

	static TextMeshProUGUI Label(string name, Transform parent, float x, float y, string text = "")
	{
		var label = Make(name, parent, UI, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		label.transform.localPosition = new Vector3(x, y, 0);
		label.text = text;
		return label;
	}

	static void Set(object target, params object[] fields)
	{
		// The fields array holds name and value pairs, each passed to Engine.Set in order. An odd
		// count throws IndexOutOfRangeException on the last name.
		for (int i = 0; i < fields.Length; i += 2) Engine.Set(target, (string)fields[i], fields[i + 1]);
	}

	static GameObject Zone(string name, Vector3 position, Vector3 size)
	{
		// Zones sit at the scene root, so their position is in world space, and as triggers they
		// report overlaps without blocking.
		var zone = Make(name, null, typeof(BoxCollider));
		zone.transform.position = position;
		var box = zone.GetComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
		return zone;
	}

	static void Boot()
	{
		// The boot scene is one canvas holding the Esc text, which has a TMPWriter and is handed
		// to BootstrapEntryPoint.
		var root = Make("Bootstrap", null, UI, typeof(Canvas));
		var esc = Label("EscText", root.transform, -900, 500);
		esc.gameObject.AddComponent<TMPWriter>();
		root.AddComponent<BootstrapEntryPoint>().escText = esc;
	}

	static void Title()
	{
		var root = Make("Title", null, UI, typeof(Canvas), typeof(StartOptions));
		var entry = root.AddComponent<LogoEntryPoint>();
		entry.xClick = Label("XClick", root.transform, 0, -300);
		// startOptions is set by name through Set, while xClick is a public field assigned
		// directly.
		Set(entry, "startOptions", root.GetComponent<StartOptions>());
	}

	static void World()
	{
		var player = Make("Player", null, typeof(PlayerController), typeof(BoxCollider));
		// A 1 x 2 x 1 box centred at y 1 puts the player's feet at 0 and the top of the box at 2.
		player.tag = "Player";
		player.transform.position = new Vector3(0, 1, 0);
		player.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		Set(player.AddComponent<PlayerFootsteps>(), "playerController", player.GetComponent<PlayerController>());
		var camera = Make("Main Camera", player.transform, typeof(Camera));
		camera.tag = "MainCamera";
		// The camera sits 0.7 above the player's centre, at a height of 1.7.
		camera.transform.localPosition = new Vector3(0, 0.7f, 0);
		Make("SoundManager", null, typeof(SoundManager));

		var dialogCanvas = Make("DialogCanvas", null, UI, typeof(Canvas));
		var dialog = Make("Dialog", dialogCanvas.transform, UI, typeof(CanvasGroup), typeof(DialogController));
		// The dialog starts fully transparent.
		dialog.GetComponent<CanvasGroup>().alpha = 0;
		Set(dialog.GetComponent<DialogController>(), "message", Label("Message", dialog.transform, 0, -400));
		// Along +z, which W walks in the PlayerController, the player meets these in order: the
		// dialog zone at z 5 (1 deep, 6 wide), the noise zone at z 10, then the rabbit at z 16.
		Set(Zone("DialogBox", new Vector3(0, 1, 5), new Vector3(6, 2, 1)).AddComponent<DialogBox>(), "message", "Something moves in the fog.");
		Zone("NoiseTrigger", new Vector3(0, 1, 10), new Vector3(6, 2, 1)).AddComponent<NoiseTrigger>();

		var rabbit = Make("Rabbit", null, typeof(SphereCollider));
		rabbit.transform.position = new Vector3(0, 1, 16);
		rabbit.GetComponent<SphereCollider>().isTrigger = true;
		rabbit.GetComponent<SphereCollider>().radius = 1.5f;
		Make("Sprite", rabbit.transform, typeof(SpriteRenderer));
		rabbit.AddComponent<RabbitEntity>().lvl = 1;
		for (int i = 0; i < 2; i++)
		{
			var fog = Make("Fog" + i, null, typeof(ParticleSystem));
			// Two fog banks, centred at z 8 and z 18, each emit 100 particles at once and push
			// them away from the player.
			fog.transform.position = new Vector3(0, 0.5f, 8 + 10 * i);
			fog.transform.localScale = new Vector3(12, 1, 8);
			fog.GetComponent<ParticleSystem>().Emit(100);
			Set(fog.AddComponent<ParticleSystem_FogAvoidPlayer>(), "player", player.transform);
		}

		// The board is built first because the two triggers below call its OnBass and OnSnare.
		var board = Board(player.GetComponent<PlayerController>());
		var audio = Make("Audio", null, typeof(FmodSpectrumProvider), typeof(AudioSpectrum));
		// In AudioSpectrum, Bass is 60 to 250 Hz and UpperMidrange 2 to 4 kHz, the songs' kick and
		// snare bands. With a 2048 window each bin is 23.4375 Hz wide. Bins 3 to 10 form Bass and
		// all get the kick's 1, so the mean is 1; bins 86 to 170 form UpperMidrange and get 0.8.
		// Both are well above the 0.3 threshold.
		Trigger("BassTrigger", FrequencyBandName.Bass, audio.GetComponent<AudioSpectrum>(), board.OnBass);
		Trigger("SnareTrigger", FrequencyBandName.UpperMidrange, audio.GetComponent<AudioSpectrum>(), board.OnSnare);

		var beat = Make("BeatDetection", null, typeof(BeatDetection)).GetComponent<BeatDetection>();
		var details = Make("FluxDetails", null);
		details.transform.position = new Vector3(-3, 2, 4);
		// The flux chart starts hidden; SpectralFluxToggle is given F as its key and this object
		// to show.
		details.SetActive(false);
		var chart = Make("FluxChart", details.transform, typeof(LineRenderer), typeof(LineArrayRenderer));
		Set(chart.GetComponent<LineArrayRenderer>(), "pointsDistance", 0.1f);
		Set(Make("ThresholdLine", chart.transform, typeof(ThresholdLine)).GetComponent<ThresholdLine>(), "beatDetectionAlgorithm", beat);
		Set(beat, "fluxChart", chart.GetComponent<LineArrayRenderer>());
		Set(Make("FluxToggle", null, typeof(SpectralFluxToggle)).GetComponent<SpectralFluxToggle>(), "key", KeyCode.F, "fluxDetails", details);
	}

	static void Trigger(string name, FrequencyBandName band, AudioSpectrum spectrum, UnityAction call)
	{
		var trigger = Make(name, null, typeof(ThesholdTrigger)).GetComponent<ThesholdTrigger>();
		Set(trigger, "bandName", band, "threshold", 0.3f, "audioSpectrum", spectrum);
		// OnTrigger is created here so that AddListener has an event to add to.
		trigger.OnTrigger = new UnityEvent();
		trigger.OnTrigger.AddListener(call);
	}

	// The rhythm game's overlay canvas: the board with its playfield, hits and HUD, the transition
	// overlay and the cursor; the hit prefabs are kept under an inactive holder.
	static OsuController Board(PlayerController player)
	{
		var canvas = Make("OsuCanvas", null, UI, typeof(Canvas));
		// The board fills the screen, sized Screen.width by Screen.height.
		var board = Panel("Board", canvas.transform, Screen.width, Screen.height, typeof(CanvasGroup), typeof(Image), typeof(OsuController));
		var playfield = Panel("Playfield", board.transform, 1200, 700, typeof(HitPositioner));
		Set(playfield.GetComponent<HitPositioner>(), "playfield", playfield.transform);
		var hits = Panel("Hits", board.transform, 1200, 700, typeof(CanvasGroup));
		var user = Make("User", board.transform, UI, typeof(CanvasGroup));
		var sliders = new Slider[3];
		// The sliders are made in the order Health, Progress, Speed and handed below to slider,
		// lenghtSlider and speedSlider in that same order.
		for (int i = 0; i < 3; i++) sliders[i] = Make(new[] { "Health", "Progress", "Speed" }[i], user.transform, UI, typeof(Slider)).GetComponent<Slider>();
		var level = Make("Level", user.transform, UI, typeof(Image)).GetComponent<Image>();
		var defeat = Label("Defeat", board.transform, 0, 0, "The fog takes you");
		defeat.gameObject.SetActive(false);
		var screen = Make("GameScreen", canvas.transform, UI);
		// The game screen and the cursor trail start inactive.
		screen.SetActive(false);
		var trail = Make("CursorTrail", canvas.transform, UI);
		trail.SetActive(false);

		var prefabs = Make("Prefabs", null);
		// The holder is inactive, so the hit templates under it neither show nor run their
		// scripts.
		prefabs.SetActive(false);
		var controller = board.GetComponent<OsuController>();
		controller.defeatText = defeat;
		controller.repeatText = Label("Repeat", board.transform, 0, -100, "Hold to try again");
		controller.repeatText.gameObject.SetActive(false);
		controller.lvlImage = level;
		// Sprite names are what Look prints after "shows", so the level image reads "level 1" to
		// "level 3".
		controller.lvlSprites = new[] { new Sprite { name = "level 1" }, new Sprite { name = "level 2" }, new Sprite { name = "level 3" } };
		// Field names are passed as the controller spells them, lenght included.
		Set(controller, "gameScreen", screen, "transition", Make("Transition", canvas.transform, UI, typeof(RawImage)).GetComponent<RawImage>(),
			"player", player, "cursorTrail", trail, "positioner", playfield.GetComponent<HitPositioner>(),
			"bassPrefabs", new[] { Hit("bass", prefabs.transform, false) },
			"snarePrefabs", new[] { Hit("snare", prefabs.transform, false), Hit("snare_tail", prefabs.transform, true) },
			"slider", sliders[0], "lenghtSlider", sliders[1], "speedSlider", sliders[2], "user", user.GetComponent<CanvasGroup>(),
			"lenghtNowText", Label("Time", user.transform, 760, 480), "lenghtMaxText", Label("Length", user.transform, 860, 480),
			"hitsParent", hits.transform);

		// The cursor is made after the transition, as the canvas's last child, so in Unity's
		// sibling order it draws over the rest of the canvas.
		var cursor = Make("Cursor", canvas.transform, UI, typeof(OsuCursor));
		Set(cursor.GetComponent<OsuCursor>(), "canvas", canvas.GetComponent<Canvas>(), "click", Make("ClickParticles", cursor.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
		return controller;
	}

	// A hit: the approach ring (Pace) around the button that takes the click; a tailed one adds the
	// tail and its end, which the button slides to, and keeps its labels straight.
	static GameObject Hit(string name, Transform holder, bool tailed)
	{
		// Every part of a hit is a 100 x 100 panel, so the ring, the core and the button share one
		// centre.
		var root = Panel(name, holder, 100, 100);
		var pace = Panel("Pace", root.transform, 100, 100, typeof(Animator));
		var core = Panel("PaceCore", pace.transform, 100, 100, typeof(Image));
		var button = Panel("Button", root.transform, 100, 100, typeof(CanvasGroup), typeof(Animator), typeof(Image), typeof(HitController));
		var number = Label("Number", button.transform, 0, 0);
		// The two score labels sit 60 above the button's centre and start hidden.
		var pass = Label("Pass", button.transform, 0, 60, "300");
		var meh = Label("Meh", button.transform, 0, 60, "100");
		pass.gameObject.SetActive(false);
		meh.gameObject.SetActive(false);
		var hit = button.GetComponent<HitController>();
		var click = new UnityEvent();
		// onClick calls HitController.Click on this same hit.
		click.AddListener(hit.Click);
		Set(hit, "pace", pace.transform, "paceAnim", pace.GetComponent<Animator>(), "paceCore", core.GetComponent<Image>(),
			"nText", number, "passText", new[] { pass, meh }, "onClick", click);
		// An untailed hit stops here, so bass hits and plain snare hits get no tail and no
		// rotation compensation.
		if (!tailed) return root;
		var tail = Panel("Tail", root.transform, 40, 200, typeof(CanvasGroup));
		// The tail is 200 high and centred at 100, so it spans from the button's centre up to 200,
		// where the tail end sits.
		tail.transform.localPosition = new Vector3(0, 100, 0);
		var end = Panel("TailEnd", root.transform, 100, 100, typeof(CanvasGroup));
		end.transform.localPosition = new Vector3(0, 200, 0);
		var endCentre = Make("TailEndCentre", end.transform, UI);
		// A tailed hit lasts 1.2 s along its tail; endTail lists the end panel and its centre.
		Set(hit, "isTailed", true, "tailDuration", 1.2f, "tail", tail.transform, "endTail", new[] { (RectTransform)end.transform, (RectTransform)endCentre.transform });
		// HitCompensateRot is given the number and both score labels.
		Set(root.AddComponent<HitCompensateRot>(), "compensate", new[] { (RectTransform)number.transform, (RectTransform)pass.transform, (RectTransform)meh.transform });
		return root;
	}
}
