/*
 * Xunit tests for the boot, title and world flow. Each test starts from an empty world set up by
 * World, loads a build scene with Load and drives it only through held keys, presses and elapsed
 * engine time. Assertions read the cursor state, the active build index, UI text and alpha, and
 * FMOD event instances with their parameters. Build index 0 is loaded first and hands over to
 * index 1, the title, which leads to index 2, the walkable world.
 */
using System.Linq;
using _Project.Scripts.Dialog;
using _Project.Scripts.Managers;
using EvolveGames;
using FMOD.Studio;
using FMODUnity;
using SmnStyleHardline.Core;
using TMPEffects.Components;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FlowTests : World
{
	[Fact]
	public void BootHidesTheCursorKeepsItselfAndLoadsTheTitle()
	{
		// Boot is expected to switch straight to build index 1 while its Bootstrap object stays in
		// the hierarchy next to the title's objects.
		Load(0);
		Assert.False(Cursor.visible);
		Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
		Assert.Equal(3f, SSHStyleManager.API.Outline.ColorOutlineStrength);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.NotNull(Find("Bootstrap"));
		Assert.NotNull(Find("Title"));
	}

	[Fact]
	public void HoldingEscapeCountsDownRefillsWhenLetGoAndQuitsTheTitle()
	{
		Load(0);
		var esc = Find<TextMeshProUGUI>("EscText");
		var quits = 0;
		// Quitting is counted through the event so the test can tell whether and when it fired.
		Application.quitting += () => quits++;
		// Hold releases the key and the next Hold presses it again with no time run in between, so
		// the countdown sees one 0.5 s press: ">>>" after 0.1 s and ">>" by 0.5 s.
		Hold(KeyCode.Escape, 0.1f);
		Assert.Equal(">>>", esc.text);
		Assert.False(esc.GetComponent<TMPWriter>().enabled);
		Hold(KeyCode.Escape, 0.4f);
		Assert.Equal(">>", esc.text);
		// After 0.2 s with the key up, the text is cleared and the writer is enabled again.
		Engine.Run(0.2f);
		Assert.Equal("", esc.text);
		Assert.True(esc.GetComponent<TMPWriter>().enabled);

		// Holding for 2.05 s gets the countdown to ">" without quitting; the quit only fires
		// within the 0.25 s that follow the release.
		Hold(KeyCode.Escape, 2.05f);
		Assert.Equal(">", esc.text);
		Assert.Equal(0, quits);
		Engine.Run(0.25f);
		Assert.Equal(1, quits);
	}

	[Fact]
	public void HoldingEscapeInTheWorldGoesBackToTheTitle()
	{
		Load(0);
		// Jumps from the boot straight to the world, and one frame starts it before the hold.
		SceneManager.LoadScene(2);
		Engine.Frame();
		Hold(KeyCode.Escape, 2.05f);
		// This is the same hold length as the quit on the title: the world is still active when
		// the key goes up, and the title is back 0.25 s later with the countdown text cleared.
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Engine.Run(0.25f);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("", Find<TextMeshProUGUI>("EscText").text);
	}

	[Fact]
	public void TitleCountsFourPressesThenLoadsTheWorld()
	{
		Load(0);
		// Running 1.2 s lets the press hint reach full alpha before the first press.
		Engine.Run(1.2f);
		var click = Find<TextMeshProUGUI>("XClick");
		Assert.Equal("(4x)", click.text);
		Assert.Equal(1f, click.color.a, 3);
		// Select is lazy, so the presses happen in order inside ToArray and each text is read
		// right after its own press; Space and the left mouse button both count down.
		var seen = new[] { KeyCode.Space, KeyCode.Mouse0, KeyCode.Space, KeyCode.Space }.Select(key =>
		{
			Engine.Press(key);
			return click.text;
		});
		Assert.Equal(new[] { "(3x)", "(2x)", "(1x)", "(0x)" }, seen.ToArray());
		// Outline strength goes from 3, set at boot, to 0.11 once the fourth press loads the
		// world.
		Assert.Equal(0.11f, SSHStyleManager.API.Outline.ColorOutlineStrength);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void DialogZoneShowsItsMessageForTheTimeItsLengthGives()
	{
		Load(2);
		var message = Find<TextMeshProUGUI>("Message");
		var canvas = Find<CanvasGroup>("Dialog");
		// Walking forward for 1.5 s enters the dialog zone.
		Hold(KeyCode.W, 1.5f);
		Assert.Equal("Something moves in the fog.", message.text);
		Engine.Run(0.4f);
		Assert.Equal(1f, canvas.alpha, 2);
		// The message has 27 characters and stays up 0.2 s for each, 5.4 s after the 0.4 s
		// fade-in, after which the text and canvas clear.
		Engine.Run(27 * 0.2f);
		Assert.Equal("", message.text);
		Assert.Equal(0f, canvas.alpha, 2);

		// With the locale reset to null, leaving the zone and walking back in shows the fallback
		// "no message".
		Find<DialogBox>("DialogBox").UpdateLocale(null);
		Hold(KeyCode.S, 1);
		Hold(KeyCode.W, 1);
		Assert.Equal("no message", message.text);
	}

	[Fact]
	public void AmbienceStartsWithItsVolumesAndTheNoiseZoneQuietsIt()
	{
		Load(2);
		var ambience = Sound(Scenes.Ambience);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(ambience));
		Assert.Equal(2f, Parameter(ambience, "Amb_Int"));
		var sound = SoundManager.Instance;
		// Setting 1.2 leaves 0.4, and -0.1 leaves SFX at 0.75 instead of 0, so out-of-range values
		// are dropped rather than clamped.
		sound.BgVolume = 0.4f;
		sound.BgVolume = 1.2f;
		sound.SfxVolume = -0.1f;
		Assert.Equal(0.4f, sound.BgVolume);
		Assert.Equal(0.75f, sound.SfxVolume);
		// Walking forward for 3.3 s reaches the noise zone, which takes Amb_Int from 2 to 0.
		Hold(KeyCode.W, 3.3f);
		Assert.Equal(0f, Parameter(ambience, "Amb_Int"));
	}

	[Fact]
	public void FootstepsFollowTheWalkAndStopWhenStill()
	{
		Load(2);
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(Sound(Scenes.Footsteps)));
		Engine.Key(KeyCode.W, true);
		Engine.Run(0.2f);
		var steps = Sound(Scenes.Footsteps);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(steps));
		// Speed ramps up: 0.7 to 0.9 after 0.2 s, 1.5 by 0.5 s of walking, and 3 after 0.5 s with
		// Shift held.
		Assert.InRange(Parameter(steps, "Speed"), 0.7f, 0.9f);
		Engine.Run(0.3f);
		Assert.Equal(1.5f, Parameter(steps, "Speed"), 3);
		Engine.Key(KeyCode.LeftShift, true);
		Engine.Run(0.5f);
		Assert.Equal(3f, Parameter(steps, "Speed"), 3);
		Engine.Key(KeyCode.W, false);
		Engine.Run(0.25f);
		// Letting go stops the event within 0.25 s while Speed has only fallen to about 2.
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(steps));
		Assert.Equal(2f, Parameter(steps, "Speed"), 1);
		Engine.Key(KeyCode.W, true);
		Engine.Frame(2);
		// Walking again creates a new instance, and the stopped one is gone from
		// RuntimeManager.Created.
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(Sound(Scenes.Footsteps)));
		Assert.DoesNotContain(steps, RuntimeManager.Created);
	}

	[Fact]
	public void MeetingTheRabbitRunsItsLevelAndGivesTheWorldBack()
	{
		Load(2);
		// Thresholds of 99 keep the band triggers silent so the rabbit's level spawns no hits.
		Engine.Set(Find<ThesholdTrigger>("BassTrigger"), "threshold", 99f);
		Engine.Set(Find<ThesholdTrigger>("SnareTrigger"), "threshold", 99f);
		var player = Find<PlayerController>("Player");
		var rabbit = Find("Rabbit").transform;
		var sprite = Find<SpriteRenderer>("Sprite");
		var fog = Find<ParticleSystem>("Fog1");
		var ambience = Sound(Scenes.Ambience);
		// Five seconds of walking forward reaches the rabbit and takes movement away.
		Hold(KeyCode.W, 5);
		Assert.False(player.canMove);
		Engine.Run(3);
		Assert.Equal(1f, sprite.color.a);
		// Fog is pushed more than 15 units from the rabbit on the ground plane while song 0 plays
		// and the ambience is paused.
		Assert.True(Distances(fog, rabbit).Min() > 15);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(Sound(Scenes.Songs[0])));
		ambience.getPaused(out var paused);
		Assert.True(paused);
		new GameObject("Stone", typeof(BoxCollider)).transform.position = rabbit.position;

		// Running 32 s outlasts the level; afterwards movement, the ambience with Amb_Int at 2 and
		// the faded-out sprite are all back.
		Engine.Run(32);
		Assert.True(player.canMove);
		ambience.getPaused(out paused);
		Assert.False(paused);
		Assert.Equal(2f, Parameter(ambience, "Amb_Int"));
		Assert.Equal(0f, sprite.color.a);
		// Newly emitted fog keeps more than 3.9 units from the player yet drifts back within 12
		// units of the rabbit.
		fog.Emit(60);
		Engine.Run(2);
		Assert.True(Distances(fog, player.transform).Min() > 3.9f);
		Assert.True(Distances(fog, rabbit).Min() < 12);
	}

	/// <summary>
	/// Returns the horizontal distance of each live particle from a transform on the x/z plane,
	/// ignoring height; the buffer is sized to particleCount so GetParticles fills every slot.
	/// </summary>
	static float[] Distances(ParticleSystem fog, Transform from)
	{
		var particles = new ParticleSystem.Particle[fog.particleCount];
		fog.GetParticles(particles);
		return particles.Select(p => new Vector2(p.position.x - from.position.x, p.position.z - from.position.z).magnitude).ToArray();
	}
}
