/*
 * Builds and runs a two-sided block playfield on a square grid, with a movable dividing line that
 * splits the columns between a left side (index 0) and a right side (index 1). A single scene
 * instance is registered in Awake, and every static member reads or writes through it. Create
 * sizes the board and builds the cell lists, Setup fills the spawner cells with blocks, and
 * SetDividingLine partitions the cells and cuts the grid links at the line. Other code raises
 * flags or queues destroyed blocks through static calls, and LateUpdate handles them once per
 * frame: it spawns replacement blocks, updates each block, regroups matching blocks and plays one
 * landing sound. The rest positions the goal markers, shields and banners, and tweens them in and
 * out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;

public class PF_Playfield : MonoBehaviour
{
	public SquareGraph grid;
	public GameObject dividingLine;
	public GameObject dividingLineMesh;
	public GameObject borders;
	public SpriteRenderer backgroundSprite;
	public GameObject[] goalMarkers;
	public GameObject[] boundaryWalls;
	/// <summary>
	/// Index of the first column on the right side, so columns 0 to linePosition-1 are the left
	/// side. It starts at 0 and only takes its real value when Setup calls SetDividingLine.
	/// </summary>
	int linePosition;
	List<PF_Barrier> allBarriers;
	/// <summary>
	/// These three flags are set by the static calls below and cleared in LateUpdate, so any number
	/// of calls in one frame leads to a single regrouping or a single sound.
	/// </summary>
	bool playfieldUpdated;
	bool blockDropped;
	bool blockInstantDropped;
	/// <summary>
	/// Per side, eight counters indexed by a block color cast to int. UpdateBlockGroupings adds
	/// each group's size to the counter for the group's first block color.
	/// </summary>
	int[][] blockCounts;
	/// <summary>
	/// Per side, the lists of cells that form each block group, ordered from the largest group to
	/// the smallest.
	/// </summary>
	List<List<PF_Cell>>[] currentCellGroups;
	/// <summary>
	/// Per side and per row, true when the cell next to the dividing line on that side has
	/// barrierState BLOCKED. The left side checks column linePosition-1 and the right side checks
	/// column linePosition.
	/// </summary>
	bool[][] lockedOutRow;

	public const float BARRIER_TICK_TIME = 1.0f;
	float barrierTimer;

	/// <summary>
	/// Assigned in Awake. Static members used before that, or after a second playfield has
	/// overwritten it, act on whichever instance is stored.
	/// </summary>
	public static PF_Playfield instance;

	public delegate void VoidCallback ();

	/// <summary>
	/// Awake points this at PlayfieldUpdatedCallback, and LateUpdate calls it after each
	/// regrouping. Assigning a new delegate replaces that callback instead of adding to it.
	/// </summary>
	public VoidCallback PlayfieldUpdatedDelegate;

	public static List<List<PF_Cell>>[] CellGroups { get { return instance.currentCellGroups; } }

	public static bool[][] LockedOutRow { get { return instance.lockedOutRow; } }

	public static void PlayfieldUpdated ()
	{
		instance.playfieldUpdated = true;
	}

	public static void BlockDropped ()
	{
		instance.blockDropped = true;
	}

	public static void BlockInstantDropped ()
	{
		instance.blockInstantDropped = true;
	}

	public List<PF_Barrier> AllBarriers {
		get {
			return allBarriers;
		}
		set {
			allBarriers = value;
		}
	}

	public int LinePosition { get { return linePosition; } }

	PF_Cell[] cells;
	/// <summary>
	/// Every non-spawner cell, taken column by column from x = 0 with y ascending inside each
	/// column. mirroredCells holds the same cells starting from the last column. The two side lists
	/// are rebuilt from availableCells each time the line moves.
	/// </summary>
	PF_Cell[] availableCells;
	PF_Cell[] mirroredCells;
	List<PF_Cell> leftSideCells;
	List<PF_Cell> rightSideCells;
	public PF_Cell[] Cells { get { return cells; } }

	public PF_Cell[] AvailableCells { get { return availableCells; } }

	public PF_Cell[] MirroredCells { get { return mirroredCells; } }

	public static List<PF_Cell> LeftSideCells { get { return instance.leftSideCells; } }

	public static List<PF_Cell> RightSideCells { get { return instance.rightSideCells; } }

	/// <summary>
	/// One list of live blocks per grid column, indexed by x and sized in SetSize. A block must
	/// stay in the list for the column its cell has, which LateUpdate checks.
	/// </summary>
	List<PF_Block>[] activeBlocks;

	/// <summary>
	/// DestroyBlock fills the destroyed-block and cleared-cell lists in parallel, and LateUpdate
	/// processes them together and then empties them. This defers the actual removal until the end
	/// of the frame.
	/// </summary>
	List<PF_Block> blocksDestroyedThisFrame;
	List<PF_Block> blocksSpawnedThisFrame;
	List<PF_Cell> cellsClearedThisFrame;

	[Header ("Handicap Shield")]
	public Transform[] leftShieldPositions;

	public Transform[] rightShieldPositions;
	/// <summary>
	/// Indexed [side, slot]. SetupShields fills it, and ShiftLine activates or deactivates shields
	/// when the line moves.
	/// </summary>
	public PF_HandicapShield[,] handicapShields;
	public GameObject shieldPrefab;
	public GameObject handicapShieldRoot;

	[Header ("Banners")]
	public GameObject[] warningTape;
	public GameObject[] warningTapeScroll;
	/// <summary>
	/// Resting local positions of the warning tapes, captured in Create after SetSize has placed
	/// them. The winner and loser tapes also slide to these positions.
	/// </summary>
	Vector3[] warningTapeStartPos;
	public GameObject[] secondWindBanner;
	public GameObject[] suddenDeathTape;
	Renderer[][] secondWindBannerRenderers;
	/// <summary>
	/// Reveal progress per side, written to each banner renderer's _Split material value as it
	/// rises from 0 to 1.
	/// </summary>
	float[] secondWindSplit = new float[2];
	float secondWindSplitSpeed = 2.0f;
	Image[] secondWindFill;

	public GameObject[] winnerTape;
	public GameObject[] loserTape;

	public GameObject leftSideBG;
	TextureScroll[] leftSideScrolls;
	public GameObject rightSideBG;
	TextureScroll[] rightSideScrolls;

	public int Width { get { return grid.width; } }

	public int Height { get { return grid.height; } }

	/// <summary>
	/// Allocates the per-side arrays (two sides, eight color counters each) and registers the
	/// singleton. Arrays that depend on the board size are allocated later, in SetSize.
	/// </summary>
	void Awake ()
	{
		blockCounts = new int[2][];
		lockedOutRow = new bool[2][];
		currentCellGroups = new List<List<PF_Cell>>[2];
		for (int i = 0; i < 2; i++) {
			blockCounts [i] = new int[8];
			currentCellGroups [i] = new List<List<PF_Cell>> ();
		}
		leftSideCells = new List<PF_Cell> ();
		rightSideCells = new List<PF_Cell> ();
		allBarriers = new List<PF_Barrier> ();
		instance = this;
		blocksDestroyedThisFrame = new List<PF_Block> ();
		blocksSpawnedThisFrame = new List<PF_Block> ();
		cellsClearedThisFrame = new List<PF_Cell> ();
		leftSideScrolls = leftSideBG.GetComponentsInChildren<TextureScroll> ();
		rightSideScrolls = rightSideBG.GetComponentsInChildren<TextureScroll> ();
		warningTapeStartPos = new Vector3[warningTape.Length];
		secondWindBannerRenderers = new Renderer[2][];
		secondWindFill = new Image[2];
		PlayfieldUpdatedDelegate = PlayfieldUpdatedCallback;
	}

	/// <summary>
	/// Hides the scrolling background lines for both sides at startup.
	/// </summary>
	void Start ()
	{
		EnableHypeLines (0, false);
		EnableHypeLines (1, false);
	}

	/// <summary>
	/// Sizes the board and the banners, builds the grid, and collects its cells. SetSize must run
	/// before the warning-tape start positions are captured, because it moves the tapes. The tapes
	/// then wait one unit off that rest position until EnableWarning slides them in.
	/// </summary>
	public static void Create (int width = 12, int height = 6, int hitsToWin = 3, bool invert = false)
	{
		if (instance.grid == null) {
			instance.grid = instance.GetComponentInChildren<SquareGraph> ();
		}
		// SetSize runs before grid.Setup, so the grid is built with the new width and height.
		instance.SetSize (width, height);

		for (int i = 0; i < 2; i++) {
			instance.warningTapeStartPos [i] = instance.warningTape [i].transform.localPosition;
			instance.secondWindBannerRenderers [i] = instance.secondWindBanner [i].GetComponentsInChildren<Renderer> ();
			instance.secondWindFill [i] = instance.secondWindBanner [i].GetComponentInChildren<Image> ();
			instance.secondWindBanner [i].SetActive (false);
			instance.warningTape [i].SetActive (false);
		}
		instance.SetupGoalMarkers (hitsToWin, invert);
		// The grid is built here, and only after this can NodeArray and the PF_Cell children be
		// read.
		instance.grid.Setup ();
		instance.cells = instance.GetComponentsInChildren<PF_Cell> ();
		List<PF_Cell> list = new List<PF_Cell> ();
		// Spawner cells are left out of both ordered lists, so availableCells and mirroredCells
		// only hold the cells where play happens.
		for (int x = 0; x < instance.grid.NodeArray.GetLength (0); x++) {
			for (int y = 0; y < instance.grid.NodeArray.GetLength (1); y++) {
				PF_Cell cell = instance.grid.NodeArray [x, y] as PF_Cell;
				if (!cell.spawner) {
					list.Add (cell);
				}
			}
		}
		instance.availableCells = list.ToArray ();
		list.Clear ();
		for (int x = instance.grid.NodeArray.GetLength (0) - 1; x >= 0; x--) {
			for (int y = 0; y < instance.grid.NodeArray.GetLength (1); y++) {
				PF_Cell cell = instance.grid.NodeArray [x, y] as PF_Cell;
				if (!cell.spawner) {
					list.Add (cell);
				}
			}
		}
		instance.mirroredCells = list.ToArray ();
		// Every cell child is cleared, spawners included, so a board that is created again starts
		// empty.
		foreach (PF_Cell cell in instance.cells) {
			cell.ClearCell ();
		}

		// Each tape's hidden position is its start position offset by one unit, +x for index 0 and
		// -x for index 1. This is the same offset that the disable path of EnableWarning slides
		// to.
		instance.warningTape [0].transform.localPosition = instance.warningTapeStartPos [0] + Vector3.right;
		instance.warningTape [1].transform.localPosition = instance.warningTapeStartPos [1] - Vector3.right;
		instance.winnerTape [0].transform.localPosition = instance.loserTape [0].transform.localPosition = instance.warningTape [0].transform.localPosition;
		instance.winnerTape [1].transform.localPosition = instance.loserTape [1].transform.localPosition = instance.warningTape [1].transform.localPosition;
		for (int i = 0; i < 2; i++) {
			instance.winnerTape [i].SetActive (false);
			instance.loserTape [i].SetActive (false);
		}
	}

	/// <summary>
	/// Resets the per-round state and refills the board. The width and height parameters are not
	/// read; the size set by Create is used.
	/// </summary>
	public static void Setup (int width = 12, int height = 6)
	{
		// Only the destroyed-block and cleared-cell queues are emptied here. The spawned-block
		// queue is already cleared at the end of each LateUpdate that handles destructions.
		for (int i = 0; i < instance.activeBlocks.Length; i++) {
			instance.activeBlocks [i].Clear ();
		}
		instance.blocksDestroyedThisFrame.Clear ();
		instance.cellsClearedThisFrame.Clear ();

		// linePosition is still 0 on the first round, so this call always moves the line to the
		// middle, for example column 6 on a 12-wide board. On a later round where the line is
		// already there, the early return in SetDividingLine skips the call.
		instance.SetDividingLine (instance.grid.width / 2);

		for (int x = 0; x < instance.Width; x++) {
			// Rows run up to twice the height, so the spawner cells above the playfield are
			// visited too, and a block is spawned in each of them.
			for (int y = 0; y < instance.Height * 2; y++) {
				if (instance.GetCell (x, y).spawner) {
					PF_Block block = PF_GameplayManager.SpawnBlock (instance.GetCell (x, y));
					// A block only gets a fall delay when the cell below it is not a spawner, that
					// is, when it sits in the lowest spawner row with open cells beneath.
					if (!block.cell.GetNeighbor (SquareNode.Adjacency.SOUTH).spawner) {
						block.FallDelay ();
					}
				}
			}
		}
		// Falls back to 3 hits when the transfer data has no HitsToWin entry.
		int hitsToWin = GameManager.TransferData.ContainsKey ("HitsToWin") ? (int)GameManager.TransferData ["HitsToWin"] : 3;
		instance.SetupGoalMarkers (hitsToWin, GameManager.Inverted);
	}

	/// <summary>
	/// Places the markers at x = ±hitsToWin, mirrored when inverted. With 3 hits and no inversion,
	/// marker 0 sits at x = 3 and marker 1 at x = -3.
	/// </summary>
	void SetupGoalMarkers (int hitsToWin, bool invert)
	{
		for (int i = 0; i < 2; i++) {
			instance.goalMarkers [i].transform.localPosition = new Vector3 (hitsToWin * (i == 0 ? 1 : -1) * (invert ? -1 : 1), instance.goalMarkers [i].transform.localPosition.y, instance.goalMarkers [i].transform.localPosition.z);
		}
	}

	/// <summary>
	/// Resizes the grid data and lays the scenery out around it. For a height of 6, the bar length
	/// is 6.5 and the bars are centred at local y = -0.5.
	/// </summary>
	void SetSize (int width, int height)
	{
		grid.width = width;
		grid.height = height;
		for (int i = 0; i < 2; i++) {
			lockedOutRow [i] = new bool[Height];
		}

		// activeBlocks is recreated here, so blocks registered before a resize are no longer
		// tracked.
		activeBlocks = new List<PF_Block>[Width];
		for (int i = 0; i < activeBlocks.Length; i++) {
			activeBlocks [i] = new List<PF_Block> ();
		}

		//Set the playfield background size
		float barLength = height + 0.5f;
		float localBarY = (height - 7f) / 2f;
		borders.transform.localScale = new Vector3 (width + 0.5f, barLength, 0.5f);
		Vector3 v = borders.transform.localPosition;
		v.y = localBarY;
		borders.transform.localPosition = v;

		backgroundSprite.size = new Vector2 (width, height);
		backgroundSprite.transform.localPosition = new Vector3 (0, localBarY, backgroundSprite.transform.localPosition.z);

		//Adjust the grid position to center it in the background
		grid.transform.localPosition = new Vector3 (width / -2f + (0.5f), grid.transform.localPosition.y, grid.transform.localPosition.z);

		for (int i = 0; i < winnerTape.Length; i++) {
			//Adjust to make sure the banners span the full playfield
			winnerTape [i].GetComponentInChildren<MeshRenderer> ().transform.localScale = new Vector3 (1, barLength, 1f);
			winnerTape [i].GetComponentInChildren<SpriteRenderer> ().size = new Vector3 (1, barLength);
			loserTape [i].GetComponentInChildren<MeshRenderer> ().transform.localScale = new Vector3 (1, barLength, 1f);
			loserTape [i].GetComponentInChildren<SpriteRenderer> ().size = new Vector3 (1, barLength);
			warningTape [i].GetComponentInChildren<MeshRenderer> ().transform.localScale = new Vector3 (1, barLength, 1f);
			// The tapes sit just outside each edge at x = ±(width/2 + 0.75), and the walls at
			// ±(width/2 + 0.5). For a width of 12 that gives ±6.75 and ±6.5.
			warningTape [i].transform.localPosition = new Vector3 ((width / 2f + 0.75f) * (i == 0 ? -1 : 1), localBarY, warningTape [i].transform.localPosition.z);
			SpriteRenderer[] tempBanners = warningTape [i].GetComponentsInChildren<SpriteRenderer> ();
			foreach (SpriteRenderer r in tempBanners) {
				r.size = new Vector3 (barLength, 1);
			}
			secondWindBanner [i].GetComponentInChildren<SpriteRenderer> ().size = new Vector2 (barLength, 1);

			boundaryWalls [i].transform.localPosition = new Vector3 ((width / 2f + 0.5f) * (i == 0 ? -1 : 1), boundaryWalls [i].transform.localPosition.y, boundaryWalls [i].transform.localPosition.z);
		}

		// The shield root is raised by the number of rows above six, so the shields follow the
		// board's height.
		handicapShieldRoot.transform.localPosition = new Vector3 (0, height - 6);
		//Adjust the barrier line mesh
		dividingLineMesh.transform.localScale = new Vector3 (dividingLineMesh.transform.localScale.x, height + 1, dividingLineMesh.transform.localScale.z);
		dividingLineMesh.transform.localPosition = new Vector3 (dividingLineMesh.transform.localPosition.x, localBarY, dividingLineMesh.transform.localPosition.z);

		//Move the camera back a little bit if the playfield is going to be wide
		if (width > 12) {
			// The camera moves back by 0.75 along its forward axis every time this runs with a
			// width above 12.
			Camera.main.transform.position -= Camera.main.transform.forward * 0.75f;
		}
	}

	/// <summary>
	/// The order of work matters here. Queued destructions are resolved first, then blocks are
	/// updated and cell validity is refreshed, and grouping runs last so it sees the settled board.
	/// </summary>
	void LateUpdate ()
	{
		if (blocksDestroyedThisFrame.Count > 0) {
			for (int i = 0; i < blocksDestroyedThisFrame.Count; i++) {
				// For each queued block, its GameObject is destroyed and it is removed from the
				// gameplay manager. Then one replacement is spawned per cleared cell, in the
				// nearest empty spawner above it.
				DestroyBlockCallback (blocksDestroyedThisFrame [i]);
				PF_GameplayManager.RemoveBlock (blocksDestroyedThisFrame [i]);
			}
			for (int i = 0; i < cellsClearedThisFrame.Count; i++) {
				blocksSpawnedThisFrame.Add (SpawnReplacementBlock (cellsClearedThisFrame [i]));
			}
			List<int> columns = new List<int> ();
			List<PF_Block> blocksToFall = new List<PF_Block> ();
			// The block directly north of each cleared cell is told to start falling after a
			// delay.
			for (int i = 0; i < cellsClearedThisFrame.Count; i++) {
				PF_Cell currentCell = cellsClearedThisFrame [i].GetNeighbor (SquareNode.Adjacency.NORTH);
				if (!columns.Contains (currentCell.xCoord)) {
					columns.Add (currentCell.xCoord);
				}
				if (currentCell != null && currentCell.block != null) {
					currentCell.block.FallDelay ();
					blocksToFall.Add (currentCell.block);
				}
			}
			// Replacement blocks get SpawnCallback only after all falls have been started, and
			// then all three queues are emptied.
			foreach (PF_Block b in blocksSpawnedThisFrame) {
				b.SpawnCallback ();
			}
			blocksDestroyedThisFrame.Clear ();
			cellsClearedThisFrame.Clear ();
			blocksSpawnedThisFrame.Clear ();
		}

		for (int i = 0; i < activeBlocks.Length; i++) {
			for (int j = 0; j < activeBlocks[i].Count; j++) {
				// A block whose cell has moved to another column without RemoveBlock and AddBlock
				// is still updated, but the mismatch is logged as an error.
				if (activeBlocks [i] [j].cell.xCoord != i) {
					Debug.LogError ("Block " + activeBlocks [i] [j].gameObject.name + " is in column " + i + " but it's cell is in column " + activeBlocks [i] [j].cell.xCoord);
				}
				activeBlocks [i] [j].UpdateBlock ();
			}
		}
		foreach (PF_Cell cell in cells) {
			cell.UpdateIsBlockValid ();
		}

		// Regrouping happens at most once per frame, however many times PlayfieldUpdated was
		// called, and it happens before the delegate is notified.
		if (playfieldUpdated) {
			UpdateBlockGroupings ();
			playfieldUpdated = false;
			PlayfieldUpdatedDelegate ();
		}
		if (blockDropped) {
			AudioManager.PlayOneShot2D (PF_SoundBank.instance.blockLanding, true);
			blockDropped = false;
		}
		if (blockInstantDropped) {
			AudioManager.PlayOneShot2D (PF_SoundBank.instance.blockInstantDrop, true);
			blockInstantDropped = false;
		}
	}

	/// <summary>
	/// The default callback does nothing. A subclass can override it, because Awake binds the
	/// delegate to this virtual method.
	/// </summary>
	protected virtual void PlayfieldUpdatedCallback ()
	{
	}

	/// <summary>
	/// Maps a world position to a cell using local x as the column and local z as the row, both
	/// rounded. With the grid at x = -5.5, a world x of -6.2 gives -0.7, which rounds to -1 and is
	/// clamped to column 0.
	/// </summary>
	public PF_Cell GetCell (Vector3 pos)
	{
		Vector3 local = pos - grid.transform.position;
		int x = Mathf.RoundToInt (local.x);
		int y = Mathf.RoundToInt (local.z);
		// Out-of-range columns are clamped onto the edge columns instead of giving null, so only a
		// row outside 0 to 2·height-1 can still return null.
		if (x < 0) {
			Debug.Log ("Wave tried to escape but I stopped it!");
			x = 0;
		}
		if (x >= grid.width) {
			Debug.Log ("Wave tried to escape but I stopped it!");
			x = grid.width - 1;
		}
		if (x < 0 || x >= grid.width || y < 0 || y >= grid.height * 2) {
			return null;
		}
		return grid.GetNode (x, y) as PF_Cell;
	}

	/// <summary>
	/// Returns null for any coordinate outside the grid. Rows reach up to twice the height, so the
	/// spawner rows are included.
	/// </summary>
	public PF_Cell GetCell (int x, int y)
	{
		if (x < 0 || y < 0 || x >= grid.width || y >= grid.height * 2) {
			return null;
		}
		return grid.GetNode (x, y) as PF_Cell;
	}

	public static List<PF_Cell> GetCellsForSide (PF_Character.Side side)
	{
		if (side == PF_Character.Side.LEFT) {
			return LeftSideCells;
		}
		return RightSideCells;
	}

	/// <summary>
	/// Moves the line one column in the sign of direction. p is the column that changes sides:
	/// linePosition-1 when the line moves left, or linePosition when it moves right. Barriers in
	/// p's first height rows are destroyed.
	/// </summary>
	public void ShiftLine (int direction)
	{
		int p = 0;
		if (direction < 0) {
			p = linePosition - 1;
			if (handicapShields != null) {
				for (int i = 0; i < handicapShields.GetLength (1); i++) {
					if (handicapShields [0, i] != null && handicapShields [0, i].HP > 0 && handicapShields [0, i].Position == linePosition - 2) {
						handicapShields [0, i].Activate ();
					}
					if (handicapShields [1, i] != null && handicapShields [1, i].HP > 0) {
						handicapShields [1, i].Deactivate ();
					}
				}
			}
		} else {
			p = linePosition;
			if (handicapShields != null) {
				for (int i = 0; i < handicapShields.GetLength (1); i++) {
					if (handicapShields [1, i] != null && handicapShields [1, i].HP > 0 && handicapShields [1, i].Position == linePosition + 2) {
						handicapShields [1, i].Activate ();
					}
					if (handicapShields [0, i] != null && handicapShields [0, i].HP > 0) {
						handicapShields [0, i].Deactivate ();
					}
				}
			}
		}
		for (int i = 0; i < grid.height; i++) {
			if (GetCell (p, i).CurBarrier != null) {
				GetCell (p, i).CurBarrier.DestroyBarrier ();
			}
		}
		// The target is clamped to 0 through width-1, so the line never passes the last column.
		SetDividingLine (Mathf.Clamp (linePosition + direction, 0, grid.width - 1));
	}

	/// <summary>
	/// Moves the dividing line. The grid's east links across the old line are restored, and the
	/// links across the new line are cut, for the first height rows only. Then the side cell lists
	/// are rebuilt, players are notified, and a regroup is flagged.
	/// </summary>
	public void SetDividingLine (int place)
	{
		if (place == linePosition) {
			return;
		}
		// The old link is only restored if the old position was inside the board. This skips
		// position 0, so the first call from Setup has nothing to reconnect.
		if (linePosition > 0 && linePosition < grid.width) {
			for (int i = 0; i < grid.height; i++) {
				grid.GetNode (linePosition - 1, i).ConnectNode (grid.GetNode (linePosition, i), SquareNode.Adjacency.EAST);
			}
		}
		linePosition = place;
		Vector3 v = dividingLine.transform.position;
		// The world x uses integer division, so on a 12-wide board a line at 6 is drawn at x = 0.
		v.x = place - grid.width / 2;
		dividingLine.transform.position = v;
		// A line at the edge, 0 or width or more, is drawn, but it cuts no links and leaves the
		// side lists, players and regroup flag untouched.
		if (linePosition <= 0 || linePosition >= grid.width) {
			return;
		}
		for (int i = 0; i < grid.height; i++) {
			grid.GetNode (linePosition - 1, i).ConnectNode (null, SquareNode.Adjacency.EAST);
		}
		LeftSideCells.Clear ();
		RightSideCells.Clear ();
		// Cells with x below the line go to the left side and the rest to the right. With the line
		// at 6, columns 0–5 are left and 6–11 are right.
		for (int i = 0; i < AvailableCells.Length; i++) {
			if (AvailableCells [i].xCoord < instance.linePosition) {
				LeftSideCells.Add (AvailableCells [i]);
			} else {
				RightSideCells.Add (AvailableCells [i]);
			}
		}
		foreach (PF_Character player in PF_GameplayManager.Players) {
			if (player != null)
				player.LinePositionUpdated ();
		}
		PlayfieldUpdated ();
	}

	/// <summary>
	/// Rebuilds every side's block groups from the valid blocks on the board, sets each block's
	/// GroupSize and outlines, and recomputes lockedOutRow.
	/// </summary>
	public void UpdateBlockGroupings ()
	{
		List<PF_Block> blocks = new List<PF_Block> ();
		for (int i = 0; i < availableCells.Length; i++) {
			if (availableCells[i].IsBlockValid ()) {
				// GroupSize is reset to 0 for every valid block before grouping starts.
				availableCells[i].block.GroupSize = 0;
				blocks.Add (availableCells [i].block);
			}
		}
		currentCellGroups [0].Clear ();
		currentCellGroups [1].Clear ();

		// The loop ends only because each group's blocks are removed from blocks. blocks[0] must
		// be part of the group it returns, or the loop would never finish.
		while (blocks.Count > 0) {
			List<PF_Block> group = blocks [0].GetBlockGroup ();
			List<PF_Cell> cellGroup = new List<PF_Cell> ();
			for (int i = 0; i < group.Count; i++) {
				group [i].GroupSize = group.Count;
				bool specialMet = false;
				PF_Block.BlockColor color = PF_Block.BlockColor.NONE;
				// A block with OutlineOverride skips the special-cost check and keeps color NONE,
				// yet it still gets outlines drawn with that NONE color.
				if (!group [i].OutlineOverride) {
					PF_Character p = null;
					if (group [i].GetSide () == PF_Character.Side.LEFT) {
						p = PF_GameplayManager.GetActiveCharacterFromTeam (0);
					} else {
						// The right-side character is only looked up when player 1 exists and has
						// at least one special, so without specials no right-side group is
						// outlined unless it has an override.
						if (PF_GameplayManager.Players [1] != null && PF_GameplayManager.Players [1].Specials != null && PF_GameplayManager.Players [1].Specials.Length > 0)
							p = PF_GameplayManager.GetActiveCharacterFromTeam (1);
					}
					if (p != null && p.IsSpecialCostMet (group [i])) {
						specialMet = true;
					}
					color = group [i].blockColor;
				}
				if (specialMet || group[i].OutlineOverride) {
					group [i].UpdateOutlines (color);
				} else {
					group [i].DisableOutlines ();
				}
				cellGroup.Add (group [i].cell);
				blocks.Remove (group [i]);
			}
			// The whole group is filed under the side of its first block.
			int index = (group [0].GetSide () == PF_Character.Side.LEFT) ? 0 : 1;
			int pos = 0;
			// pos ends one past the last stored group that is larger than this one, which keeps
			// the list sorted from largest to smallest. With sizes [5,3,3] stored, a new group of
			// 3 goes in at index 1, ahead of the existing 3s.
			for (int i = 0; i < currentCellGroups[index].Count; i++) {
				if (group.Count < currentCellGroups [index] [i].Count) {
					pos = i + 1;
				}
			}
			if (pos >= currentCellGroups[index].Count) {
				currentCellGroups [index].Add (cellGroup);
			} else {
				currentCellGroups [index].Insert (pos, cellGroup);
			}
			blockCounts [index] [(int)group [0].blockColor] += cellGroup.Count;
		}
		// Each row is checked on the cell just left of the line for side 0 and just right of it
		// for side 1.
		for (int i = 0; i < Height; i++) {
			lockedOutRow [0] [i] = GetCell (linePosition - 1, i).barrierState == PF_Cell.BarrierState.BLOCKED;
			lockedOutRow [1] [i] = GetCell (linePosition, i).barrierState == PF_Cell.BarrierState.BLOCKED;
		}
	}

	/// <summary>
	/// Relies on DestroyBarrier removing the barrier from allBarriers; otherwise the first entry
	/// would never leave the list and the loop would not end.
	/// </summary>
	public void ClearBarriers ()
	{
		while (allBarriers.Count > 0) {
			allBarriers [0].DestroyBarrier ();
		}
	}

	/// <summary>
	/// Files the block under its cell's current column. RemoveBlock must be called while the cell
	/// is still in that same column, or the block stays in the old list.
	/// </summary>
	public void AddBlock (PF_Block block)
	{
		activeBlocks [block.cell.xCoord].Add (block);
	}

	public void RemoveBlock (PF_Block block)
	{
		activeBlocks [block.cell.xCoord].Remove (block);
	}

	/// <summary>
	/// h[0] and h[1] give the shield counts per side, and each must not exceed the number of shield
	/// positions. Without inversion, on a 12-wide board the left shields take positions 5, 4, … and
	/// the right shields 7, 8, …. Inversion swaps both the anchor transforms and the direction.
	/// </summary>
	public PF_HandicapShield[,] SetupShields (int[] h)
	{
		PF_HandicapShield[,] shields = new PF_HandicapShield[2, leftShieldPositions.Length];
		for (int i = 0; i < h[0]; i++) {
			GameObject tempObj = Instantiate (shieldPrefab, GameManager.Inverted ? rightShieldPositions [i] : leftShieldPositions [i], false);
			shields [0, i] = tempObj.GetComponent<PF_HandicapShield> ();
			if (GameManager.Inverted) {
				shields [0, i].Setup (PF_Character.Side.LEFT, grid.width / 2 + (i + 1));
			} else {
				shields [0, i].Setup (PF_Character.Side.LEFT, grid.width / 2 - (i + 1));
			}
		}
		for (int i = 0; i < h[1]; i++) {
			GameObject tempObj = Instantiate (shieldPrefab, GameManager.Inverted ? leftShieldPositions [i] : rightShieldPositions [i], false);
			shields [1, i] = tempObj.GetComponent<PF_HandicapShield> ();
			if (GameManager.Inverted) {
				shields [1, i].Setup (PF_Character.Side.RIGHT, grid.width / 2 - (i + 1));
			} else {
				shields [1, i].Setup (PF_Character.Side.RIGHT, grid.width / 2 + (i + 1));
			}
		}
		handicapShields = shields;
		return shields;
	}

	/// <summary>
	/// Picks uniformly from the matching blocks. Its preventInterrupt argument is passed on as the
	/// checkOutlineOverride flag.
	/// </summary>
	public static PF_Block GetRandomBlockOfColor (PF_Character.Side side, List<PF_Block.BlockColor> colors, bool preventInterrupt = true)
	{
		PF_Block[] blocks = GetAllBlocksOfColor (side, colors, preventInterrupt);
		if (blocks == null || blocks.Length == 0) {
			return null;
		}
		return blocks [Random.Range (0, blocks.Length)];
	}

	/// <summary>
	/// Scans the active blocks column by column for the chosen side. When the flag is true, blocks
	/// with OutlineOverride are skipped; when false, all blocks of a listed color are returned.
	/// </summary>
	public static PF_Block[] GetAllBlocksOfColor (PF_Character.Side side, List<PF_Block.BlockColor> colors, bool checkOutlineOverride = true)
	{
		List<PF_Block> blocks = new List<PF_Block> ();
		int start = 0;
		int end = instance.grid.width;
		if (side == PF_Character.Side.LEFT) {
			end = instance.LinePosition;
		} else {
			start = instance.LinePosition;
		}
		// The left side covers columns 0 to LinePosition-1 and the right side covers LinePosition
		// to width-1.
		for (int i = start; i < end; i++) {
			foreach (PF_Block block in instance.activeBlocks[i]) {
				if (colors.Contains (block.blockColor)) {
					if ((checkOutlineOverride && !block.OutlineOverride) || !checkOutlineOverride) {
						blocks.Add (block);
					}
				}
			}
		}
		// Returns null instead of an empty array when nothing matches.
		if (blocks.Count == 0) {
			return null;
		}
		return blocks.ToArray ();
	}

	/// <summary>
	/// Swaps only the color and the wild flag, and the block objects stay in their cells. Nothing
	/// happens unless both cells hold valid blocks.
	/// </summary>
	public static void SwapBlocks (PF_Cell c1, PF_Cell c2)
	{
		if (c1.IsBlockValid () && c2.IsBlockValid ()) {
			PF_Block.BlockColor temp = c1.block.blockColor;
			bool tempWild = c1.block.Wild;
			c1.block.SetColor (c2.block.blockColor, c2.block.Wild, true);
			c2.block.SetColor (temp, tempWild, true);
		}
	}

	/// <summary>
	/// colors is indexed [row, column], with row 0 at the top. With 6 rows, the cell at y = 0 reads
	/// row 5.
	/// </summary>
	public void AssignAllBlockColors (int[,] colors)
	{
		for (int i = 0; i < availableCells.Length; i++) {
			if (availableCells [i].block != null) {
				availableCells [i].block.SetColor ((PF_Block.BlockColor)colors [colors.GetLength (0) - availableCells [i].yCoord - 1, availableCells [i].xCoord], true);
			}
		}
	}

	/// <summary>
	/// Collects each cell next to the group that holds a valid block and is not part of the group
	/// itself, with each such cell listed only once.
	/// </summary>
	public static List<PF_Cell> GetCellsAdjacentToGroup (List<PF_Cell> cellGroup)
	{
		List<PF_Cell> output = new List<PF_Cell> ();
		for (int i = 0; i < cellGroup.Count; i++) {
			for (int j = 0; j < cellGroup[i].neighbors.Length; j++) {
				PF_Cell c = cellGroup [i].neighbors [j] as PF_Cell;
				if (c != null && c.IsBlockValid () && !output.Contains (c) && !cellGroup.Contains (c)) {
					output.Add (c);
				}
			}
		}
		return output;
	}

	/// <summary>
	/// Sends every block in the column above b, not only the one right above it, into an immediate
	/// fall.
	/// </summary>
	public static void BlockStartedToFall (PF_Block b)
	{
		PF_Cell currentCell = b.cell.GetNeighbor (SquareNode.Adjacency.NORTH);
		while (currentCell != null) {
			if (currentCell.block != null)
				currentCell.block.FallImmediate (true);
			currentCell = currentCell.GetNeighbor (SquareNode.Adjacency.NORTH);
		}
	}

	/// <summary>
	/// Only queues the block and its cell. The destruction, the replacement spawn and the falls
	/// above happen in the next LateUpdate.
	/// </summary>
	public static void DestroyBlock (PF_Block b)
	{
		instance.blocksDestroyedThisFrame.Add (b);
		instance.cellsClearedThisFrame.Add (b.cell);
	}

	void DestroyBlockCallback (PF_Block b)
	{
		Factory.Destroy (b.gameObject);
	}

	/// <summary>
	/// Follows neighbors[0] from the cell, skipping occupied cells, until it stops on an empty cell
	/// that is a spawner, and then spawns a block there.
	/// </summary>
	PF_Block SpawnReplacementBlock (PF_Cell c)
	{
		PF_Cell currentCell = c;
		do {
			do {
				currentCell = currentCell.neighbors [0] as PF_Cell;
			} while (currentCell != null && currentCell.block != null);
		} while (!currentCell.spawner);
		return PF_GameplayManager.SpawnBlock (currentCell);
	}

	/// <summary>
	/// Does the same walk as the cell overload, starting from the block's own cell.
	/// </summary>
	PF_Block SpawnReplacementBlock (PF_Block b)
	{
		PF_Cell currentCell = b.cell;
		do {
			do {
				currentCell = currentCell.neighbors [0] as PF_Cell;
			} while (currentCell != null && currentCell.block != null);
		} while (!currentCell.spawner);
		return PF_GameplayManager.SpawnBlock (currentCell);
	}

	/// <summary>
	/// With no color filter every active block is recoloured. Random.Range(0, 5) gives integers 0
	/// to 4, so only the first five BlockColor values can come out.
	/// </summary>
	public static void RandomizeBlocks (PF_Block.BlockColor[] blockColors = null)
	{
		foreach (List<PF_Block> list in instance.activeBlocks) {
			foreach (PF_Block block in list) {
				if (blockColors == null || blockColors.Contains (block.blockColor)) {
					block.SetColor ((PF_Block.BlockColor)Random.Range (0, 5), true);
				}
			}
		}
		PlayfieldUpdated ();
	}

	/// <summary>
	/// Every wild block on the character's side takes the color of the block in the character's
	/// current cell. Nothing changes when that cell is empty.
	/// </summary>
	public static void UpdateWildBlocks (PF_Character character)
	{
		List<PF_Cell> list = GetCellsForSide (character.MySide);
		foreach (PF_Cell cell in list) {
			if (cell.block != null) {
				if (cell.block.Wild && character.CurCell.block != null) {
					cell.block.SetColor (character.CurCell.block.blockColor, true);
				}
			}
		}
	}

	/// <summary>
	/// Gathers the source row's barriers from the outer edge toward the line and staggers their
	/// shine by half an interval each. A left side with the line at 6 gives 6 barriers, a start of
	/// 0.1 + 5·0.05 = 0.35, and delays from 0 to 0.25.
	/// </summary>
	public static void BarrierShineEffect (PF_Barrier source)
	{
		List<PF_Barrier> barriers = new List<PF_Barrier> ();
		float interval = 0.1f;
		if (source.MySide == PF_Character.Side.LEFT) {
			for (int i = 0; i <= PF_GameplayManager.Playfield.LinePosition - 1; i++) {
				barriers.Add (PF_GameplayManager.Playfield.GetCell (i, source.MyCell.yCoord).CurBarrier);
			}
		} else {
			for (int i = PF_GameplayManager.Playfield.Width - 1; i >= PF_GameplayManager.Playfield.LinePosition; i--) {
				barriers.Add (PF_GameplayManager.Playfield.GetCell (i, source.MyCell.yCoord).CurBarrier);
			}
		}

		PF_Character.Side side = source.MySide;
		float start = interval + (barriers.Count - 1) * (interval / 2);
		for (int i = 0; i < barriers.Count; i++) {
			barriers [i].ShineEffect (i * (interval / 2), interval, start, (int)side);
		}
		// The lockdown popup is shown for the player on the side opposite the barrier.
		if (side == PF_Character.Side.LEFT) {
			PF_UI.AddPopup (PF_GameplayManager.Players [1].TeamSlot, PF_PopupGroup.PopupEvents.LOCKDOWN);
		} else {
			PF_UI.AddPopup (PF_GameplayManager.Players [0].TeamSlot, PF_PopupGroup.PopupEvents.LOCKDOWN);
		}
	}

	/// <summary>
	/// When goals are moved, the markers tween over 0.75 s to world x = ±1, mirrored when inverted.
	/// The sudden-death banner is shown either way.
	/// </summary>
	public static void SuddenDeathAnimation (bool moveGoals)
	{
		if (moveGoals) {
			for (int i = 0; i < instance.goalMarkers.Length; i++) {
				instance.goalMarkers [i].transform.DOMoveX ((i == 0 ? 1 : -1) * (GameManager.Inverted ? -1 : 1), 0.75f);
			}
		}
		EnableSuddenDeathBanner (true);
	}

	/// <summary>
	/// Enables or disables the hype lines on the specified side of the playfield
	/// </summary>
	public static void EnableHypeLines (int characterSlot, bool enable)
	{
		// Slot 0 controls the left background lines, and any other slot controls the right.
		if (characterSlot == 0) {
			for (int i = 0; i < instance.leftSideScrolls.Length; i++) {
				instance.leftSideScrolls [i].gameObject.SetActive (enable);
			}
		} else {
			for (int i = 0; i < instance.rightSideScrolls.Length; i++) {
				instance.rightSideScrolls [i].gameObject.SetActive (enable);
			}
		}
	}

	/// <summary>
	/// Enables a warning sign on the specified side of the playfield (Yellow Tape)
	/// </summary>
	public static void EnableWarning (int index, bool enable, bool warning = true)
	{
		// Enabling shows the tape, shows either the scrolling warning or the sudden-death strip,
		// hides the second-wind banner, and slides the tape to its start position.
		float directionModifier;
		if (enable) {
			directionModifier = (index == 0 ? -1 : 1);
			instance.warningTape [index].SetActive (true);
			instance.warningTapeScroll [index].SetActive (warning);
			instance.suddenDeathTape [index].SetActive (!warning);
			instance.secondWindBanner [index].SetActive (false);
			iTween.MoveTo (instance.warningTape [index], iTween.Hash ("position", instance.warningTapeStartPos [index], "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "islocal", true));
		} else if (instance.warningTape [index].activeSelf) {
			directionModifier = (index == 0 ? 1 : -1);
			iTween.MoveTo (instance.warningTape [index], iTween.Hash ("position", instance.warningTapeStartPos [index] + Vector3.right * directionModifier, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "islocal", true, "oncompletetarget", instance.gameObject, "oncomplete", "DeactivateWarning"));
		}
	}

	/// <summary>
	/// Enables the sudden death banner on both sides of the playfield
	/// </summary>
	public static void EnableSuddenDeathBanner (bool enable)
	{
		// The flag false makes each side show the sudden-death strip instead of the scrolling
		// warning.
		for (int i = 0; i < instance.warningTape.Length; i++) {
			EnableWarning (i, enable, false);
		}
	}

	/// <summary>
	/// Called by name as the iTween completion target. It turns off both sides' tapes and
	/// second-wind banners, not only the side that was tweened out.
	/// </summary>
	void DeactivateWarning ()
	{
		for (int i = 0; i < warningTape.Length; i++) {
			warningTape [i].SetActive (false);
			secondWindBanner [i].SetActive (false);
		}
	}

	/// <summary>
	/// Enables the winner tape banner on the specified side of the playfield
	/// </summary>
	public static void EnableWinnerTape (int index)
	{
		// Shows the tape and slides it in 0.3 s from the hidden position set in Create to the
		// warning tape's rest position.
		instance.winnerTape [index].SetActive (true);
		iTween.MoveTo (instance.winnerTape [index], iTween.Hash ("position", instance.warningTapeStartPos [index], "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo, "islocal", true));
	}

	/// <summary>
	/// Enables the loser tape banner on the specified side of the playfield
	/// </summary>
	public static void EnableLoserTape (int index)
	{
		// Shows the tape and slides it the same way as the winner tape, to the warning tape's rest
		// position on that side.
		instance.loserTape [index].SetActive (true);
		iTween.MoveTo (instance.loserTape [index], iTween.Hash ("position", instance.warningTapeStartPos [index], "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo, "islocal", true));
	}

	/// <summary>
	/// Enables the second wind banner on the specified side of the playfield
	/// </summary>
	public static void EnableSecondWindBanner (int index)
	{
		// The side's split resets to 0 and rises at 2 per second, so the reveal takes about half a
		// second. The fill image is shown once the split reaches 1.
		instance.secondWindSplit [index] = 0;
		instance.secondWindBanner [index].SetActive (true);
		instance.secondWindFill[index].gameObject.SetActive (false);
		for (int i = 0; i < instance.secondWindBannerRenderers [index].Length; i++) {
			instance.secondWindBannerRenderers [index] [i].material.SetFloat ("_Split", instance.secondWindSplit [index]);
		}
		// The coroutine runs on the playfield instance, so it stops if that object is disabled or
		// destroyed.
		instance.StartCoroutine (instance.UpdateSecondWindSplit (index));
	}

	public IEnumerator UpdateSecondWindSplit (int index)
	{
		// The split is written every frame until it reaches 1, and may end slightly above 1 on the
		// last step.
		while (secondWindSplit [index] < 1) {
			secondWindSplit [index] += Time.deltaTime * secondWindSplitSpeed;
			for (int i = 0; i < secondWindBannerRenderers[index].Length; i++) {
				secondWindBannerRenderers [index] [i].material.SetFloat ("_Split", secondWindSplit [index]);
			}
			// Each side has its own split, so two banners started together reveal at their own pace.
			yield return new WaitForEndOfFrame ();
		}
		// The fill image is turned back on only after the reveal finishes, so fill updates made
		// before then stay hidden.
		instance.secondWindFill[index].gameObject.SetActive (true);
	}

	public static void UpdateSecondWindFill (int index, float amount)
	{
		// Sets the fill amount directly, with no tween, on the side's fill image found in Create.
		instance.secondWindFill [index].fillAmount = amount;
	}
}
