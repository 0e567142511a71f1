/*
 * Spins the object about its z axis at rotationSpeed per second, in a direction picked at random
 * once in Start. It destroys the object once its distance from the world origin reaches
 * destroyRange.
 */
using UnityEngine;

public class RotatingCat : MonoBehaviour
{
    [SerializeField] float rotationSpeed;
    [SerializeField] float destroyRange;
    private int rotatingDirection;

    void Start()
    {
        rotatingDirection = Random.Range(0.0f, 1.0f) >= 0.5f ? 1 : -1;
    }

    void Update()
    {
        transform.Rotate(rotationSpeed * rotatingDirection * Time.deltaTime * Vector3.forward);

        if(transform.position.magnitude >= destroyRange)
        {
            Destroy(gameObject);
        }
    }
}
