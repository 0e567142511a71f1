/*
 * Drives the first material's _Cutoff with the sine of elapsed time times speed, so it swings
 * between -1 and 1, starting at 0. With speed 0.5, one cycle takes about 12.6 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_DissolveOverTime : MonoBehaviour
{
    private MeshRenderer meshRenderer;
    public float speed = .5f;
    private float t;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        Material[] mats = meshRenderer.materials;
        mats[0].SetFloat("_Cutoff", Mathf.Sin(t * speed));
        t += Time.deltaTime;
        meshRenderer.materials = mats;
    }
}
