/*
 * Invokes OnTrigger on every frame in which audioSpectrum's value for bandName is at or above
 * threshold, so a level that stays high fires it once per frame, not once per crossing.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

public class ThesholdTrigger : MonoBehaviour
{
    [SerializeField] FrequencyBandName bandName;
    [SerializeField] float threshold;
    public UnityEvent OnTrigger;
    [SerializeField] private AudioSpectrum audioSpectrum;
    // Update is called once per frame
    void Update()
    {
        if(audioSpectrum.GetFrequencyBandValue(bandName) >= threshold)
        {
            OnTrigger?.Invoke();            
        }
    }
}
