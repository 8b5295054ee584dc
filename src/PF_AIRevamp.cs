using UnityEngine;
using System.Collections.Generic;
using Muffin.DevTools;

/// <summary>
/// Computer player. It reads the board (its side's block groups, the locked rows, the waves coming
/// at it and its meter) and plays through the same commands a player's input gives, so the command
/// delegates and the controls display see everything it does.
/// Settings holds the difficulty level's settings first and, when the fighter has its own, those
/// after it: how well it plays (reaction, walking pace, mistakes, dodging) comes from the level,
/// and how it likes to play (aggression, group size, swaps, hype) from the last entry.
/// </summary>
public class PF_AIRevamp : MonoBehaviour
{
    private enum PlanAction
    {
        NONE,
        ATTACK,
        PICK_SWAP,
        SWAP
    }

    private PF_AISettings[] settings;
    private PF_Character character;

    private float decisionTimer;
    private float stepTimer;
    private float waitTime;

    //The cell the AI is walking to and what it does there. A swap is two steps: the block to move
    //  is picked first, then it is dropped next to the group it grows.
    private PF_Cell targetCell;
    private PlanAction plan = PlanAction.NONE;
    private PF_Cell swapDestination;

    private const float PATIENCE = 3f;
    private const int DODGE_DISTANCE = 3;

    public PF_AISettings[] Settings {
        get { return settings; }
        set { settings = value; }
    }

    private PF_AISettings Level { get { return settings[0]; } }
    private PF_AISettings Style { get { return settings[settings.Length - 1]; } }

    void Awake()
    {
        character = GetComponent<PF_Character>();
    }

    void Update()
    {
        if (settings == null || settings.Length == 0 || !character.enabled) {
            return;
        }
        if (PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING) {
            ClearPlan();
            return;
        }

        decisionTimer -= Time.deltaTime;
        stepTimer -= Time.deltaTime;
        waitTime += Time.deltaTime;

        if (!character.CanAct() || character.IsMoving) {
            return;
        }

        // Walking happens at the level's pace; everything else waits for a decision.
        if (plan != PlanAction.NONE && stepTimer <= 0 && !CarryOutPlan()) {
            return;
        }

        if (decisionTimer > 0) {
            return;
        }
        decisionTimer = Level.reactionTime * Random.Range(0.75f, 1.25f);

        if (Dodge()) {
            return;
        }

        if (character.SuperReady && character.HypeEnabled && Random.value < Style.hypeChance) {
            character.HypeCommand();
            return;
        }

        if (plan == PlanAction.NONE) {
            ChoosePlan();
        }
    }

    #region Plans
    /// <summary>
    /// Takes one step of the plan. Returns true when the AI is free to decide something else this
    /// frame.
    /// </summary>
    private bool CarryOutPlan()
    {
        if (!IsStillGood()) {
            ClearPlan();
            return true;
        }

        if (character.CurCell != targetCell) {
            StepToward(targetCell);
            stepTimer = Level.moveInterval;
            return false;
        }

        switch (plan) {
            case PlanAction.ATTACK:
                character.AttackCommand();
                ClearPlan();
                break;
            case PlanAction.PICK_SWAP:
                if (character.SwapCell != null) {
                    // An old pick is dropped first; cancelling puts the character back on it, and
                    // the next steps walk on from there.
                    character.CancelSwapCommand();
                    stepTimer = Level.moveInterval;
                    return false;
                }
                character.SwapCommand();
                if (character.SwapCell == targetCell) {
                    targetCell = swapDestination;
                    plan = PlanAction.SWAP;
                } else {
                    ClearPlan();
                }
                break;
            case PlanAction.SWAP:
                character.SwapCommand();
                ClearPlan();
                break;
        }
        stepTimer = Level.moveInterval;
        return false;
    }

