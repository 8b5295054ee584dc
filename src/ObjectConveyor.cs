using UnityEngine;

/// <summary>
/// A row of objects shown one at a time, such as the pages of How to play. ShiftSelection moves
/// along the row and wraps around at either end.
/// </summary>
public class ObjectConveyor : MonoBehaviour
{
    public GameObject[] objects;
    public int selection;

    void Start()
    {
        ShowSelection();
    }

    /// <summary>
    /// Moves the selection by steps (1 is the next object, -1 the previous one) and shows it.
    /// </summary>
    public void ShiftSelection(int steps)
    {
        if (objects.Length == 0)
        {
            return;
        }
        selection = ((selection + steps) % objects.Length + objects.Length) % objects.Length;
        ShowSelection();
    }

    void ShowSelection()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(i == selection);
        }
    }
}
