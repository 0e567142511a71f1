using _Project.Scripts.Sound;
using UnityEngine;

/// <summary>
/// Turns the spectrum that FmodSpectrumProvider reads from the master mix into band values: the
/// mean magnitude of the bins whose frequency lies inside the band.
/// </summary>
public class AudioSpectrum : MonoBehaviour
{
    // FMOD mixes at 48 kHz, so the bins of a spectrum span 0 to 24 kHz.
    private const float SampleRate = 48000f;

    // Band i of FrequencyBandName runs from BandEdges[i] Hz up to BandEdges[i + 1] Hz.
    private static readonly float[] BandEdges = { 20f, 60f, 250f, 500f, 2000f, 4000f, 6000f, 20000f };

    /// <summary>
    /// 0 while there is no spectrum yet.
    /// </summary>
    public float GetFrequencyBandValue(FrequencyBandName band)
    {
        var spectrum = FmodSpectrumProvider.Instance == null ? null : FmodSpectrumProvider.Instance.Spectrum;
        if (spectrum == null) return 0f;

        var binWidth = SampleRate / 2f / spectrum.Length;
        var from = Mathf.CeilToInt(BandEdges[(int)band] / binWidth);
        var to = Mathf.Min(Mathf.CeilToInt(BandEdges[(int)band + 1] / binWidth), spectrum.Length) - 1;
        if (to < from) return 0f;

        var sum = 0f;
        for (var i = from; i <= to; i++)
        {
            sum += spectrum[i];
        }
        return sum / (to - from + 1);
    }
}
