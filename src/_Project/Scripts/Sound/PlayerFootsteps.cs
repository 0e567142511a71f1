/*
 * Drives a 3D footsteps event from the player's movement. A smoothed Speed parameter follows
 * velocity and running. Playback restarts on a fresh instance when the player moves and stops with
 * a fade-out otherwise.
 */
using EvolveGames;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace _Project.Scripts.Sound
{
    public class PlayerFootsteps : MonoBehaviour
    {
        [SerializeField] private PlayerController playerController;

        private EventInstance _footsteps;

        /// <summary>
        /// Smoothed value sent to the event's Speed parameter. It eases toward its target at 4
        /// units per second.
        /// </summary>
        private float _speed;
        
        private void Start()
        {
            _footsteps = RuntimeManager.CreateInstance("event:/Player/Footsteps");
            _footsteps.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
            _footsteps.start();
            // Starts paused, so an instance exists from the first frame without sounding.
            _footsteps.setPaused(true);
        }

        private void Update()
        {
            // For example, a velocity of 3 with MaxSpeed 6 gives 0.5, or 1.5 when running, and the
            // target below becomes 2.5. While velocity stays at or below MaxSpeed, walking targets
            // 1 to 2 and running 2 to 3.
            var speed = (playerController.Velocity / playerController.MaxSpeed);
            if (playerController.IsRunning)
            {
                speed += 1;
            }

            var isMove = playerController.Velocity > 0.01f;

            if (!isMove)
            {
                // Eases to 0 when still. Going from 2 down to 0 takes half a second.
                _speed = Mathf.MoveTowards(_speed, 0, Time.deltaTime * 4f);
            }
            else
            {
                _speed = Mathf.MoveTowards(_speed, speed + 1, Time.deltaTime * 4f);
            }
            
            // Also stops when movement is locked, for example during an encounter, even if
            // velocity is non-zero.
            if (isMove && playerController.canMove)
            {
                _footsteps.getPlaybackState(out var state);
                // After a fade-out stop the instance cannot be restarted, so the old one is released
                // and a new one is created.
                if (state is PLAYBACK_STATE.STOPPED or PLAYBACK_STATE.STOPPING)
                {
                    _footsteps.release();
                    _footsteps = RuntimeManager.CreateInstance("event:/Player/Footsteps");
                    // The 3D position is set only when an instance is created, not each frame.
                    _footsteps.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
                    _footsteps.start();
                }
            }
            else
            {
                // Called every frame while idle. The stop request fades the sound out, and the
                // restart check above then picks a new instance.
                _footsteps.stop(STOP_MODE.ALLOWFADEOUT);
            }
            
            _footsteps.setParameterByName("Speed", _speed);
        }
    }
}
