/*
 * Resets the world rotation of each listed RectTransform to identity, cancelling any rotation from
 * its parents.
 */
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.osu_.Hit
{
    public class HitCompensateRot : MonoBehaviour
    {
        [SerializeField] private RectTransform[] compensate;

        public void Compensate()
        {
            compensate.ForEach(rect => rect.rotation = Quaternion.identity);
        }
    }
}
