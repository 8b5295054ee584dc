using UnityEngine;

/// <summary>
/// Slow motion: Activate drops the time scale, holds it for a moment and eases it back to normal.
/// Counted in real seconds, so the slowdown does not stretch itself.
/// </summary>
public class TimeScaleTween : MonoBehaviour
{
    // The time scale at the slowest point.
    public float slowTimeScale = 0.2f;
    // Real seconds held at the slowest point.
    public float holdTime = 0.5f;
    // Real seconds taken to ease back to a time scale of 1.
    public float returnTime = 1.0f;

    bool active;
    float timer;

    public void Activate()
    {
        active = true;
        timer = 0;
        Time.timeScale = slowTimeScale;
    }

    void Update()
    {
        if (!active)
        {
            return;
        }

        timer += Time.unscaledDeltaTime;
        if (timer < holdTime)
        {
            return;
        }

        float t = returnTime > 0 ? (timer - holdTime) / returnTime : 1f;
        if (t >= 1f)
        {
            Time.timeScale = 1f;
            active = false;
        }
        else
        {
            Time.timeScale = Mathf.Lerp(slowTimeScale, 1f, t);
        }
    }
}
