/*
 * Wraps one looping ambience event whose noise is driven by the Amb_Int parameter. Initialize must
 * run before the other methods.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace _Project.Scripts.Sound
{
    public class MusicLoop
    {
        private EventInstance _amb;
        public void Initialize()
        {
            _amb = RuntimeManager.CreateInstance("event:/Music/Amb+Noise");
            _amb.start();
            // 2 is the quiet state that KillNoise restores, and CallNoise sets 0.
            _amb.setParameterByName("Amb_Int", 2f);
        }

        public void SetPauseAmb(bool pause)
        {
            _amb.setPaused(pause);
        }
        
        public void CallNoise()
        {
            _amb.setParameterByName("Amb_Int", 0f);
        }

        public void KillNoise()
        {
            _amb.setParameterByName("Amb_Int", 2f);
        }
    }
}
