using UnityEngine;

/// <summary>
/// Keeps its object active for activeTime seconds from being enabled, then deactivates it, which
/// hands a factory copy back to its pool. It switches itself off too, so enabling it again starts
/// the next run.
/// </summary>
public class TimedActivation : MonoBehaviour
{
    public float activeTime = 1.0f;

    float timer;

    void OnEnable()
    {
        timer = activeTime;
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            enabled = false;
            gameObject.SetActive(false);
        }
    }
}
