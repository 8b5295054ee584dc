/*
 * Gives this character a paint resource instead of a charging super meter. The first valid swap
 * loads a colour and maxPaint paints. Each later swap recolours the block under the character with
 * that colour and spends one paint. The super meter shows the fraction of paints left. Spawn
 * empties the store, and the special attack refills it after a regular attack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using Rewired;
using Muffin.DevTools;
using I2.Loc;

public class PF_Character_Chameleon : PF_Character {
	public PF_Block.BlockColor currentPaintColor;
	private int currentPaints;
	public int maxPaint = 4;
	private PF_Block.BlockColor[] paintColors = new PF_Block.BlockColor[] { PF_Block.BlockColor.RED, PF_Block.BlockColor.GREEN, PF_Block.BlockColor.BLUE, PF_Block.BlockColor.PURPLE, PF_Block.BlockColor.YELLOW };
    public float traitChance = 0.05f;

    public override string GetTraitName() {
		return "Chameleon-aire";
	}

	public override string GetTraitDescription() {
		return "Wild blocks fall on his side of the board.";
	}

    public override string GetSpecialName()
    {
		return "Refill";
	}

    public override string GetSpecialDescription()
    {
		return "Pause the board for a few seconds";
	}

    public override CharacterType GetCharacterType()
    {
        return CharacterType.CHAMELEON;
	}

    void Start()
    {
        base.Start();
        // Both the current and the base wild-block chance are set to traitChance, so the trait
        // value becomes this character's base.
        baseWildChance = WildChance = traitChance;
    }

    #region Overrides
    public override float SuperMeter
    {
        get
        {
            // The meter is the fraction of paints left. With maxPaint 4 and 3 paints it is 3/4 =
            // 0.75. The float cast avoids integer division, which would yield 0.
            return (float)currentPaints / maxPaint;
        }
    }

    /// <summary>
    /// Empty, so any meter gain passed here is ignored and the meter depends only on currentPaints.
    /// </summary>
    public override void UpdateSuper(float amount)
    {

    }

	#region Spawn
	public override void Spawn(Vector2 vect) {
        base.Spawn(vect);
        currentPaints = 0;
    }
    #endregion

	public override void Swap()
	{
        SwapCommandDelegate();

        if (!swapQ)
            return;
        swapQ = false;

        if (swapCell.IsBlockValid())
        {
			if (currentPaints == 0)
			{
				//start spraying
				currentPaints = maxPaint;
				// The colour is first read from the block under the character, which is then
				// destroyed. The swap cell's block colour then replaces it.
				currentPaintColor = curCell.block.blockColor;
                PF_Playfield.DestroyBlock(curCell.block);
                if (swapCell)
					currentPaintColor = swapCell.block.blockColor;
				AudioManager.PlayOneShot(PF_SoundBank.instance.blockSelect, true, transform.position, true);
			}
			else if(paintColors.Contains(curCell.block.blockColor))
			{

            	// This branch runs only when the block's colour is in paintColors. Other colours
            	// spend no paint.
            	SwapFrameDelegate();
				AudioManager.PlayOneShot(PF_SoundBank.instance.blockSwap, true, transform.position, true);

				//switch color
				curCell.block.SetColor(currentPaintColor, true);
				// One paint per repaint. When this reaches 0, the next valid swap reloads colour
				// and paints.
				currentPaints--;
                PF_Playfield.UpdateWildBlocks(this);
				// The swap target is cleared after painting.
				swapCursor.SetCell(null);
				swapCell = null;
			}

        }

		// Runs on every queued swap, painted or not, so the meter matches currentPaints.
		PF_UI.UpdateSuperMeter(this);
    }

	protected override void DoSpecialAttack()
	{
        List<PF_Block> blocks = CurCell.block.GetBlockGroup();

		DoRegularAttack();

		// Read after DoRegularAttack, so the refill colour comes from whatever block is under the
		// character at that point.
		currentPaintColor = CurCell.block.blockColor;
		currentPaints = maxPaint;
        

    }
    #endregion
}
