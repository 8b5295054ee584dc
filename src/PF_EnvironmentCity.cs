/*
 * When the gimmick is on, every player's score-hit event reshuffles the playfield's blocks among
 * five fixed colours.
 */
using UnityEngine;
using DG.Tweening;

public class PF_EnvironmentCity : PF_Environment {
    private PF_Block.BlockColor[] shuffleColors = { PF_Block.BlockColor.RED,
                                                  PF_Block.BlockColor.GREEN,
                                                  PF_Block.BlockColor.BLUE,
                                                  PF_Block.BlockColor.PURPLE,
                                                  PF_Block.BlockColor.YELLOW};

    // Use this for initialization
    void Start () {

        // GimmickEnabled is read in Start, so it has to be set before the first frame; the manager
        // sets it right after instantiating the stage.
        if (GimmickEnabled)
        {
            for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
            {
                PF_GameplayManager.Players[i].ScoreHitDelegate += ShuffleOnPlayerHit;
            }
        }

    }

    private void ShuffleOnPlayerHit()
    {
        PF_Playfield.RandomizeBlocks(shuffleColors);
    }

}
