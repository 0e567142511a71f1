/*
 * Turns this object to face the main camera each frame, in play mode and in the editor. Objects
 * farther than 25 units from the camera are left as they are.
 */
using UnityEngine;

namespace _Project.Scripts.Render
{
    [ExecuteAlways]
    public class SpriteBillboard : MonoBehaviour
    {
        /// <summary>
        /// Distance is checked in squared form against _sqrMaxDistance, which avoids a square root
        /// each frame.
        /// </summary>
        private const float MaxUpdateDistance = 25f;
        private Camera _cam;
        private float _sqrMaxDistance;
        private bool _updatedPos;
        
        private void Awake()
        {
            CacheCamera();
            _sqrMaxDistance = MaxUpdateDistance * MaxUpdateDistance;
        }

        /// <summary>
        /// Keeps the squared limit filled in the editor, where Awake may not have run yet.
        /// </summary>
        private void OnValidate()
        {
            _sqrMaxDistance = MaxUpdateDistance * MaxUpdateDistance;
        }

        private void CacheCamera()
        {
            // Camera.main can be null while no camera is tagged MainCamera, so caching is retried
            // from LateUpdate.
            if (_cam == null && Camera.main != null)
            {
                _cam = Camera.main;
            }
        }

        private void LateUpdate()
        {
            if (_cam == null)
            {
                CacheCamera();
                if (_cam == null) return;
            }

            var camPos = _cam.transform.position;
            var refPos = transform.position;
            
            if ((camPos - refPos).sqrMagnitude > _sqrMaxDistance)
            {
                return;
            }
            
            _updatedPos = true;
            var direction = camPos - refPos;
            // Points the object's forward axis from the camera through the object, so its face
            // turns toward the camera.
            transform.rotation = Quaternion.LookRotation(-direction);
        }
    }
}
