// The start: plays the engine's part for the game's scripts. It registers the build's scenes and
// banks, loads scene 0 and runs frames at 60 per second while it reads commands from standard
// input, and prints what the screen shows and the speakers play as it changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
	const string Help = "commands: press KEY[+KEY] | hold KEY[+KEY] SECONDS | mouse X Y | click X Y | wait SECONDS | look | quit";
	/// <summary>
	/// Last text reported for each label; a label not yet in the map counts as showing "", so only
	/// changes get printed.
	/// </summary>
	static readonly Dictionary<object, string> shown = new Dictionary<object, string>();
	/// <summary>
	/// Last state reported for each event instance; a missing entry counts as "stopped", so a sound
	/// that is created but never started prints nothing.
	/// </summary>
	static readonly Dictionary<object, string> heard = new Dictionary<object, string>();
	/// <summary>
	/// Starts at -1, which no build index equals, so the first Report always prints the scene that
	/// was loaded.
	/// </summary>
	static int scene = -1;
	static bool quit;

	static void Main()
	{
		// With the invariant culture, "0.5" parses and times print with a dot whatever the
		// machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		Scenes.Register();
		// The quitting event sets this flag. Both the command loop and Step check it, so a quit
		// during a frame ends the run after that frame is reported.
		Application.quitting += () => quit = true;
		SceneManager.LoadScene(0);
		// One frame runs before the prompt, so the first scene's texts and sounds are already
		// printed.
		Step(1);
		Console.WriteLine(Help);
		string line;
		while (!quit && (line = Console.ReadLine()) != null)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try
			{
				// The verb is lowered but the arguments are passed as typed; a false return, from
				// the quit verb, ends the loop.
				if (!Command(words[0].ToLowerInvariant(), words.Skip(1).ToArray())) break;
			}
			catch (FormatException)
			{
				Console.WriteLine(Help);
			}
			catch (IndexOutOfRangeException)
			{
				Console.WriteLine(Help);
			}
		}
	}

	static bool Command(string verb, string[] args)
	{
		switch (verb)
		{
			case "press":
				// A press holds the keys for exactly one frame.
				Hold(Keys(args[0]), 1);
				break;
			case "hold":
				Hold(Keys(args[0]), Frames(args[1]));
				break;
			case "mouse":
				Engine.Mouse(Number(args[0]), Number(args[1]));
				Step(1);
				break;
			case "click":
				Engine.Mouse(Number(args[0]), Number(args[1]));
				// The pointer is moved before the frame that holds Mouse0 runs, with no frame
				// between them.
				Hold(new[] { KeyCode.Mouse0 }, 1);
				break;
			case "wait":
				Step(Frames(args[0]));
				break;
			case "look":
				Look();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine(Help);
				break;
		}
		return true;
	}

	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
	/// <summary>
	/// Seconds become whole frames, rounded, and never fewer than one. At 60 frames per second, 0.5
	/// gives 30 frames, and 0 or 0.001 still gives 1.
	/// </summary>
	static int Frames(string seconds) => Math.Max(1, (int)Math.Round(Number(seconds) / Engine.FrameTime));
	/// <summary>
	/// Names match KeyCode without regard to case, so "leftshift" works. A name that is not a
	/// KeyCode throws FormatException, which Main turns into the help line.
	/// </summary>
	static KeyCode Key(string name) => Enum.TryParse<KeyCode>(name, true, out var key) ? key : throw new FormatException();
	/// <summary>
	/// KEY+KEY gives several keys, for example "w+leftshift" to run forward.
	/// </summary>
	static KeyCode[] Keys(string names) => names.Split('+').Select(Key).ToArray();

	static void Hold(KeyCode[] keys, int frames)
	{
		// Every key goes down before the first frame and up after the last, so combined keys
		// overlap for the whole hold.
		foreach (var key in keys) Engine.Key(key, true);
		Step(frames);
		foreach (var key in keys) Engine.Key(key, false);
	}

	static void Step(int frames)
	{
		// Stops early once quit is set, leaving the remaining frames unrun.
		for (int i = 0; i < frames && !quit; i++)
		{
			// An exception ends only that frame's work: it is printed, and the frame is still
			// reported.
			try { Engine.Frame(); }
			catch (Exception e) { Say($"error {e.GetType().Name}: {e.Message}"); }
			Report();
		}
	}

	/// <summary>
	/// Each line starts with game time, padded to seven characters with two decimals.
	/// </summary>
	static void Say(string what) => Console.WriteLine($"{Time.time,7:0.00} {what}");

	/// <summary>
	/// Full hierarchy path, for example "OsuCanvas/Board/User/Health".
	/// </summary>
	static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

	// Prints the scene loaded, each text that is shown or changes, each sound that starts, pauses or
	// stops, and the quit.
	static void Report()
	{
		if (SceneManager.GetActiveScene().buildIndex != scene)
			Say("scene " + (scene = SceneManager.GetActiveScene().buildIndex));
		foreach (var g in Engine.Hierarchy)
		{
			var label = g.GetComponent<TMP_Text>();
			if (label == null) continue;
			// A label on an inactive object counts as empty, so hiding it prints "cleared" and
			// showing it again prints its text.
			var now = g.activeInHierarchy ? label.text : "";
			shown.TryGetValue(label, out var before);
			if (now == (before ?? "")) continue;
			shown[label] = now;
			Say($"text {Path(g.transform)} " + (now == "" ? "cleared" : $"\"{now}\""));
		}
		foreach (var sound in RuntimeManager.Created)
		{
			var state = State(sound);
			heard.TryGetValue(sound, out var before);
			// A sound that was created stopped and is still stopped is skipped, so only starts,
			// pauses and stops print.
			if (state == (before ?? "stopped")) continue;
			heard[sound] = state;
			sound.getDescription(out var description);
			description.getPath(out var path);
			Say($"sound {path} {state}");
		}
		// Printed after the report of the frame in which quit was set.
		if (quit) Say("quit");
	}

	static string State(EventInstance sound)
	{
		sound.getPlaybackState(out var state);
		sound.getPaused(out var paused);
		// Anything but PLAYING, STOPPING included, reads as stopped; paused is only told apart
		// while playing.
		return state != PLAYBACK_STATE.PLAYING ? "stopped" : paused ? "paused" : "playing";
	}

	// Lists what is on screen: the active objects with their positions (UI in screen pixels), texts,
	// and the sounds playing with their parameters.
	static void Look()
	{
		// Only objects active in the hierarchy are listed, with world positions.
		foreach (var g in Engine.Hierarchy.Where(g => g.activeInHierarchy))
		{
			var line = $"{Path(g.transform)} at {g.transform.position}";
			var label = g.GetComponent<TMP_Text>();
			if (label != null) line += $" \"{label.text}\" alpha {label.color.a:0.##}";
			var group = g.GetComponent<CanvasGroup>();
			if (group != null) line += $" alpha {group.alpha:0.##}";
			var slider = g.GetComponent<Slider>();
			if (slider != null) line += $" value {slider.value:0.###} of {slider.maxValue:0.###}";
			var image = g.GetComponent<Image>();
			if (image != null && image.sprite != null) line += $" shows {image.sprite.name}";
			Console.WriteLine("  " + line);
		}
		foreach (var sound in RuntimeManager.Created.Where(s => State(s) != "stopped"))
		{
			sound.getDescription(out var description);
			description.getPath(out var path);
			// The parameter shown is picked by path: Amb_Int for the ambience, Speed for the
			// footsteps, and QTE_Star for anything else, which here means the songs.
			var parameter = path == Scenes.Ambience ? "Amb_Int" : path == Scenes.Footsteps ? "Speed" : "QTE_Star";
			sound.getParameterByName(parameter, out var value);
			Console.WriteLine($"  sound {path} {State(sound)} {parameter} {value:0.##}");
		}
	}
}
