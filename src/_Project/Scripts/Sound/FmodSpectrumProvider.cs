/*
 * Publishes the master mix's frequency spectrum through a static Instance. An FFT DSP is created
 * in Start and attached to the master channel group. Update copies the first channel's spectrum
 * into Spectrum, and OnDestroy detaches and frees the DSP.
 */
using System;
using System.Runtime.InteropServices;
using FMOD;
using UnityEngine;

namespace _Project.Scripts.Sound
{
    public class FmodSpectrumProvider : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so readers in other Start methods find it. The last instance to wake wins.
        /// </summary>
        public static FmodSpectrumProvider Instance;

        /// <summary>
        /// Stays null until the DSP returns data.
        /// </summary>
        public float[] Spectrum { get; private set; }

        private DSP _fft;
        private DSP_PARAMETER_FFT _fftData;

        private ChannelGroup _channelGroup;

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            FMODUnity.RuntimeManager.CoreSystem.createDSPByType(DSP_TYPE.FFT, out _fft);
            _fft.setParameterInt(0, 1024); // размер FFT
            _fft.setParameterInt(1, 3);
            FMODUnity.RuntimeManager.CoreSystem.getMasterChannelGroup(out _channelGroup);
            // Index 0 places the FFT at the head of the master group's DSP chain.
            _channelGroup.addDSP(0, _fft);
        }

        private void OnDestroy()
        {
            _channelGroup.removeDSP(_fft);
            _fft.release();
        }

        void Update()
        {
            // The data read from this parameter index is marshalled below as the FFT result
            // structure.
            _fft.getParameterData(4, out var data, out var length);

            if (data == IntPtr.Zero) return;

            _fftData = Marshal.PtrToStructure<DSP_PARAMETER_FFT>(data);

            // Only the first channel's spectrum is exposed.
            if (_fftData.spectrum.Length > 0)
                Spectrum = _fftData.spectrum[0];
        }
    }
}
