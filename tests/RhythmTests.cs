/*
 * Xunit tests for the rhythm level in scene 2, driving OsuController through its pulse methods,
 * mouse moves and clicks while the engine runs. Play loads the scene with the band triggers muted,
 * starts level 1 and hands back the awaiter of RunGame so a test can check completion. Spawn fires
 * one pulse, runs a frame and takes child 0 of Hits as the new hit. Click presses the mouse on
 * that hit's HitController, and Health reads the health slider, whose value the tests track after
 * each miss or pass.
 */
using System.Linq;
using _Project.Scripts.Managers;
using _Project.Scripts.osu_;
using _Project.Scripts.osu_.Align;
using _Project.Scripts.osu_.Hit;
using _Project.Scripts.Sound;
using Cysharp.Threading.Tasks;
using EvolveGames;
using FMOD.Studio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RhythmTests : World
{
	static OsuController Board => OsuController.Instance;
	static Transform Hits => Find("Hits").transform;

	// Scene 2 with the band triggers silenced, so that only the test's pulses spawn hits.
	static UniTask.Awaiter Play()
	{
		Load(2);
		Engine.Set(Find<ThesholdTrigger>("BassTrigger"), "threshold", 99f);
		Engine.Set(Find<ThesholdTrigger>("SnareTrigger"), "threshold", 99f);
		// The awaiter is returned rather than awaited so the test keeps driving frames; 2.5 s runs
		// first so the level is under way before any pulse.
		var game = Board.RunGame(1).GetAwaiter();
		Engine.Run(2.5f);
		return game;
	}

	static GameObject Spawn(bool bass)
	{
		if (bass) Board.OnBass();
		else Board.OnSnare();
		// One frame lets the pulse's hit appear under Hits before child 0 is read.
		Engine.Frame();
		return Hits.GetChild(0).gameObject;
	}

	static void Click(GameObject hit)
	{
		// Mouse takes the hit's world x and y, which is the point the press lands on.
		var at = hit.GetComponentInChildren<HitController>().transform.position;
		Engine.Mouse(at.x, at.y);
		Engine.Press(KeyCode.Mouse0);
	}

	static float Health => Find<Slider>("Health").value;

	[Fact]
	public void SpectrumIsNullUntilMusicPlaysThenHasHalfTheWindow()
	{
		Load(2);
		// No spectrum exists before music plays; once level 1 plays it has 512 values, full at bin
		// 3 and empty at bin 50.
		Assert.Null(FmodSpectrumProvider.Instance.Spectrum);
		SoundManager.Instance.OsuCase.StartLevel(1);
		Engine.Frame();
		var spectrum = FmodSpectrumProvider.Instance.Spectrum;
		Assert.Equal(512, spectrum.Length);
		Assert.Equal(1f, spectrum[3]);
		Assert.Equal(0f, spectrum[50]);
	}

	[Fact]
	public void BandTriggersFireEveryFrameAboveThresholdAndAreIgnoredOutOfTheGame()
	{
		Load(2);
		var bands = Find<AudioSpectrum>("Audio");
		var fired = 0;
		Find<ThesholdTrigger>("BassTrigger").OnTrigger.AddListener(() => fired++);
		Assert.Equal(0f, bands.GetFrequencyBandValue(FrequencyBandName.Bass));
		SoundManager.Instance.OsuCase.StartLevel(1);
		Engine.Run(0.05f);
		// The counter rises once per frame above threshold: 3 in the first 0.05 s, and only 2 more
		// over the next 0.5 s as bass drops and UpperMidrange climbs to 0.8.
		Assert.Equal(3, fired);
		Assert.Equal(1f, bands.GetFrequencyBandValue(FrequencyBandName.Bass));
		Assert.Equal(0f, bands.GetFrequencyBandValue(FrequencyBandName.UpperMidrange));
		Engine.Run(0.5f);
		Assert.Equal(5, fired);
		Assert.Equal(0.8f, bands.GetFrequencyBandValue(FrequencyBandName.UpperMidrange), 4);
		// No hits are made, since RunGame was never started.
		Assert.Equal(0, Hits.childCount);
	}

	[Fact]
	public void LevelPlaysItsSongAndPassesAtTheEnd()
	{
		var game = Play();
		Assert.Equal("level 1", Find<Image>("Level").sprite.name);
		Assert.False(Find<PlayerController>("Player").enabled);
		Sound(Scenes.Ambience).getPaused(out var paused);
		Assert.True(paused);
		var song = Sound(Scenes.Songs[0]);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(song));
		// The song shows as 0:30 long; 10 s later Progress holds its timeline position in ms and
		// Time shows whole seconds, so 10000 ms gives "0:10".
		Assert.Equal("0:30", Find<TextMeshProUGUI>("Length").text);
		Engine.Run(10);
		song.getTimelinePosition(out var ms);
		Assert.Equal(ms, Find<Slider>("Progress").value);
		Assert.Equal($"0:{ms / 1000:00}", Find<TextMeshProUGUI>("Time").text);
		// At 26 s a pulse still spawns and the game runs on; by 31 s it has completed, with hits
		// cleared, the board hidden and the player enabled again.
		Engine.Run(16);
		Spawn(true);
		Assert.False(game.IsCompleted);
		Engine.Run(5);
		Assert.True(game.IsCompleted);
		Assert.Equal(0, Hits.childCount);
		Assert.Equal(0f, Find<CanvasGroup>("Board").alpha);
		Assert.True(Find<PlayerController>("Player").enabled);
	}

	[Fact]
	public void PulsesSpawnNumberedHitsInsideThePlayfield()
	{
		Play();
		var bass = Spawn(true);
		Assert.Equal("bass_1", bass.name);
		// Hits are placed within plus or minus 500 by plus or minus 250 of the playfield.
		var at = ((RectTransform)bass.transform).anchoredPosition;
		Assert.InRange(at.x, -500, 500);
		Assert.InRange(at.y, -250, 250);
		// A snare right after the bass makes no second hit.
		Board.OnSnare();
		Engine.Frame();
		Assert.Equal(1, Hits.childCount);
		Engine.Run(1);
		// After a 1 s gap, a snare followed at once by a bass yields only the bass, numbered 2,
		// and the next snare becomes snare_3.
		Board.OnSnare();
		Assert.Equal("bass_2", Spawn(true).name);
		Engine.Run(1);
		var tailed = Spawn(false);
		Assert.Equal("snare_3", tailed.name);
		// A tailed snare is turned 45 degrees about z (a quaternion's z is the sine of half the
		// angle), while its number text is turned back to 0.
		Assert.Equal(Mathf.Sin(22.5f * Mathf.Deg2Rad), tailed.transform.rotation.z, 4);
		Assert.Equal(0f, tailed.GetComponentInChildren<TextMeshProUGUI>().transform.rotation.z, 5);
		// Raising snareTailTreshold to 0.95 gives a snare with no tail compensation.
		Engine.Set(Board, "snareTailTreshold", 0.95f);
		Engine.Run(1);
		Assert.Null(Spawn(false).GetComponentInChildren<HitCompensateRot>());

		Engine.Set(Board, "hitDelay", 0.05f);
		Engine.Run(1);
		// Lazy: the spawns run inside ToArray, six frames apart with hitDelay at 0.05, and the
		// numbers go on from snare_4 up to 9, then wrap to 1.
		var names = Enumerable.Range(0, 7).Select(i =>
		{
			Engine.Frame(6);
			return Spawn(true).name;
		});
		Assert.Equal(new[] { "bass_5", "bass_6", "bass_7", "bass_8", "bass_9", "bass_1", "bass_2" }, names.ToArray());
		Engine.Run(1);
		// After a 1 s pause the numbering starts again at 1.
		Assert.Equal("bass_1", Spawn(true).name);
	}

	[Fact]
	public void PositionerFallsBackToTheClampedEdgeAndTurnsForConvergence()
	{
		Load(2);
		var positioner = Find<HitPositioner>("Playfield");
		((RectTransform)positioner.transform).sizeDelta = new Vector2(250, 250);
		// With the playfield shrunk to 250, the first position sits within 25 of the centre with z
		// at 0. The next call at once gives z 360 and after 0.5 s about 180; growing the playfield
		// to 1000 gives 360 again, while the default call gives 0.
		var first = positioner.GetNextPosition(true);
		Assert.InRange(first.x, -25, 25);
		Assert.InRange(first.y, -25, 25);
		Assert.Equal(0f, first.z);
		Assert.Equal(360f, positioner.GetNextPosition(true).z);
		Engine.Run(0.5f);
		Assert.Equal(180f, positioner.GetNextPosition(true).z, 0);
		((RectTransform)positioner.transform).sizeDelta = new Vector2(1000, 1000);
		Assert.Equal(360f, positioner.GetNextPosition(true).z);
		Assert.Equal(0f, positioner.GetNextPosition().z);
	}

	[Fact]
	public void ClicksInTheRingWindowPassAndOthersMiss()
	{
		Play();
		// An unclicked bass misses after 2.5 s, taking health from 1 to 0.8.
		var missed = Spawn(true);
		Engine.Run(2.5f);
		Assert.Contains("miss", missed.GetComponentInChildren<Animator>().Triggers);
		Assert.Equal(0.8f, Health, 3);

		var hit = Spawn(true);
		Engine.Run(1.6f);
		// A click at 1.6 s passes, activating the hit's second grandchild and firing "click" on
		// both animators; after a second click 0.2 s later, health ends at 0.85, 0.05 above the
		// miss.
		Click(hit);
		Assert.True(hit.transform.GetChild(1).GetChild(1).gameObject.activeSelf);
		Assert.Contains("click", hit.GetComponentInChildren<HitController>().GetComponent<Animator>().Triggers);
		Assert.Contains("click", hit.transform.GetChild(0).GetComponent<Animator>().Triggers);
		Engine.Run(0.2f);
		Click(hit);
		Engine.Run(0.5f);
		Assert.Equal(0.85f, Health, 3);

		// Clicking at 0.5 s is too early and costs the same 0.2 as a miss.
		var early = Spawn(true);
		Engine.Run(0.5f);
		Click(early);
		Engine.Run(0.5f);
		Assert.Equal(0.65f, Health, 3);

		// A tailed snare clicked once at 1.6 s still misses, bringing health down to 0.45.
		var tailed = Spawn(false);
		Engine.Run(1.6f);
		Click(tailed);
		Engine.Run(1);
		Assert.Contains("miss", tailed.GetComponentInChildren<HitController>().GetComponent<Animator>().Triggers);
		Assert.Equal(0.45f, Health, 3);
	}

	[Fact]
	public void FiveMissesFailTheLevelAndHoldingRetriesIt()
	{
		Play();
		// With hitDelay at 0.2, five bass hits spawn 15 frames apart and all go unclicked.
		Engine.Set(Board, "hitDelay", 0.2f);
		for (int i = 0; i < 5; i++)
		{
			Spawn(true);
			Engine.Frame(15);
		}
		Engine.Run(2.5f);
		var song = Sound(Scenes.Songs[0]);
		// The song's QTE_Star parameter sits between 0.8 and 0.95 by then.
		Assert.InRange(Parameter(song, "QTE_Star"), 0.8f, 0.95f);
		Engine.Run(1.5f);
		// After another 1.5 s the board is hidden and Defeat is shown; a pulse now adds no hit,
		// and the five hits stay.
		Assert.Equal(0f, Find<CanvasGroup>("Board").alpha);
		Assert.True(Find("Defeat").activeSelf);
		Board.OnBass();
		Engine.Frame(2);
		Assert.Equal(5, Hits.childCount);
		Engine.Run(3.5f);
		var repeat = Find("Repeat").transform;
		Assert.True(repeat.gameObject.activeSelf);
		// Holding Space for 2 s grows Repeat to 1.075, and a second with the key up brings it back
		// near 1.
		Hold(KeyCode.Space, 2);
		Assert.Equal(1.075f, repeat.localScale.x, 2);
		Engine.Run(1);
		Assert.InRange(repeat.localScale.x, 0.99f, 1f);
		// Holding the mouse for 5.6 s retries the level: a new song instance plays, the hits are
		// cleared and health is 1 again.
		Hold(KeyCode.Mouse0, 5.6f);
		Engine.Run(4);
		Assert.NotEqual(song, Sound(Scenes.Songs[0]));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(Sound(Scenes.Songs[0])));
		Assert.Equal(0, Hits.childCount);
		Assert.Equal(1f, Health);
	}

	[Fact]
	public void CursorFollowsTheMouseAndPulsesOnClick()
	{
		Load(2);
		var cursor = Find("Cursor").transform;
		// The cursor takes the mouse position as given, and the click plays ClickParticles.
		Engine.Mouse(400, 300);
		Engine.Press(KeyCode.Mouse0);
		Assert.Equal(400f, cursor.position.x);
		Assert.Equal(300f, cursor.position.y);
		Assert.True(Find<ParticleSystem>("ClickParticles").isPlaying);
		// Over 20 frames the scale dips to 0.86, overshoots to 1.032 and rests at 1.
		var scales = Enumerable.Range(0, 20).Select(i =>
		{
			Engine.Frame();
			return cursor.localScale.x;
		}).ToArray();
		Assert.Equal(0.86f, scales.Min(), 4);
		Assert.Contains(scales, x => System.Math.Abs(x - 1.032f) < 1e-4);
		Assert.Equal(1f, scales.Last());
	}

	[Fact]
	public void FluxChartFollowsTheSpectralFluxAndItsKeyTogglesIt()
	{
		Load(2);
		SoundManager.Instance.OsuCase.StartLevel(1);
		Engine.Run(3);
		var beat = Find<BeatDetection>("BeatDetection");
		// After 3 s of music the beat threshold is above zero, and F shows the flux details.
		Assert.True(beat.Threshold > 0);
		var details = Find("FluxDetails");
		Engine.Press(KeyCode.F);
		Assert.True(details.activeSelf);
		var chart = Find<LineArrayRenderer>("FluxChart");
		var line = chart.GetComponent<LineRenderer>();
		Engine.Run(1);
		var before = Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray();
		Engine.Frame();
		Assert.Equal(50, chart.data.Length);
		for (int i = 0; i < 50; i++)
		{
			var target = chart.transform.position + new Vector3(i * 0.1f, chart.data[i] * 0.1f, 0);
			// Each point moves a sixth of the way to its target per frame, the target being the
			// chart position plus i times 0.1 across and data[i] times 0.1 up; from y 0 toward a
			// target of 0.6, a point lands at 0.1.
			Assert.Equal(before[i].y + (target.y - before[i].y) / 6, line.GetPosition(i).y, 4);
		}
		// The threshold line sits at Threshold scaled by the same 0.1, and a second F hides the
		// details.
		Assert.Equal(beat.Threshold * 0.1f, Find("ThresholdLine").transform.localPosition.y, 5);
		Engine.Press(KeyCode.F);
		Assert.False(details.activeSelf);
	}
}
