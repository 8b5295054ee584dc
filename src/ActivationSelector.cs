using UnityEngine;

/// <summary>
/// Keeps one of a set of objects active: the one at selection, whenever this is enabled.
/// </summary>
public class ActivationSelector : MonoBehaviour
{
    public GameObject[] objects;
    public int selection;

    void OnEnable()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(i == selection);
        }
    }
}
