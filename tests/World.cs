using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: tests run one at a time, each from an empty world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World
{
	protected World()
	{
		Engine.Reset();
		Random.InitState(7);
		Scenes.Register();
	}

	/// <summary>Loads a scene of the build and runs the frame that starts it.</summary>
	protected static void Load(int scene)
	{
		SceneManager.LoadScene(scene);
		Engine.Frame(2);
	}

	protected static GameObject Find(string name) => Engine.Hierarchy.First(g => g.name == name);

	protected static T Find<T>(string name) => Find(name).GetComponent<T>();

	protected static void Hold(KeyCode key, float seconds)
	{
		Engine.Key(key, true);
		Engine.Run(seconds);
		Engine.Key(key, false);
	}

	/// <summary>The newest instance of an event.</summary>
	protected static EventInstance Sound(string path) => RuntimeManager.Created.Last(e =>
	{
		e.getDescription(out var d);
		d.getPath(out var p);
		return p == path;
	});

	protected static float Parameter(EventInstance e, string name)
	{
		e.getParameterByName(name, out var value);
		return value;
	}

	protected static PLAYBACK_STATE State(EventInstance e)
	{
		e.getPlaybackState(out var state);
		return state;
	}
}