    private bool IsStillGood()
    {
        if (targetCell == null || !character.CanWalkOnCell(targetCell)) {
            return false;
        }
        switch (plan) {
            case PlanAction.ATTACK:
                return character.AttackEnabled && targetCell.IsBlockValid() && targetCell.block.GroupSize >= character.MinAttackSize;
            case PlanAction.PICK_SWAP:
                return character.SwapEnabled && targetCell.IsBlockValid() && swapDestination != null && swapDestination.IsBlockValid();
            case PlanAction.SWAP:
                return character.SwapEnabled && character.SwapCell != null && targetCell.IsBlockValid();
        }
        return false;
    }

    private void ClearPlan()
    {
        plan = PlanAction.NONE;
        targetCell = null;
        swapDestination = null;
    }

    /// <summary>
    /// Picks the best group to attack; when none is big enough for its taste it grows one with a
    /// swap, and after waiting long enough it settles for any group that can attack.
    /// </summary>
    private void ChoosePlan()
    {
        List<List<PF_Cell>> groups = PF_Playfield.CellGroups[character.GetIndexFromSide()];
        bool[] locked = PF_Playfield.LockedOutRow[character.GetIndexFromSide()];
        int wanted = character.MinAttackSize + Mathf.RoundToInt((1f - Style.aggression) * Style.extraGroupSize);
        if (waitTime > PATIENCE) {
            wanted = character.MinAttackSize;
        }

        if (character.AttackEnabled) {
            List<PF_Cell> best = null;
            PF_Cell bestCell = null;
            float bestScore = float.MinValue;
            List<List<PF_Cell>> candidates = new List<List<PF_Cell>>();
            for (int i = 0; i < groups.Count; i++) {
                List<PF_Cell> g = groups[i];
                if (g.Count < character.MinAttackSize || !g[0].IsBlockValid()) {
                    continue;
                }
                candidates.Add(g);
                PF_Cell nearest = NearestWalkable(g);
                if (nearest == null) {
                    continue;
                }
                float score = g.Count - Distance(character.CurCell, nearest) * 0.3f;
                if (character.IsSpecialCostMet(g[0].block) && Random.value < Style.specialChance) {
                    score += 10f;
                }
                if (InLockedRow(g, locked)) {
                    score -= 5f;
                }
                if (g.Count < wanted) {
                    score -= 20f;
                }
                if (score > bestScore) {
                    bestScore = score;
                    best = g;
                    bestCell = nearest;
                }
            }

            // A mistake goes for any group that can attack, however poor.
            if (candidates.Count > 0 && Random.value < Level.mistakeChance) {
                best = candidates[Random.Range(0, candidates.Count)];
                bestCell = NearestWalkable(best);
                wanted = character.MinAttackSize;
            }

            if (best != null && bestCell != null && best.Count >= wanted) {
                plan = PlanAction.ATTACK;
                targetCell = bestCell;
                waitTime = 0;
                return;
            }
        }

        if (character.SwapEnabled && Random.value < Style.swapChance) {
            PlanSwap(groups);
        }
    }

    /// <summary>
    /// Finds a block of a group's colour away from it and a cell next to the group to drop it on.
    /// </summary>
    private void PlanSwap(List<List<PF_Cell>> groups)
    {
        for (int i = 0; i < groups.Count; i++) {
            List<PF_Cell> g = groups[i];
            if (!g[0].IsBlockValid()) {
                continue;
            }
            PF_Block.BlockColor color = g[0].block.blockColor;
            List<PF_Cell> around = PF_Playfield.GetCellsAdjacentToGroup(g);
            PF_Cell destination = null;
            for (int j = 0; j < around.Count; j++) {
                if (character.CanWalkOnCell(around[j]) && !around[j].block.ColorEquals(color)) {
                    destination = around[j];
                    break;
                }
            }
            if (destination == null) {
                continue;
            }

            PF_Cell source = null;
            int sourceDist = int.MaxValue;
            foreach (PF_Cell c in PF_Playfield.GetCellsForSide(character.MySide)) {
                if (!character.CanWalkOnCell(c) || !c.IsBlockValid() || g.Contains(c) || around.Contains(c)) {
                    continue;
                }
                if (c.block.blockColor != color) {
                    continue;
                }
                int d = Distance(character.CurCell, c);
                if (d < sourceDist) {
                    source = c;
                    sourceDist = d;
                }
            }
            if (source != null) {
                plan = PlanAction.PICK_SWAP;
                targetCell = source;
                swapDestination = destination;
                return;
            }
        }
    }

