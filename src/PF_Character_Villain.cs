/*
 * An attack with a group of at least blocksForTrait blocks turns one random coloured block on the
 * opponent's side black. Entering the special attack blights one more block and shakes all black
 * blocks there. The special then fires a wave from each black block not on a blocked barrier cell
 * and destroys every black block. When more than two blocks are involved, each wave's volume is
 * divided by half that count.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;

public class PF_Character_Villain : PF_Character
{
    public int blocksForTrait = 5;
    private List<PF_Block.BlockColor> colorList;
    private List<PF_Block.BlockColor> blightColorList;
    public bool useOldSpecial = false;

	public override CharacterType GetCharacterType()
	{
		return CharacterType.VILLAIN;
	}

	void Start()
	{
		// Colours eligible for blighting. Black is left out, so an already blighted block is never
		// picked again.
		colorList = new List<PF_Block.BlockColor>();
		colorList.Add(PF_Block.BlockColor.BLUE);
		colorList.Add(PF_Block.BlockColor.GREEN);
		colorList.Add(PF_Block.BlockColor.PURPLE);
		colorList.Add(PF_Block.BlockColor.YELLOW);
		colorList.Add(PF_Block.BlockColor.RED);
		base.Start();

		blightColorList = new List<PF_Block.BlockColor>();
		blightColorList.Add(PF_Block.BlockColor.BLACK);
	}

	#region Overrides
	public override void Attack()
    {
        // Group size is read before base.Attack runs, and the special attack is excluded because
        // it blights on entry instead.
        if (curState != State.SPECIAL_ATTACK && CurCell.block != null && CurCell.block.GroupSize >= blocksForTrait)
        {
            BlightABlock();
        }

        base.Attack();
    }

    private void BlightABlock()
    {
        PF_Block block = PF_Playfield.GetRandomBlockOfColor(OppositeSide(), colorList);
        if (block != null)
        {
            block.SetColor(PF_Block.BlockColor.BLACK, false);
            block.Anim.Play("BlockSwap");
        }
    }

	public override void AttackEnter()
	{
		base.AttackEnter();
		if (curState == State.SPECIAL_ATTACK )
		{
            BlightABlock();
            PF_Block[] blocks = PF_Playfield.GetAllBlocksOfColor(OppositeSide(), blightColorList);
			for (int i = 0; i < blocks.Length; i++)
			{
				blocks[i].mesh.DOShakePosition(1f, new Vector3(.07f, 0, .07f), 30, 90f, false, false);
			}
		}
	}

    protected override void DoSpecialAttack()
    {
        PF_Block[] blocks = PF_Playfield.GetAllBlocksOfColor(OppositeSide(), blightColorList);
        if (blocks == null)
            return;

        for (int i = 0; i < blocks.Length; i++)
        {
			if (blocks[i].cell.barrierState != PF_Cell.BarrierState.BLOCKED)
			{
				// With useOldSpecial set, the special's speed is written to 0 on the shared
				// specials entry. The wave's first child is also pulsed in Y: to 3 in 0.1 s, held
				// 1.3 s, then back to 0.5.
				if (useOldSpecial)
				    specials[0].speed = 0;
				GameObject waveObj = specials[0].Fire(this, blocks[i].cell.xCoord, blocks[i].cell.yCoord, false);
                if (blocks.Length > 2)
                {
                    waveObj.GetComponentInChildren<AudioSource>().volume = AudioManager.SfxVolume/(blocks.Length/2f);
                }

				if (useOldSpecial)
				{
					Sequence s = DOTween.Sequence();
					s.Append(waveObj.transform.GetChild(0).DOScaleY(3, .1f));
					s.AppendInterval(1.3f);
					s.Append(waveObj.transform.GetChild(0).DOScaleY(.5f, .1f));
					s.Play();
				}
				// Kills tweens on the block, such as the entry shake, before it is destroyed.
				blocks[i].transform.DOKill();
			}
            // Blocks on blocked barrier cells fire no wave but are still destroyed.
            blocks[i].DestroyBlock();
        }
    }
    #endregion
}
