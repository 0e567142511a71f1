/*
 * Each frame, moves this object vertically to beatDetectionAlgorithm's Threshold scaled by
 * multiplier, keeping local x and setting local z to zero.
 */
using UnityEngine;

public class ThresholdLine : MonoBehaviour
{
    [SerializeField] BeatDetection beatDetectionAlgorithm;
    [SerializeField] float multiplier = 0.1f;
    // Update is called once per frame
    void Update()
    {
        transform.localPosition = new Vector2(transform.localPosition.x, beatDetectionAlgorithm.Threshold * multiplier);
    }
}
