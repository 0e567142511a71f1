using System.Collections.Generic;
using UnityEngine;

namespace _Code.Scripts.VFX
{
    /// <summary>
    /// Pushes a fog's particles out of a circle around what it watches: the player, or the creature
    /// that NewView points it at until ReturnView.
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystem_FogAvoidPlayer : MonoBehaviour
    {
        public static readonly List<ParticleSystem_FogAvoidPlayer> Instances = new List<ParticleSystem_FogAvoidPlayer>();

        [SerializeField] private Transform player;
        [SerializeField] private float strength = 2f;
        [SerializeField] private float radius = 4f;

        private ParticleSystem _system;
        private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[0];
        private Transform _target;
        private float _strength;
        private float _radius;

        private void Awake()
        {
            _system = GetComponent<ParticleSystem>();
            ReturnView();
        }

        private void OnEnable()
        {
            Instances.Add(this);
        }

        private void OnDisable()
        {
            Instances.Remove(this);
        }

        public void NewView(Transform target, float strength, float radius)
        {
            _target = target;
            _strength = strength;
            _radius = radius;
        }

        public void ReturnView()
        {
            NewView(player, strength, radius);
        }

        private void LateUpdate()
        {
            if (_target == null) return;

            if (_particles.Length != _system.particleCount)
                _particles = new ParticleSystem.Particle[_system.particleCount];
            var count = _system.GetParticles(_particles);
            var centre = _target.position;

            for (var i = 0; i < count; i++)
            {
                // Only the ground plane counts, so the fog opens a circle around the target.
                var away = _particles[i].position - centre;
                away.y = 0f;
                var distance = away.magnitude;
                if (distance >= _radius) continue;

                // The deeper a particle sits inside the radius, the faster it is pushed out.
                _particles[i].position += away.normalized * ((_radius - distance) * _strength * Time.deltaTime);
            }

            _system.SetParticles(_particles, count);
        }
    }
}
