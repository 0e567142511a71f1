using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Sound;
using UnityEngine;

/// <summary>
/// Onset detection by spectral flux: a frame's flux is how much every bin rose since the previous
/// spectrum, summed. Threshold is the mean flux of the last windowSize frames times sensitivity,
/// so it adapts to how busy the music is. The recent flux values are drawn by the flux chart.
/// </summary>
public class BeatDetection : MonoBehaviour
{
    [SerializeField] private LineArrayRenderer fluxChart;
    [SerializeField] private int windowSize = 50;
    [SerializeField] private float sensitivity = 1.5f;

    public float Threshold { get; private set; }

    private readonly Queue<float> _flux = new Queue<float>();
    private float[] _previous;

    void Update()
    {
        var spectrum = FmodSpectrumProvider.Instance.Spectrum;
        if (spectrum == null) return;

        var flux = 0f;
        if (_previous != null)
        {
            for (var i = 0; i < spectrum.Length && i < _previous.Length; i++)
            {
                flux += Mathf.Max(0f, spectrum[i] - _previous[i]);
            }
        }
        _previous = spectrum;

        _flux.Enqueue(flux);
        if (_flux.Count > windowSize) _flux.Dequeue();

        Threshold = _flux.Average() * sensitivity;
        fluxChart.data = _flux.ToArray();
    }
}
