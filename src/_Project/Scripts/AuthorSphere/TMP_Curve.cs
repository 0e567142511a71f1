/*
 * Bends a TextMeshPro label along a circular arc, redone every frame and also in the editor. Each
 * frame the text mesh is rebuilt flat, then each visible character's quad is moved to its own
 * origin, rotated and placed on the arc. Finally the changed vertices are pushed back to every
 * sub-mesh.
 */
using TMPro;
using UnityEngine;

namespace _Project.Scripts.AuthorSphere
{
    [ExecuteAlways] [RequireComponent(typeof(TMP_Text))]
    public class TMP_Curve : MonoBehaviour
    {
        /// <summary>
        /// Distance from the arc centre (this object's local origin) to each character's centre, in
        /// local text units.
        /// </summary>
        public float radius = 5f;
        /// <summary>
        /// Total angle in degrees spread across the characters, centred on the vertical axis.
        /// </summary>
        public float arcAngle = 180f;
        /// <summary>
        /// When true, the y offset is negated, so the arc bows downward instead of upward.
        /// </summary>
        public bool invert = false;
        private TMP_Text textComponent;

        void Awake()
        {
            textComponent = GetComponent<TMP_Text>();
        }

        public void Update() 
        {
            if (textComponent == null) return;

            // The mesh is regenerated flat from the text each frame, so the bending below starts
            // from clean vertices and does not add up over frames.
            textComponent.ForceMeshUpdate();
            var textInfo = textComponent.textInfo;
            var characterCount = textInfo.characterCount;
            
            if (characterCount == 0) return;

            // Slots are counted over all characters, including invisible ones such as spaces, so
            // they still take up angle. For example, 5 characters over 180 degrees give a step of
            // 45. With a single character the divisor is clamped to 1.
            var angleStep = arcAngle / Mathf.Max(1, characterCount - 1);
            // Character 0 starts at minus half the arc. With 180 degrees and 5 characters the
            // angles are -90, -45, 0, 45 and 90.
            var startAngle = -arcAngle / 2f;
           

            for (var i = 0; i < characterCount; i++)
            {
                if (!textInfo.characterInfo[i].isVisible)
                {
                    continue;
                }

                var materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
                var vertexIndex = textInfo.characterInfo[i].vertexIndex;

                var meshArr = textInfo.meshInfo[materialIndex].vertices;
                
                // Takes the midpoint of two opposite corners of the quad as the character's
                // centre.
                var charMid = (meshArr[vertexIndex] + meshArr[vertexIndex + 2]) / 2;

                // Сдвигаем вершины в локальную систему символа
                for (var j = 0; j < 4; j++)
                {
                    // Moves all four vertices so the quad's centre sits at the origin, which lets
                    // the rotation below turn it in place.
                    meshArr[vertexIndex + j] -= charMid;
                }

                var currentAngle = startAngle + (angleStep * i);
                var currentAngleRad = currentAngle * Mathf.Deg2Rad;
                // For example, with radius 5 at -90 degrees this gives x = -5, y = 0, and at 0
                // degrees x = 0, y = 5.
                var arcX = Mathf.Sin(currentAngleRad) * radius;
                var arcY = Mathf.Cos(currentAngleRad) * radius * (invert ? -1 : 1);
                
                var arcPosition = new Vector3(arcX, arcY, 0);
                // Tilts each character by the negative of its arc angle, so it leans along the
                // curve.
                var arcRotation = Quaternion.Euler(0, 0, -currentAngle);

                for (var j = 0; j < 4; j++)
                {
                    meshArr[vertexIndex + j] = (arcRotation * meshArr[vertexIndex + j]) + arcPosition;
                }
            }

            // Every material sub-mesh gets its edited vertex array back, because characters using
            // different fonts or materials live in separate meshes.
            for (var i = 0; i < textInfo.meshInfo.Length; i++)
            {
                textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                textComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
            }
        }
    }
}
