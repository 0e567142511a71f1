/*
 * Runs a rabbit encounter when the player touches its trigger. The player is frozen, the fog parts
 * and the sprite fades in. Then the rhythm game runs at this rabbit's level, and afterwards
 * control, music and fog are restored.
 */
using _Project.Scripts.osu_;
using _Project.Scripts.Sense;
using Cysharp.Threading.Tasks;
using EvolveGames;
using DG.Tweening;
using UnityEngine;
using _Project.Scripts.Managers;
using _Code.Scripts.VFX;

namespace _Project.Scripts.Rabbit
{
    public class RabbitEntity : MonoBehaviour
    {
        [SerializeField] private SenseType rewardType;
        [SerializeField] private float rewardValue = 0.3f;

        /// <summary>
        /// Level passed to the rhythm game when this rabbit is met.
        /// </summary>
        public int lvl = 1;
        
        private SpriteRenderer _sprite;
        private PlayerController _player;

        private void Start()
        {
            _sprite = GetComponentInChildren<SpriteRenderer>();
            // A zero-duration fade makes the sprite invisible straight away until the encounter
            // starts.
            _sprite.DOFade(0f, 0f);
        }

        private async void ShowView()
        {
            // Movement stays locked until HideView runs after the game ends.
            _player.canMove = false;

            ParticleSystem_FogAvoidPlayer.Instances.ForEach(p => p.NewView(transform, 1f, 20f));
            await _sprite.DOFade(1f, duration: 0.4f).SetEase(Ease.OutQuad).AsyncWaitForCompletion();
            
            _player.targetView = true;

            // Awaits the whole rhythm game, so HideView only runs once it finishes.
            await OsuController.Instance.RunGame(lvl);
            
            HideView();
        }
        
        private async void HideView()
        {
            _player.canMove = true;
            // Sets the ambient noise parameter back to its quiet value and unpauses the ambience.
            SoundManager.Instance.MusicLoop.KillNoise();
            SoundManager.Instance.MusicLoop.SetPauseAmb(false);
            ParticleSystem_FogAvoidPlayer.Instances.ForEach(p => p.ReturnView());
            await _sprite.DOFade(0f, duration: 0.2f).SetEase(Ease.OutQuad).AsyncWaitForCompletion();
        }
        
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                // The player reference is saved here, before ShowView uses it. Every later entry
                // into the trigger starts another encounter.
                _player = other.GetComponent<PlayerController>();
                ShowView();
            }
        }
    }
}
