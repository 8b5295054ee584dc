/*
 * A trigger volume that destroys any wave whose collider enters it and ignores all other
 * colliders.
 */
using UnityEngine;

public class PF_Character_MamaShockwave : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        PF_Wave wave = other.GetComponent<PF_Wave>();
        if (wave != null)
        {
            wave.DestroyWave();
        }
    }
}
