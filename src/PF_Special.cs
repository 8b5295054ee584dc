using UnityEngine;

/// <summary>
/// A fighter's special attack, kept on the fighter's object. A group of at least cost blocks of
/// color pays for it. Most specials fire waves of prefab; some fighters spawn something else from
/// prefab themselves (clones, level waves).
/// </summary>
public class PF_Special : MonoBehaviour
{
    // Smallest group of color that pays for the special.
    public int cost = 5;
    public PF_Block.BlockColor color;
    public GameObject prefab;
    // Speed the fired waves travel at.
    public float speed = 6.0f;

    /// <summary>
    /// Fires one wave of prefab for the owner from cell (x, y), going the owner's way at speed, and
    /// returns the spawned object. With checkBarrier, used when firing from the fighter's own
    /// column, nothing fires from a cell a barrier blocks and null is returned; waves fired from
    /// block cells come from cells the caller has already found free.
    /// </summary>
    public GameObject Fire(PF_Character owner, int x, int y, bool checkBarrier)
    {
        PF_Cell cell = PF_GameplayManager.Playfield.GetCell(x, y);
        if (checkBarrier && cell.barrierState == PF_Cell.BarrierState.BLOCKED)
        {
            return null;
        }

        GameObject waveObj = Factory.Instantiate(prefab);
        PF_Wave wave = waveObj.GetComponentInChildren<PF_Wave>();
        wave.SetCell(cell);
        wave.FireWave(owner, speed);
        return waveObj;
    }
}
