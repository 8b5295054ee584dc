/*
 * Records each cell the character enters with a timestamp and drops entries older than
 * trailDuration. The special fires one wave on each distinct trail cell, and wave volume is scaled
 * down by the wave count. When movement is blocked, the character searches in that direction for a
 * walkable cell, wrapping at the board edge or a spawner. It then plays a teleport animation whose
 * events disable the collider, move the character, and re-enable it. After-images can be spawned
 * on trail cells to mirror the sprite, and they are destroyed together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using Rewired;
using Muffin.DevTools;
using I2.Loc;

public class PF_Character_Ghost : PF_Character
{
    public GameObject afterImagePrefab;
    public float trailDuration = 4.0f;
    private List<CellTrailStep> cellTrail = new List<CellTrailStep>();

    private PF_Cell teleportCell;
    private Direction teleportDirection;
    private PF_GhostAfterImage[] afterImages;

    void Start()
    {
        base.Start();

        // The trail handler is added to the cell callback. The blocked-movement delegate is
        // replaced outright, so the wrap teleport is its only handler.
        SetCellCallback += AddCellToTrail;
        MovementBlockedDelegate = TeleportToOtherEdge;
    }

    public override string GetDisplayName()
    {
        return "Ji-yoon";
    }


    protected override void Update()
    {
        base.Update();

        // The trail is not pruned during the special attack, so the path stays intact while waves
        // fire. At most one expired entry is removed per frame, and at least one entry always
        // remains.
        if (curState != State.SPECIAL_ATTACK && cellTrail.Count > 1 && Time.time - cellTrail[0].timestamp > trailDuration)
            cellTrail.RemoveAt(0);
    }

    public override CharacterType GetCharacterType()
    {
        return CharacterType.GHOST;
    }

	public override string GetTraitName()
	{
		return "Intangible";
	}

	public override string GetTraitDescription()
	{
		return "Can teleport through barriers and from one edge of the board to the other";
	}

    public override string GetSpecialName()
    {
        return "Echo Burn";
    }

    public override string GetSpecialDescription()
    {
        return "A wave covering the path you've walked in the past few seconds.";
    }

	public void CancelSwapSetPosition()
	{
		// Uses the direction stored by TeleportToOtherEdge, so it must run after that call.
		SetCell(GetTeleportCell(teleportDirection));
	}

	#region Trail
	public void AddCellToTrail(PF_Cell c)
    {
        CellTrailStep trailStep = new CellTrailStep(c);
        cellTrail.Add(trailStep);
    }

    private void SetupAfterImages()
    {
        List<PF_Cell> cells = new List<PF_Cell>();

        // Duplicates are skipped so a cell visited twice gets one after-image.
        for(int i=0;i< cellTrail.Count;i++)
        {
            if (!cells.Contains(cellTrail[i].cell))
                cells.Add(cellTrail[i].cell);
        }

        afterImages = new PF_GhostAfterImage[cells.Count];

        for(int i=0;i<afterImages.Length;i++)
        {
            afterImages[i] = Instantiate(afterImagePrefab).GetComponent<PF_GhostAfterImage>();
            afterImages[i].transform.position = cells[i].transform.position;
            afterImages[i].SetTarget(this);
        }
    }
    #endregion

    protected override void DoSpecialAttack()
    {
        List<PF_Cell> cellsCovered = new List<PF_Cell>();
        List<PF_Wave> spawnedWaves = new List<PF_Wave>();

        // A cell walked over several times still fires only one wave.
        for (int i=0;i<cellTrail.Count;i++)
        {
            if(!cellsCovered.Contains(cellTrail[i].cell))
            {
                var wave = specials[0].Fire(this, cellTrail[i].cell.xCoord, cellTrail[i].cell.yCoord, false);
                spawnedWaves.Add(wave.GetComponentInChildren<PF_Wave>());
                cellsCovered.Add(cellTrail[i].cell);
            }
        }

        float volume = AudioManager.SfxVolume;

		if (spawnedWaves.Count > 2)
		{
			// With more than two waves, each plays at SfxVolume divided by half the count. For
			// example, 6 waves each play at SfxVolume / 3.
			volume = AudioManager.SfxVolume / (spawnedWaves.Count / 2f);
		}

		foreach(var s in spawnedWaves)
		{
			s.MyAudio.volume = volume;
		}

	}


	public override void CharacterAnimationAction(int index)
	{
		// Animation events arrive as 0, 1, 2: hide the collider, move to the teleport cell,
		// restore the collider.
		switch (index)
		{
			case 0:
				myCollider.enabled = false;
				break;
			case 1:
				CancelSwapSetPosition();
				break;
			case 2:
				myCollider.enabled = true;
				break;

		}
	}

    public void ClearAllAfterImages()
    {
        if (afterImages == null)
            return;
        
        for(int i=0;i<afterImages.Length;i++)
        {
            Destroy(afterImages[i].gameObject);
        }

        // Nulled so a second call returns early.
        afterImages = null;
    }

    #region Wrap around
    private void TeleportToOtherEdge(Direction dir)
    {
        PF_Cell c = GetTeleportCell(dir);

        // The search returns curCell when no other walkable cell exists in that line, so the
        // normal blocked-movement handling runs instead.
        if(c == curCell)
        {
            MovementBlockedCallback(dir);
            return;
        }

        teleportDirection = dir;
        AudioManager.PlayOneShot(PF_SoundBank.instance.cancelSwap, true, transform.position, true);
		Debug.Log("Teleport Now!");
		// The position change happens later, through animation event 1.
		animator.SetTrigger("Teleport");
		StopMovement();
    }

	private PF_Cell GetTeleportCell(Direction dir)
	{
		// Steps one cell at a time in dir. A null cell or a spawner wraps the search to the far
		// end of the line. The loop stops at the first walkable cell or when it returns to
		// curCell, which is then the result.
		var c = curCell;
		switch (dir)
		{
			case Direction.UP:
				c = curCell.GetNeighbor(SquareNode.Adjacency.NORTH);
				while (true)
				{
					if(c == curCell)
						break;

					if (CanWalkOnCell(c))
						break;

					if (c == null || c.spawner)
					{
						// Moving up past the last cell restarts the search at row 0 of the same
						// column.
						c = (PF_Playfield.instance.GetCell(posX, 0));
					}
					else
					{
						c = (c.GetNeighbor(SquareNode.Adjacency.NORTH));
					}
				}

				break;
			case Direction.DOWN:
				c = curCell.GetNeighbor(SquareNode.Adjacency.SOUTH);
				while (true)
				{
					if (c == curCell)
						break;

					if (CanWalkOnCell(c))
						break;

					if (c == null || c.spawner)
					{
						c = (PF_Playfield.instance.GetCell(posX, PF_Playfield.instance.Height - 1));
					}
					else
					{
						c = (c.GetNeighbor(SquareNode.Adjacency.SOUTH));
					}
				}
				break;
			case Direction.RIGHT:
				c = curCell.GetNeighbor(SquareNode.Adjacency.EAST);
				while (true)
				{
					if (c == curCell)
						break;

					if (CanWalkOnCell(c))
						break;

					if (c == null || c.spawner)
					{
						// Horizontal wraps stay on the character's own half. Going right, the left
						// side restarts at column 0 and the right side at LinePosition.
						if (MySide == Side.LEFT)
							c = (PF_Playfield.instance.GetCell(0, posY));
						else
							c = (PF_Playfield.instance.GetCell(PF_Playfield.instance.LinePosition, posY));
					}
					else
					{
						c = (c.GetNeighbor(SquareNode.Adjacency.EAST));
					}
				}
				break;
			case Direction.LEFT:
				c = curCell.GetNeighbor(SquareNode.Adjacency.WEST);
				while (true)
				{
					if (c == curCell)
						break;

					if (CanWalkOnCell(c))
						break;

					if (c == null || c.spawner)
					{
						// Going left, the left side restarts at LinePosition - 1 and the right
						// side at Width - 1.
						if (MySide == Side.LEFT)
							c = (PF_Playfield.instance.GetCell(PF_Playfield.instance.LinePosition - 1, posY));
						else
							c = (PF_Playfield.instance.GetCell(PF_Playfield.instance.Width - 1, posY));
					}
					else
					{
						c = (c.GetNeighbor(SquareNode.Adjacency.WEST));
					}
				}
				break;
		}

		return c;
	}
    #endregion
}

/// <summary>
/// One trail entry: the cell entered and the Time.time when it was recorded, which Update compares
/// against trailDuration.
/// </summary>
class CellTrailStep
{
    public PF_Cell cell;
    public float timestamp;

    public CellTrailStep(PF_Cell cell)
    {
        this.cell = cell;
        timestamp = Time.time;
    }
}
