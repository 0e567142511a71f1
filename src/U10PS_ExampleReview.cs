/*
 * Steps through example groups with the arrow keys, showing only the current group's objects and
 * writing its name into exampleName. Next and Previous share currentIndex. Because it starts at
 * -1, the call to Next in Start shows the first group without deactivating anything. Both methods
 * stop at the ends of the array instead of wrapping.
 */
using UnityEngine;
using UnityEngine.UI;

public class U10PS_ExampleReview : MonoBehaviour
{
    public Text exampleName;
    /// <summary>
    /// -1 means no group is shown yet; only Next handles it, and Previous never returns to it.
    /// </summary>
    private int currentIndex = -1;

    public Example[] examples;

    void Start()
    {

        Next();

    }

    public void Update()
    {

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Previous();

        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Next();

        }


    }

    public void Next()
    {

        // With three examples and currentIndex at 2, the test 3 >= 3 leaves everything unchanged;
        // an empty array also returns here on the first call.
        if (currentIndex + 1 >= examples.Length)
        {

            return;
        }

        if (currentIndex != -1)
        {

            for (int i = 0; i < examples[currentIndex].objects.Length; i++)
            {

                examples[currentIndex].objects[i].gameObject.SetActive(false);
            }

        }

        currentIndex++;

        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {

            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = examples[currentIndex].name;
    }


    public void Previous()
    {

        // At index 0 the first group stays shown.
        if (currentIndex - 1 < 0)
        {

            return;
        }

        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {

            examples[currentIndex].objects[i].gameObject.SetActive(false);
        }

        currentIndex--;

        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {

            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = examples[currentIndex].name;
    }
}

/// <summary>
/// One selectable group: the objects enabled together and the label shown for them.
/// </summary>
[System.Serializable]
public class Example
{
    public GameObject[] objects;
    public string name;
}
