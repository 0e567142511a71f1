/*
 * Plays a rhythm-level music event and drives its QTE_Star parameter. StartLevel and RepLevel
 * create a fresh instance. CaseChange raises the parameter toward 1, StopLevel drops it to a
 * random value, and GetDesc reports timeline progress.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace _Project.Scripts.Sound
{
    public class OsuCase
    {
        /// <summary>
        /// Remembers the last chosen event path, which RepLevel replays.
        /// </summary>
        private string level = "event:/QTE Sound/Loosing Myself";
        
        private EventInstance _case;
        
        public void Initialize()
        {
        }

        public void StartLevel(int lvl)
        {
            // Levels 1 to 3 pick an event. Any other number keeps the previous path.
            level = lvl switch
            {
                1 => "event:/QTE Sound/Loosing Myself",
                2 => "event:/QTE Sound/Foggy mind",
                3 => "event:/QTE Sound/The Last Efforts",
                _ => level
            };
            // The previous instance is stopped and released, and a new one is created.
            _case.stop(STOP_MODE.ALLOWFADEOUT);
            _case.release();
            _case = RuntimeManager.CreateInstance(level);
            _case.start();
            // QTE_Star starts at 1, so CaseChange returns true until StopLevel lowers it.
            _case.setParameterByName("QTE_Star", 1);
        }

        public void PassLevel()
        {
            _case.stop(STOP_MODE.ALLOWFADEOUT);
        }

        public float[] GetDesc()
        {
            _case.getTimelinePosition(out var position);
            _case.getDescription(out var description);
            description.getLength(out var length);
            // Returns position and length in milliseconds plus their ratio. For example, 30000 of
            // 120000 gives 0.25. If the length is 0, the ratio is infinite or NaN.
            var ratio = (float)position / length;
            return new float[] { position, length, ratio };
        }

        public void RepLevel()
        {
            _case.stop(STOP_MODE.ALLOWFADEOUT);
            _case.release();
            _case = RuntimeManager.CreateInstance(level);
            _case.start();
            _case.setParameterByName("QTE_Star", 1);
        }

        /// <summary>
        /// Reports true once QTE_Star is at or above 1. Otherwise it adds val and returns false.
        /// For example, 0.9 with val 0.05 sets 0.95 and returns false.
        /// </summary>
        public bool CaseChange(float val)
        {
            _case.getParameterByName("QTE_Star", out var param);
            if (param >= 1f)
            {
                return true;
            }
            _case.setParameterByName("QTE_Star", param+val);
            return false;
        }

        public void StopLevel()
        {
            // Sets the parameter to a random value from 0.8 to 0.95, below the threshold
            // CaseChange checks.
            _case.setParameterByName("QTE_Star", Random.Range(0.8f, 0.95f));
        }
    }
}
