/*
 * Holds background-music and sound-effect volume levels limited to the range 0 to 1. On Unity's
 * Start it publishes itself as Instance, sets default levels, and creates and initializes the
 * MusicLoop and OsuCase objects.
 */
using UnityEngine;
using _Project.Scripts.Sound;

namespace _Project.Scripts.Managers
{
	public class SoundManager : MonoBehaviour
	{
		public static SoundManager Instance { get; private set; }

		public MusicLoop MusicLoop { get; private set; }
		public OsuCase OsuCase { get; private set; }

		public float BgVolume 
		{
			get => _bgVolume;
			set
			{
				// Out-of-range values are ignored and the previous level is kept; for example,
				// setting 1.5 leaves the volume at 1.
				if (value > 1 || value < 0)
					return;

				_bgVolume = value;
			}
		}
		public float SfxVolume 
		{
			get => _sfxVolume;
			set
			{
				if (value > 1 || value < 0)
					return;

				_sfxVolume = value;
			}
		}

		private float _bgVolume;
		private float _sfxVolume;

		/// <summary>
		/// Instance, MusicLoop and OsuCase stay null until Start has run.
		/// </summary>
		private void Start()
		{
			Instance = this;

			//기본 볼륨
			_bgVolume = 1f;
			_sfxVolume = 0.75f;

			MusicLoop = new MusicLoop();
			MusicLoop.Initialize();

			OsuCase = new OsuCase();
			OsuCase.Initialize();
		}
	}
}
