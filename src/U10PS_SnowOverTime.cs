using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_SnowOverTime : MonoBehaviour
{
    private MeshRenderer meshRenderer;
    public float speed = .6f;
    private float totalTime;

    // Start is called before the first frame update
    void Start()
    {
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        // 4.71 is about 3π/2, so the sine starts near -1 and snow starts near 0.
        totalTime = 1 / speed * 4.71f;
    }

    // Update is called once per frame
    void Update()
    {
        Material[] mats = meshRenderer.materials;
        // Maps the sine from [-1,1] to [0,1].
        mats[0].SetFloat("_SnowAmount", (Mathf.Sin(totalTime * speed) + 1f) / 2f);
        totalTime += Time.deltaTime;
        meshRenderer.materials = mats;
    }
}
