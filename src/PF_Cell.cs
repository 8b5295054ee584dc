/*
 * A grid cell holding at most one block and an optional barrier, with a spawn cooldown and a
 * cached flag used by group searches. A cell's side comes from comparing its column with the
 * playfield's dividing line.
 */
using UnityEngine;

public class PF_Cell : SquareNode {

	public enum BarrierState { CLEAR, BLOCKED };
	public PF_Playfield playfield;
	public PF_Block block;

	const float spawnDelay = 1f;
	float spawnTimer;
	public bool spawner;
	private bool isBlockValid;

	public BarrierState barrierState;
	
    public PF_Barrier curBarrier;
    public PF_Barrier CurBarrier
    {
        get { return curBarrier; }
        set { curBarrier = value; }
    }

	public bool SpawnReady
	{
		get { return spawnTimer <= 0.0f && block == null; }
	}

	void Start() {
		if(playfield == null)
		{
			playfield = FindObjectOfType(typeof(PF_Playfield)) as PF_Playfield;
		}
		
		UpdateIsBlockValid();
	}

	void OnPress() {
		
	}
	
	public void ClearCell() {
		block = null;
		state = NodeState.EMPTY;
	}

	public void SetSpawnTimer() {
		spawnTimer = spawnDelay;
	}
	
	public void UpdateIsBlockValid() {
		// IsBlockValid returns the value cached here, so it lags any change to the block, barrier
		// or spawner flag until this is called again.
		isBlockValid = barrierState == BarrierState.CLEAR && block != null && block.gameObject.activeSelf && !block.isFalling && !block.columnSetToFall && !spawner && block.fallTimer <= 0;
	}
	
	public bool IsBlockValid() {
		return isBlockValid;
	}

	public bool IsCellFilled() {
		return block != null && block.gameObject.activeSelf && !block.isFalling;
	}

	public PF_Cell GetNeighbor(int dir)
	{
		return neighbors[dir] as PF_Cell;
	}
	
	public PF_Cell GetNeighbor(Adjacency dir)
	{
		return neighbors[(int)dir] as PF_Cell;
	}
	
	public PF_Character.Side GetSide()
	{
		// With LinePosition 4, columns 0 to 3 are left and 4 onward are right.
		if(xCoord < PF_GameplayManager.Playfield.LinePosition)
			return PF_Character.Side.LEFT;
		else
			return PF_Character.Side.RIGHT;
	}
}
