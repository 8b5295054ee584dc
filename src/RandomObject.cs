using UnityEngine;

/// <summary>
/// Picks one of its objects at random, each equally likely; list an object twice to make it more
/// likely. Used to pick block prefabs and colours.
/// </summary>
public class RandomObject : MonoBehaviour
{
    public GameObject[] objects;

    public virtual GameObject GetRandomObject()
    {
        return objects[Random.Range(0, objects.Length)];
    }
}
