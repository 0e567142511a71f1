/*
 * Chooses successive on-screen spots for rhythm-game hit circles inside a padded playfield rect.
 * Each spot continues roughly along the previous direction at a random distance. After repeated
 * misses it falls back to a clamped spot and starts a short countdown. During that countdown later
 * spots land closer together and can carry a rotation.
 */
using UnityEngine;

namespace _Project.Scripts.osu_.Align
{
    public class HitPositioner : MonoBehaviour
    {
        [Header("Canvas")]
        [SerializeField] private RectTransform playfield;

        [Header("Distance")]
        [SerializeField] private float minDistance = 120f;
        /// <summary>
        /// Distance range, in playfield local units, between consecutive positions.
        /// </summary>
        [SerializeField] private float maxDistance = 300f;

        [Header("Direction Control")]
        [SerializeField] private float directionRandomness = 0.5f;

        [Header("Bounds Padding")]
        [SerializeField] private float padding = 100f;
        private Vector2 lastDirection = Vector2.right;

        private Vector2 lastPosition;

        private bool initialized;
        
        [SerializeField] [Header("Pos Difficult")]
        private float convergence = 1f;
        private float _calledDelay;

        /// <summary>
        /// Picks a random start point inside the padded rect. It runs on the first request and
        /// again after each failed attempt, and it keeps lastDirection.
        /// </summary>
        public void Initialize()
        {
            var rect = playfield.rect;

            lastPosition = new Vector2(
                Random.Range(rect.xMin + padding, rect.xMax - padding),
                Random.Range(rect.yMin + padding, rect.yMax - padding)
            );

            initialized = true;
        }

        void Update()
        {
            if (!initialized) return;
            // Counts down only after the first Initialize. The value can go below zero, which the
            // > 0 check treats as inactive.
            _calledDelay -= Time.deltaTime;
        }

        /// <summary>
        /// Returns x and y in playfield local space, and z as a rotation in degrees. z is non-zero
        /// only when getRot is set and the countdown is running.
        /// </summary>
        public Vector3 GetNextPosition(bool getRot = false)
        {
            if (!initialized)
                Initialize();

            var rect = playfield.rect;
            var rotation = 0f;
            for (int attempt = 0; attempt < 10; attempt++)
            {
                // 1. Направление с пластичностью
                var newDirection = (lastDirection + Random.insideUnitCircle * directionRandomness).normalized;

                // 2. Случайное расстояние
                var distance = Random.Range(minDistance, maxDistance);

                if (_calledDelay > 0)
                {
                    // For example, with convergence 1 and 0.5 s left, curveDiff is 1.5, so 300
                    // becomes 200 and the rotation is 180 degrees.
                    var curveDiff = 1 + _calledDelay / convergence;
                    distance = distance / curveDiff;
                    if (getRot)
                    {
                        rotation = 360 * _calledDelay / convergence;
                    }
                }
                
                // 3. Пробуем новую позицию
                var newPos = lastPosition + newDirection * distance;

                // The strict bounds check rejects points exactly on the padded edge.
                if (IsInside(newPos, rect))
                {
                    lastDirection = newDirection;
                    lastPosition = newPos;
                    return new Vector3(newPos.x, newPos.y, rotation);
                }

                // Moves to a fresh random start, so the next attempt steps from a new point.
                Initialize();
            }

            // 4. Ничего не нашли → ограничиваем границами
            var clamped = ClampToRect(lastPosition, rect);
            lastPosition = clamped;

            // Restarts the countdown, so the next requests give shorter jumps for convergence
            // seconds.
            _calledDelay = convergence;

            return new Vector3(clamped.x, clamped.y, rotation);
        }

        private bool IsInside(Vector2 pos, Rect rect)
        {
            return pos.x > rect.xMin + padding &&
                   pos.x < rect.xMax - padding &&
                   pos.y > rect.yMin + padding &&
                   pos.y < rect.yMax - padding;
        }

        private Vector2 ClampToRect(Vector2 pos, Rect rect)
        {
            var x = Mathf.Clamp(
                pos.x,
                rect.xMin + padding,
                rect.xMax - padding
            );

            var y = Mathf.Clamp(
                pos.y,
                rect.yMin + padding,
                rect.yMax - padding
            );

            return new Vector2(x, y);
        }
    }
}
