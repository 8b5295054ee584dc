/*
 * Mode whose lifecycle methods do nothing. Pausing only shows or hides the pause UI, and
 * SpawnBlock creates no block and returns null.
 */
using UnityEngine;

public class PF_GameModeScoreAttack : PF_GameMode {

    public override void CreateGame()
    {

    }

    public override void PrepareRound()
    {

    }

    public override void StartGame()
    {
    }

    public override void WrapupGame()
    {

    }

    public override void EndGame()
    {
    }

    public override void SetPause(bool pause)
    {
        PF_UI.ShowPause(pause);
    }

    public override PF_Block SpawnBlock(PF_Cell c)
    {
        return null;
    }
}
