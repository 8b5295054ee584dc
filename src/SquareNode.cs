using UnityEngine;

/// <summary>
/// A node of a square grid. Each node keeps up to four neighbours indexed by Adjacency, going
/// clockwise from north, and links are kept both ways. Cells, waves and menu buttons are nodes.
/// </summary>
public class SquareNode : MonoBehaviour
{
    public enum Adjacency { NORTH, EAST, SOUTH, WEST, NONE };
    public enum NodeState { EMPTY, FILLED };

    public NodeState state;

    public int xCoord;
    public int yCoord;

    // Wired in the scene for menu grids, or filled by SquareGraph.Setup and ConnectNode.
    public SquareNode[] neighbors = new SquareNode[4];

    // The object this node stands for, such as the button of a menu grid.
    public GameObject content;

    protected virtual void Awake()
    {
        // Neighbours wired in the scene are kept; a missing or short array is grown to four.
        if (neighbors == null)
        {
            neighbors = new SquareNode[4];
        }
        else if (neighbors.Length < 4)
        {
            SquareNode[] wired = neighbors;
            neighbors = new SquareNode[4];
            for (int i = 0; i < wired.Length; i++)
            {
                neighbors[i] = wired[i];
            }
        }
    }

    /// <summary>
    /// The direction facing the given one: NORTH and SOUTH, EAST and WEST.
    /// </summary>
    static Adjacency Opposite(Adjacency dir)
    {
        if (dir == Adjacency.NONE)
        {
            return Adjacency.NONE;
        }
        return (Adjacency)(((int)dir + 2) % 4);
    }

    /// <summary>
    /// Links other as the neighbour in dir and this node as other's neighbour the opposite way.
    /// Whatever either side was linked to there before loses its link back, so passing null cuts
    /// the link on both sides.
    /// </summary>
    public void ConnectNode(SquareNode other, Adjacency dir)
    {
        int index = (int)dir;
        int back = (int)Opposite(dir);

        SquareNode old = neighbors[index];
        if (old != null && old != other && old.neighbors[back] == this)
        {
            old.neighbors[back] = null;
        }
        neighbors[index] = other;

        if (other != null)
        {
            SquareNode otherOld = other.neighbors[back];
            if (otherOld != null && otherOld != this && otherOld.neighbors[index] == other)
            {
                otherOld.neighbors[index] = null;
            }
            other.neighbors[back] = this;
        }
    }

    public bool IsNeighbor(SquareNode node)
    {
        if (node == null)
        {
            return false;
        }
        for (int i = 0; i < neighbors.Length; i++)
        {
            if (neighbors[i] == node)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Where the node lies from this one by their coordinates; NONE unless the two are side by
    /// side. North is the next row up.
    /// </summary>
    public Adjacency GetNeighborRelationship(SquareNode node)
    {
        int dx = node.xCoord - xCoord;
        int dy = node.yCoord - yCoord;
        if (dx == 0 && dy == 1)
        {
            return Adjacency.NORTH;
        }
        if (dx == 1 && dy == 0)
        {
            return Adjacency.EAST;
        }
        if (dx == 0 && dy == -1)
        {
            return Adjacency.SOUTH;
        }
        if (dx == -1 && dy == 0)
        {
            return Adjacency.WEST;
        }
        return Adjacency.NONE;
    }
}
