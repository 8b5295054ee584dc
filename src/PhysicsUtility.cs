using UnityEngine;

/// <summary>
/// Helpers for the layers that decide which colliders meet.
/// </summary>
public static class PhysicsUtility
{
    /// <summary>
    /// Puts the object and everything below it on the layer. Callable as go.SetLayerRecursively(l)
    /// or PhysicsUtility.SetLayerRecursively(go, l).
    /// </summary>
    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
        }
    }
}
