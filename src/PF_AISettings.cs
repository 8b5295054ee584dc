/// <summary>
/// Tuning for the computer player. GameModeStandard holds one per AI level (easy, normal, hard)
/// and a fighter may carry its own. PF_AIRevamp takes how well it plays from the level's settings
/// and how it likes to play from the fighter's, or from the level's when the fighter has none.
/// </summary>
[System.Serializable]
public class PF_AISettings
{
    [UnityEngine.Header("How well it plays")]
    // Seconds between decisions; each wait is varied by up to a quarter either way.
    public float reactionTime = 0.6f;
    // Seconds between cursor steps while it walks to its target.
    public float moveInterval = 0.15f;
    // Chance (0 to 1) that a decision goes for a poor group instead of the best one.
    public float mistakeChance = 0.2f;
    // Chance (0 to 1) that it steps out of the row of an incoming wave.
    public float dodgeChance = 0.5f;

    [UnityEngine.Header("How it likes to play")]
    // 0 to 1. At 1 it attacks with the smallest group allowed; lower values wait for bigger ones.
    public float aggression = 0.5f;
    // Blocks beyond the smallest attack it waits for at an aggression of 0.
    public int extraGroupSize = 3;
    // Chance (0 to 1) that it spends a full meter on hype when it can.
    public float hypeChance = 0.5f;
    // Chance (0 to 1) that a group that pays for the special is preferred.
    public float specialChance = 0.5f;
    // Chance (0 to 1) that it swaps to grow a group that is still too small.
    public float swapChance = 0.5f;
}
