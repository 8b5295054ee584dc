/*
 * Abstract base for match rules. Derived modes implement game creation, round preparation, start,
 * wrap-up, end and pause, and can override hooks for hits, waves, speed and XP rewards. The base
 * stores the current level, the result, the playfield size and the block sources, and supplies
 * default block spawning and mode UI creation.
 */
using UnityEngine;

public abstract class PF_GameMode : MonoBehaviour {

    public enum GameType
    {
        STANDARD,
        TUTORIAL,
        SURVIVAL,
        TARGETS,
        TAG_TEAM,
        MAX
    }

    public enum Result
    {
        P1_WINS_ROUND,
        P2_WINS_ROUND,
        P1_WINS_MATCH,
        P2_WINS_MATCH,
        DRAW,
        NONE
    }

    public GameType gameType;

    public int teamSize = 1;

    protected PF_GameMode.Result gameResult = PF_GameMode.Result.NONE;

    public int CurLevel { get { return curLevel; } }
    protected int curLevel;
    protected bool initialized;

    public bool Initialized { get { return initialized; } }

    public PF_GameMode.Result GameResult { get { return gameResult; } }

    public GameObject blockPrefab;
    public RandomObject randomBlock;
    public PooledRandomObject pooledRandomBlock;

    public int playfieldWidth = 12;
    public int playfieldHeight = 6;

    public GameObject[] modeUIPrefabs;

    public abstract void CreateGame();

    public abstract void PrepareRound();

    //combines network data transfer with the other start up methods
    [PunRPC]
    public virtual void CreateGameNetworked()
    {

    }

    [PunRPC]
    public virtual void PrepareRoundNetworkedInitial()
    {

    }

    public virtual void PrepareRoundNetworkedFinal()
    {

    }

    public abstract void StartGame();

    public abstract void WrapupGame();

    public abstract void EndGame();

    public abstract void SetPause(bool pause);

    public virtual PF_Block SpawnBlock(PF_Cell c)
    {
        GameObject go;
        PF_Block b;

        go = Factory.Instantiate(blockPrefab);
        b = go.GetComponent<PF_Block>();

        // A uniform roll from 0 to 1 is compared with the side's WildChance; with 0.1, about one
        // block in ten gets true as the second SetColor argument. Either way, the colour comes
        // from an object drawn from pooledRandomBlock.
        if (UnityEngine.Random.Range(0.0F, 1.0F) <= PF_GameplayManager.GetActiveCharacterFromSide(c.GetSide()).WildChance)
        {
            b.SetColor(pooledRandomBlock.GetRandomObject().GetComponent<PF_Block>().blockColor, true, false);
        }
        else
        {
            b.SetColor(pooledRandomBlock.GetRandomObject().GetComponent<PF_Block>().blockColor, false, false);
        }

        b.SetCellImmediate(c);

        return b;
    }

    public virtual bool CharacterHit(PF_Character target, PF_Character attacker)
    {
        return false;
    }

    public virtual void WaveCrashed(PF_Wave w)
    {

    }

    public virtual void WaveParried(PF_Wave w)
    {
    }

    public virtual float GetSpeedMultiplier()
    {
        return 1.0F;
    }

    public virtual int GetXPReward()
    {
        return 0;
    }

    protected virtual void BuildUI()
    {
        // Each UI prefab is instantiated without a parent; a null or empty array adds nothing.
        if (modeUIPrefabs != null && modeUIPrefabs.Length > 0)
        {
            for (int i = 0; i < modeUIPrefabs.Length; i++)
            {
                Instantiate(modeUIPrefabs[i]);
            }
        }
    }
}
