/*
 * A colored block on the playfield grid. UpdateBlock is called from outside with frame time. It
 * counts down a fall delay, moves the block along its local Z while falling, reassigns it to
 * whichever cell it is over, and lands it when the cell below is missing, inactive or holds a
 * settled block. SetCell and SetCellImmediate keep the cell's block and the block's cell pointing
 * at each other. Breadth-first searches collect connected blocks that match the start block's
 * color; one variant also spawns a linked wave per block. Outlines mark the edges of such groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PF_Block : MonoBehaviour {
	
	/// <summary>
	/// The materials are indexed by (int) of this enum, so each material array needs an entry at
	/// the index of every color it is used with.
	/// </summary>
	public enum BlockColor { RED, GREEN, BLUE, YELLOW, PURPLE, BLACK, GIMMICK, WILD, NONE };
	
	public  BlockColor blockColor;

	private bool       wild;
	public  bool       Wild 
	{ get { return wild; } }
	
	public PF_Cell cell;
	
	public bool isFalling;
	public bool columnSetToFall;
	public float fallDelay = 0.25f;
	public float fallTimer;
	public float fallSpeed = -1f;
	public float speedMod = 1.0f;
	
	public Transform mesh;
	public Material[] colorMats;
	public Material[] outlineMats;
	public Material[] wildMats;
	public GameObject[] outlines;
	private int groupSize;
	public int GroupSize { 
		get { return groupSize; }
		set { 
			groupSize = value;
			debugText.text = groupSize.ToString();
		}
	}
	public TextMesh debugText;
	public float fallAccel;
	private float curSpeed;

	private bool outlineOverride;
	private bool instantDropQ;
	
	public Animation Anim { 
		get { return anim; }
	}
	
	private Animation anim;
	
	public bool CurrentlyFalling()	{
		// True only once the fall delay has fully elapsed; WillBeFalling also counts a delay
		// ending within this frame's deltaTime.
		return isFalling && fallTimer <= 0.0f;
	}
	
	public bool WillBeFalling()	{
		return isFalling && fallTimer <= Time.deltaTime;
	}
	
	public bool OutlineOverride {
		get { return outlineOverride; }
		set { outlineOverride = value; }
	}

	public bool InstantDropQ {
		get { return instantDropQ; }
		set { instantDropQ = value; }
	}
	
	void Awake() {
		isFalling = false;
		curSpeed    = fallSpeed;
		anim        = GetComponentInChildren<Animation>();
	}

	void Start() {
		DisableOutlines();
	}
	
	public void SetColor(BlockColor c, bool w, bool playAnim = false) {
		blockColor = c;
		wild = w;
		
		if(w)
			mesh.GetComponent<Renderer>().material = wildMats[(int)c];
		else
			mesh.GetComponent<Renderer>().material = colorMats[(int)c];
		
		PF_Playfield.PlayfieldUpdated();
		
		if(playAnim)
			anim.Play("BlockSwap");
	}

	public void SetColor(BlockColor c, bool playAnim = false) {
		blockColor = c;
		mesh.GetComponent<Renderer>().material = colorMats[(int)c];
		
		PF_Playfield.PlayfieldUpdated();
		
		if(playAnim)
			anim.Play("BlockSwap");
	}

	public void UpdateBlock ()
	{
		var character = PF_GameplayManager.GetActiveCharacterFromSide(GetSide());
			speedMod = character.SpeedMod * character.BlockFallSpeedMod;
		
		// Block fall delay
		if (fallTimer > 0.0f) {
			// A higher SpeedMod shortens the delay: at SpeedMod 2, the 0.25 s default elapses in
			// 0.125 s.
			fallTimer -= Time.deltaTime * character.SpeedMod;

			if (fallTimer <= 0.0f) {
				BeginFall();
			}
		}
		
		var wasFalling = isFalling;
		// fallSpeed is negative, so fallDist is negative, and Max caps each step at 0.5 units
		// downward; for example, -1 × 0.1 s × speedMod 10 = -1 becomes -0.5.
		var fallDist   = Mathf.Max(curSpeed * Time.deltaTime * speedMod, -0.5f);
		
		if (isFalling) { 
			instantDropQ = character.ShouldBlocksFallInstant();

			if( instantDropQ ) {
				InstantDrop(  );
				return;
			} else {
				PF_Cell distCell     = PF_GameplayManager.Playfield.GetCell(transform.position);
				
				// Outside the playfield there is no cell to take; the block keeps its last one.
				if(distCell)
					SetCell(distCell);
				
				// This is positive while the block sits above its cell's Z, and landing is checked
				// once that gap is within one step.
				var dist = transform.position.z - cell.transform.position.z;
				
				if(dist <= Mathf.Abs(fallDist)) // we are over our cell
				{
					PF_Cell neighbor = null;

					if(distCell) // we are within the playfield
					{
                        neighbor = distCell.neighbors[(int)SquareNode.Adjacency.SOUTH] as PF_Cell;

						// With no active cell below, this is the bottom of the column, so the
						// block lands here.
						if(neighbor == null || !neighbor.gameObject.activeSelf) 
                        {
							PF_Playfield.BlockDropped();
							StopFall(distCell);
							return;
						} 
                        else if(CurrentlyFalling()) 
						{
							PF_Block neighborblock = neighbor.block;
							// Only after its own delay has elapsed does the block land on an
							// active block below that has finished falling.
							if(neighborblock != null && !neighborblock.CurrentlyFalling() && neighborblock.gameObject.activeSelf) 
							{
								PF_Playfield.BlockDropped();
								StopFall (distCell);
								return;
							}
						}
					}
				}
			}
		}

		if(!isFalling) {

            PF_Cell downCell = cell.neighbors[(int)SquareNode.Adjacency.SOUTH] as PF_Cell;
            if (cell == null || downCell == null || !downCell.gameObject.activeSelf) {
                // BlockFallStop is reported only on the frame a fall ends at the column bottom,
                // during play, and never for spawner cells.
                if (wasFalling &&
                    PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING &&
                    cell.spawner == false)
                {
                    PF_GameplayManager.BlockFallStop();
                }
            }
		}
		
		if(isFalling) {
			FallStep(fallDist);
		}
	}
	
	void OnEnable () {
		columnSetToFall = false;
		isFalling = false;
		groupSize = 0;
		debugText.text = groupSize.ToString();
		mesh.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f); 
		outlineOverride = false;
		
		DisableOutlines();
	}
	
	public void SetCellImmediate(PF_Cell c) {
		// A cell already held by another active, settled block refuses the newcomer, which
		// destroys itself instead of overwriting the cell.
		if(c.block != null && c.block != this && c.block.gameObject.activeSelf && !c.block.isFalling) {
			Debug.LogError("Block " + name + " assigned to Cell " + c.name + " that already has a block.");
			DestroyBlock();
			return;
		}
		cell = c;
		c.block = this;
		// Unlike SetCell, this also snaps the block onto the cell; SetCell leaves the position
		// alone so a falling block keeps moving.
		transform.position = cell.transform.position;
		cell.state = SquareNode.NodeState.FILLED;
	}
	
	public void SetCell(PF_Cell c) {
		if(cell == c) {
			return;
		}
		if(c.block != null && c.block != this && c.block.gameObject.activeSelf && !c.block.isFalling) {
			Debug.LogError("Block " + name + " assigned to Cell " + c.name + " that already has a block.");
			DestroyBlock();
			return;
		}
		// The old cell is cleared only while it still points at this block.
		if(cell != null && cell.block == this) {
			cell.ClearCell();
		}
		cell = c;
		c.block = this;
		cell.state = SquareNode.NodeState.FILLED;
	}
	
	public void FallDelay() {
		// A block already past its delay ignores this; otherwise the delay and speed restart from
		// their configured values.
		if(CurrentlyFalling())
			return;
		
		fallTimer = fallDelay;
		curSpeed = fallSpeed;
		DisableOutlines();
		PF_Playfield.PlayfieldUpdated();
	}

	private void BeginFall() {
		isFalling = true;
        PF_Playfield.BlockStartedToFall(this);
	}
	
	public void FallImmediate(bool forceFall = true) {
		// With forceFall false, a pending delay is respected.
		if(fallTimer > 0.0f && !forceFall)
			return;
		
		isFalling = true;
		fallTimer = 0.0f;
		DisableOutlines();
		PF_Playfield.PlayfieldUpdated();
	}
	
	public void FallStep() {
		FallStep(curSpeed * Time.deltaTime);
	}
	
	void FallStep (float distance){
		transform.Translate(new Vector3(0.0f, 0.0f, distance), Space.Self);
	}
	
	public void ColumnSetToFall() {
		columnSetToFall = true;
	}
	
	public void StopFall(PF_Cell c) {
		isFalling = false;
		columnSetToFall = false;
		
		SetCellImmediate(c);
		
		if(wild) {
			PF_Character character = PF_GameplayManager.GetActiveCharacterFromSide(GetSide());

			if(character.CurCell.block != null)
				SetColor(character.CurCell.block.blockColor, true);
		}
		
		PF_Playfield.PlayfieldUpdated();
	}

	private void InstantDrop() {
		PF_Cell column       = cell;
		PF_Cell bottommostCell = cell;
		
		// The start cell is emptied first; if nothing below is empty, StopFall puts the block back
		// into it.
		column.ClearCell();
		
		// IsCellFilled ignores falling blocks, so the scan passes over them as empty.
		while(bottommostCell.GetNeighbor(SquareNode.Adjacency.SOUTH) != null && !bottommostCell.GetNeighbor(SquareNode.Adjacency.SOUTH).IsCellFilled())
		{
			bottommostCell = bottommostCell.GetNeighbor(SquareNode.Adjacency.SOUTH);
		}

		PF_Playfield.BlockInstantDropped();
		StopFall(bottommostCell);
		
		// A settled block directly above the vacated cell drops instantly too, so the whole stack
		// above collapses recursively.
		if(column.GetNeighbor(SquareNode.Adjacency.NORTH) != null && column.GetNeighbor(SquareNode.Adjacency.NORTH).IsCellFilled()) {
			column.GetNeighbor(SquareNode.Adjacency.NORTH).block.InstantDrop();
		}
	}
	
	public void SpawnCallback() {
		PF_Cell southCell = cell.GetNeighbor(SquareNode.Adjacency.SOUTH);
		
		// The block falls at once unless it rests on a block that has finished falling; false
		// keeps any pending delay.
		if(southCell.block == null || southCell.block.CurrentlyFalling()) {
			FallImmediate(false);
		}
	}
	
	public void DestroyBlockCallback() {
		if(cell == null) {
			Debug.Log("Block is being destroyed without having a cell! This is a problem!");
			return;
		}
		
		cell.ClearCell();
	}
	
	void OnDrawGizmosSelected() {
		if(cell != null)
			Gizmos.DrawWireCube(cell.transform.position, new Vector3(1, 1, 1));
	}

	public void DestroyBlock() {
		PF_Playfield.DestroyBlock(this);
		PF_Playfield.PlayfieldUpdated();
	}

	void OnFactoryDestroy () {
		cell.ClearCell();
	}
	
	public List<PF_Block> GetBlockGroup()
	{
		// The method returns null rather than an empty list for inactive or falling blocks, so
		// callers must check for null.
		if(!gameObject.activeSelf || isFalling)
			return null;
		
		List<PF_Block> group = new List<PF_Block> { this };
		List<PF_Block> frontier = new List<PF_Block> { this };
		
		while(frontier.Count > 0)
		{
			// for each neighbor of the front block
			for(int i = 0; i < frontier[0].cell.neighbors.Length; i++) 
			{
				var cell = frontier[0].cell.GetNeighbor(i);
				
				if(cell != null && cell.IsBlockValid()) 
				{
					var block = cell.block;
					// if the neighbor is the right color and it hasn't been added to the group or frontier yet
					if(block.ColorEquals(blockColor) && !group.Contains(block) && !frontier.Contains(block))
					{
						// add the neighbor to the end of the frontier
						frontier.Add(block);
						// add the block to the group
						group.Add(block);
					}
				}
			}
			
			// remove the front of the frontier
			frontier.RemoveAt(0);
		}
		
		return group;
	}
	
	#region Combo Stuff
	
	public List<PF_Block> GetBlockGroupGenerateWaves(out List<PF_Wave> outList, GameObject wavePrefab) 
	{
		outList = new List<PF_Wave>();
		if(!gameObject.activeSelf || isFalling)
			return null;
		
		List<PF_Block> group = new List<PF_Block> { this };
		BlockColor color = blockColor;
		List<PF_Block> frontier = new List<PF_Block> { this };
		
		GameObject go = PF_GameplayManager.SpawnWave(wavePrefab);
		PF_Wave newWave = go.GetComponent<PF_Wave>();
		newWave.SetCell(cell);
		
		List<PF_Wave> waveFrontier = new List<PF_Wave>();
		outList.Add(newWave);
		waveFrontier.Add(newWave);
		
		while(frontier.Count > 0)
		{
			// for each neighbor of the front block
			for(int i = 0; i < frontier[0].cell.neighbors.Length; i++) 
			{
				PF_Cell nextNeighbor = frontier[0].cell.GetNeighbor(i);
				
				if(nextNeighbor != null && nextNeighbor.IsBlockValid() && !nextNeighbor.spawner) 
				{
					PF_Block nextBlock = nextNeighbor.block;

					// if the neighbor is the right color and it hasn't been added to the group or frontier yet
					if(nextBlock.ColorEquals(color) && 
					   !group.Contains(nextBlock) && 
					   !frontier.Contains(nextBlock))
					{
						go = Factory.Instantiate(wavePrefab);
						newWave = go.GetComponent<PF_Wave>();
						newWave.SetCell(nextNeighbor);
						
						// waveFrontier advances in step with frontier, so waveFrontier[0] is the
						// wave of the block whose neighbors are being scanned; each new wave links
						// to it when the two are adjacent.
						SquareNode.Adjacency rel2Parent = newWave.GetNeighborRelationship(waveFrontier[0]);
						if(rel2Parent != SquareNode.Adjacency.NONE) {
							newWave.ConnectNode(waveFrontier[0], rel2Parent);
						}
						
						outList.Add(newWave);
						waveFrontier.Add(newWave);
						// add the neighbor to the end of the frontier
						frontier.Add(nextBlock);
						// add the block to the group
						group.Add(nextBlock);
					}
				}
			}
			
			// remove the front of the frontier
			frontier.RemoveAt(0);
			// The two lists must be popped together or the parent waves fall out of step.
			waveFrontier.RemoveAt(0);
		}
		
		return group;
	}
	#endregion

	public PF_Character.Side GetSide() {
		return cell.GetSide();
	}
	
	public void DisableOutlines() {
		for(int i = 0;i < outlines.Length; i++)
		{
			outlines[i].SetActive(false);
		}
	}
	
	public void UpdateOutlines(BlockColor groupColor = BlockColor.NONE) {
		if(isFalling) { 
			DisableOutlines();
			return;
		}
		
		bool val = true;
		PF_Cell cur;
		// groupColor lets outlines follow a group color other than the block's own; NONE means the
		// block's own color.
		BlockColor colorToCheck = 
            groupColor == BlockColor.NONE ?
            this.blockColor :
            groupColor;

		for(int i = 0 ;i < outlines.Length; i++) 
		{
			val = true;
			// Outline i faces neighbor i and shows unless that neighbor holds a valid matching
			// block, so outlines trace the group's border; the block needs no more outlines than
			// neighbors.
			cur = cell.GetNeighbor(i);
			if(cur != null && cur.IsBlockValid() && cur.block.ColorEquals(colorToCheck))
			{
				val = false;
			}
			outlines[i].SetActive(val);
			
			Renderer r = outlines[i].GetComponent<Renderer>();
			// The outline material always follows the block's own color, even when groupColor
			// differs.
			if(r.sharedMaterial != null)
				r.material = outlineMats[(int)blockColor];
		}
	}

	public void OutlineBlock() 
	{
		for(int i = 0 ;i < outlines.Length; i++) 
		{
			outlines[i].SetActive(true);
			
			Renderer r = outlines[i].GetComponent<Renderer>();
			if(r.sharedMaterial != null)
				r.material = outlineMats[(int)blockColor];
		}
	}

	public bool ColorEquals(BlockColor color) {
		// WILD on either side matches everything.
		return blockColor == BlockColor.WILD || color == BlockColor.WILD || blockColor == color;
	}

}