    private bool InLockedRow(List<PF_Cell> g, bool[] locked)
    {
        for (int i = 0; i < g.Count; i++) {
            if (g[i].yCoord < locked.Length && !locked[g[i].yCoord]) {
                return false;
            }
        }
        return true;
    }

    private PF_Cell NearestWalkable(List<PF_Cell> g)
    {
        PF_Cell best = null;
        int bestDist = int.MaxValue;
        for (int i = 0; i < g.Count; i++) {
            if (!character.CanWalkOnCell(g[i])) {
                continue;
            }
            int d = Distance(character.CurCell, g[i]);
            if (d < bestDist) {
                best = g[i];
                bestDist = d;
            }
        }
        return best;
    }

    private static int Distance(PF_Cell a, PF_Cell b)
    {
        return Mathf.Abs(a.xCoord - b.xCoord) + Mathf.Abs(a.yCoord - b.yCoord);
    }
    #endregion

    #region Movement
    /// <summary>
    /// Steps along the shortest walkable path, so barriers are walked around.
    /// </summary>
    private void StepToward(PF_Cell goal)
    {
        PF_Cell start = character.CurCell;
        Dictionary<PF_Cell, PF_Cell> cameFrom = new Dictionary<PF_Cell, PF_Cell>();
        Queue<PF_Cell> frontier = new Queue<PF_Cell>();
        cameFrom[start] = null;
        frontier.Enqueue(start);
        while (frontier.Count > 0) {
            PF_Cell c = frontier.Dequeue();
            if (c == goal) {
                break;
            }
            for (int i = 0; i < 4; i++) {
                PF_Cell n = c.GetNeighbor(i);
                if (n != null && !cameFrom.ContainsKey(n) && character.CanWalkOnCell(n)) {
                    cameFrom[n] = c;
                    frontier.Enqueue(n);
                }
            }
        }

        if (!cameFrom.ContainsKey(goal)) {
            ClearPlan();
            return;
        }
        PF_Cell step = goal;
        while (cameFrom[step] != start) {
            step = cameFrom[step];
        }
        character.MoveCommand(DirectionTo(start, step));
    }

    private static Direction DirectionTo(PF_Cell from, PF_Cell to)
    {
        if (to.xCoord > from.xCoord) {
            return Direction.RIGHT;
        }
        if (to.xCoord < from.xCoord) {
            return Direction.LEFT;
        }
        return to.yCoord > from.yCoord ? Direction.UP : Direction.DOWN;
    }

    /// <summary>
    /// Steps out of the row of an opposing wave that is about to arrive.
    /// </summary>
    private bool Dodge()
    {
        if (!IsThreatened(character.CurCell.yCoord) || Random.value >= Level.dodgeChance) {
            return false;
        }
        PF_Cell up = character.CurCell.GetNeighbor(SquareNode.Adjacency.NORTH);
        PF_Cell down = character.CurCell.GetNeighbor(SquareNode.Adjacency.SOUTH);
        if (character.CanWalkOnCell(up) && !IsThreatened(up.yCoord)) {
            character.MoveCommand(Direction.UP);
            return true;
        }
        if (character.CanWalkOnCell(down) && !IsThreatened(down.yCoord)) {
            character.MoveCommand(Direction.DOWN);
            return true;
        }
        return false;
    }

    private bool IsThreatened(int row)
    {
        List<PF_Wave> waves = PF_GameplayManager.WaveList;
        int x = character.CurCell.xCoord;
        for (int i = 0; i < waves.Count; i++) {
            PF_Wave w = waves[i];
            if (w.Owner == null || w.Owner.Team == character.Team || w.yCoord != row) {
                continue;
            }
            int ahead = (x - w.xCoord) * (int)w.GetDirection;
            if (ahead >= 0 && ahead <= DODGE_DISTANCE) {
                return true;
            }
        }
        return false;
    }
    #endregion
}
