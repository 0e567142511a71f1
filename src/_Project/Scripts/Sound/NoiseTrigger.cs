/*
 * When the player enters this trigger, switches the shared ambience to its noise state.
 */
using _Project.Scripts.Managers;
using UnityEngine;

namespace _Project.Scripts.Sound
{
    public class NoiseTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                SoundManager.Instance.MusicLoop.CallNoise();
            }
        }
    }
}
