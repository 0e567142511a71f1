/*
 * Shows or hides fluxDetails on each press of key by flipping its own active flag.
 */
using UnityEngine;

public class SpectralFluxToggle : MonoBehaviour
{
    [SerializeField] KeyCode key;
    [SerializeField] GameObject fluxDetails;
    void Update()
    {
        if (Input.GetKeyDown(key))
        {
            fluxDetails.SetActive(!fluxDetails.activeSelf);
        }
        
    }
}
