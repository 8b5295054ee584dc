using UnityEngine;

/// <summary>
/// The screen shown over a level change; GameManager keeps it through the load. The gameplay level
/// removes it once its one second of loading is over (PF_GameplayManager.EndLoading); a mode that
/// starts play before that (the tutorial) and a level with no gameplay manager have nothing more to
/// wait for, so there it removes itself after minimumTime.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    // Real seconds shown at least, which also covers the frame before the level changes.
    public float minimumTime = 0.5f;

    float timer;

    void Update()
    {
        timer += Time.unscaledDeltaTime;
        if (timer >= minimumTime && (FindObjectOfType(typeof(PF_GameplayManager)) == null || PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING))
        {
            Destroy(gameObject);
        }
    }
}
