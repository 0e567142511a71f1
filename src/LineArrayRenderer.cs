/*
 * Plots the values in data as a polyline on the attached LineRenderer, with points pointsDistance
 * apart along x and at height data[i] times multiplier. Start places the points at these offsets
 * directly. Each Update resizes the point count to match data and eases every point toward its
 * offset from the transform's position.
 */
using UnityEngine;

public class LineArrayRenderer : MonoBehaviour
{
    private LineRenderer lineRenderer;
    [SerializeField] private float pointsDistance;
    [SerializeField] private float lerpSpeed = 10;
    [SerializeField] private float multiplier = 0.1f;
    public float[] data = new float[] { };

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = data.Length;
        for (int i = 0; i < data.Length; i++)
        {
            Vector2 pos = new Vector2(i * pointsDistance, data[i] * multiplier);
            lineRenderer.SetPosition(i, pos);
        }
    }

    // Update is called once per frame
    void Update()
    {
        lineRenderer.positionCount = data.Length;
        for (int i = 0; i < data.Length; i++)
        {
            Vector2 pos = new Vector2(i * pointsDistance, data[i] * multiplier);
            Vector3 targetPos = transform.position + (Vector3)pos;
            // Each frame closes a fraction deltaTime times lerpSpeed of the remaining gap; with
            // lerpSpeed 10 at 60 fps, that is about a sixth.
            lineRenderer.SetPosition(i, Vector3.Lerp(lineRenderer.GetPosition(i), targetPos, Time.deltaTime * lerpSpeed));
        }
       
    }
}
