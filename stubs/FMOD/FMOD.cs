// Stand-in for FMOD for Unity (FMOD, FMOD.Studio, FMODUnity). The banks are events that the host or
// a test registers by path (RuntimeManager.AddEvent: length in ms, looping, and for music its
// spectrum over time). An EventInstance starts, stops, pauses, keeps its parameters, advances its
// timeline with game time and reports its playback state; a released one is destroyed at the next
// update once it is stopped. The master channel group's FFT DSP answers parameter 4 with a
// DSP_PARAMETER_FFT in unmanaged memory, window size / 2 bins, summed from the events playing.
// Creating an unknown event throws, as FMOD for Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
	public enum RESULT { OK, ERR_INVALID_HANDLE }

	public enum DSP_TYPE { FFT }

	public struct VECTOR
	{
		public float x, y, z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
	}

	public struct System
	{
		public RESULT createDSPByType(DSP_TYPE type, out DSP dsp)
		{
			dsp = new DSP { fft = new Fft() };
			return RESULT.OK;
		}

		public RESULT getMasterChannelGroup(out ChannelGroup channelgroup)
		{
			channelgroup = new ChannelGroup();
			return RESULT.OK;
		}
	}

	public struct ChannelGroup
	{
		public RESULT addDSP(int index, DSP dsp)
		{
			if (dsp.fft is null) return RESULT.ERR_INVALID_HANDLE;
			dsp.fft.attached = true;
			return RESULT.OK;
		}

		public RESULT removeDSP(DSP dsp)
		{
			if (dsp.fft is null) return RESULT.ERR_INVALID_HANDLE;
			dsp.fft.attached = false;
			return RESULT.OK;
		}
	}

	public struct DSP
	{
		internal Fft fft;

		public RESULT setParameterInt(int index, int value)
		{
			if (fft is null) return RESULT.ERR_INVALID_HANDLE;
			if (index == 0) fft.window = value;
			return RESULT.OK;
		}

		public RESULT getParameterData(int index, out IntPtr data, out uint length)
		{
			data = IntPtr.Zero;
			length = 0;
			if (fft is null || index != 4) return RESULT.ERR_INVALID_HANDLE;
			if (fft.attached) data = fft.Write(out length);
			return RESULT.OK;
		}

		public RESULT release()
		{
			if (fft is null) return RESULT.ERR_INVALID_HANDLE;
			fft.Free();
			return RESULT.OK;
		}
	}

	internal sealed class Fft
	{
		/// <summary>
		/// The FFT always assumes 48 kHz, where FMOD uses the system's output rate.
		/// </summary>
		internal const float SampleRate = 48000;
		internal int window = 2048;
		internal bool attached;
		IntPtr buffer;
		int size;

		internal IntPtr Write(out uint length)
		{
			int bins = window / 2, head = 8 + 32 * IntPtr.Size;
			var playing = FMODUnity.RuntimeManager.Created.Select(e => e.voice).Where(v => v.Audible).ToList();
			length = (uint)(head + bins * 4);
			if (size < length)
			{
				buffer = Marshal.AllocHGlobal((int)length);
				size = (int)length;
			}
			Marshal.WriteInt32(buffer, 0, bins);
			Marshal.WriteInt32(buffer, 4, playing.Count > 0 ? 1 : 0);
			for (int i = 0; i < 32; i++) Marshal.WriteIntPtr(buffer, 8 + i * IntPtr.Size, i == 0 ? buffer + head : IntPtr.Zero);
			var spectrum = new float[bins];
			foreach (var voice in playing)
				for (int b = 0; b < bins; b++) spectrum[b] += voice.sound.spectrum((int)voice.position, b * SampleRate / window);
			Marshal.Copy(spectrum, 0, buffer + head, bins);
			return buffer;
		}

		internal void Free()
		{
			if (size > 0) Marshal.FreeHGlobal(buffer);
			size = 0;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DSP_PARAMETER_FFT
	{
		public int length;
		public int numchannels;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] IntPtr[] channels;

		public float[][] spectrum
		{
			get
			{
				var result = new float[numchannels][];
				for (int i = 0; i < numchannels; i++)
				{
					result[i] = new float[length];
					Marshal.Copy(channels[i], result[i], 0, length);
				}
				return result;
			}
		}
	}
}

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT }

	public enum PLAYBACK_STATE { PLAYING, STOPPED, STOPPING }

	internal sealed class Sound
	{
		internal string path;
		internal int length;
		internal bool loops;
		internal Func<int, float, float> spectrum;
	}

	internal sealed class Voice
	{
		internal Sound sound;
		internal double position;
		internal PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
		internal bool paused, released;
		internal ATTRIBUTES_3D attributes;
		internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		internal bool Audible => state == PLAYBACK_STATE.PLAYING && !paused && sound.spectrum != null;

		internal void Advance(float deltaTime)
		{
			if (state != PLAYBACK_STATE.PLAYING || paused) return;
			position += deltaTime * 1000;
			if (position < sound.length) return;
			if (sound.loops) position %= sound.length;
			else
			{
				position = sound.length;
				state = PLAYBACK_STATE.STOPPED;
			}
		}
	}

	public struct EventDescription
	{
		internal Sound sound;

		public RESULT getLength(out int length)
		{
			length = sound?.length ?? 0;
			return sound is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT getPath(out string path)
		{
			path = sound?.path;
			return sound is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}

	public struct EventInstance
	{
		internal Voice voice;

		RESULT Use(Action<Voice> action)
		{
			if (voice is null) return RESULT.ERR_INVALID_HANDLE;
			action(voice);
			return RESULT.OK;
		}

		public RESULT start() => Use(v =>
		{
			v.state = PLAYBACK_STATE.PLAYING;
			v.position = 0;
		});

		/// <summary>
		/// The mode is ignored and the state goes straight to STOPPED, while FMOD with ALLOWFADEOUT
		/// reports STOPPING until any fade-out ends.
		/// </summary>
		public RESULT stop(STOP_MODE mode) => Use(v => v.state = PLAYBACK_STATE.STOPPED);
		public RESULT release() => Use(v => v.released = true);
		public RESULT setPaused(bool paused) => Use(v => v.paused = paused);
		/// <summary>
		/// The attributes are only stored: nothing here pans or attenuates by position, as FMOD
		/// does for spatialized events.
		/// </summary>
		public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Use(v => v.attributes = attributes);
		public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => Use(v => v.parameters[name] = value);

		public RESULT getPaused(out bool paused)
		{
			paused = voice?.paused ?? false;
			return Use(v => { });
		}

		/// <summary>
		/// A name that was never set reads 0 with OK here, whereas FMOD gives the parameter's
		/// defined default and fails for a name the event does not have.
		/// </summary>
		public RESULT getParameterByName(string name, out float value)
		{
			value = 0;
			if (voice is null) return RESULT.ERR_INVALID_HANDLE;
			voice.parameters.TryGetValue(name, out value);
			return RESULT.OK;
		}

		public RESULT getTimelinePosition(out int position)
		{
			position = (int)(voice?.position ?? 0);
			return Use(v => { });
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = voice?.state ?? PLAYBACK_STATE.STOPPED;
			return Use(v => { });
		}

		public RESULT getDescription(out EventDescription description)
		{
			description = new EventDescription { sound = voice?.sound };
			return Use(v => { });
		}
	}
}

namespace FMODUnity
{
	public class EventNotFoundException : Exception
	{
		public EventNotFoundException(string path) : base("FMOD event not found: " + path) { }
	}

	public static class RuntimeManager
	{
		static readonly Dictionary<string, Sound> banks = new Dictionary<string, Sound>();

		/// <summary>Every event instance created and not yet destroyed by release, in order.</summary>
		public static readonly List<EventInstance> Created = new List<EventInstance>();

		public static FMOD.System CoreSystem => new FMOD.System();

		/// <summary>Registers an event of the banks; spectrum gives the magnitude at a timeline position (ms) and a frequency (Hz).</summary>
		public static void AddEvent(string path, int lengthMs, bool loops, Func<int, float, float> spectrum = null) =>
			banks[path] = new Sound { path = path, length = lengthMs, loops = loops, spectrum = spectrum };

		public static EventInstance CreateInstance(string path)
		{
			if (!banks.TryGetValue(path, out var sound)) throw new EventNotFoundException(path);
			var instance = new EventInstance { voice = new Voice { sound = sound } };
			Created.Add(instance);
			return instance;
		}

		internal static void Advance(float deltaTime)
		{
			Created.RemoveAll(e => e.voice.released && e.voice.state == PLAYBACK_STATE.STOPPED);
			Created.ForEach(e => e.voice.Advance(deltaTime));
		}

		internal static void Reset()
		{
			banks.Clear();
			Created.Clear();
		}
	}

	public static class RuntimeUtils
	{
		public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go)
		{
			var p = go.transform.position;
			return new FMOD.ATTRIBUTES_3D { position = new FMOD.VECTOR { x = p.x, y = p.y, z = p.z } };
		}
	}
}
