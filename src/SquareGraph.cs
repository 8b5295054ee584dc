using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A square grid of nodes. The playfield builds its cells with Setup: width columns and twice
/// height rows, the playable rows at the bottom and the spawner rows above them. Menu grids such
/// as stage select are laid out in the scene and only list their nodes.
/// </summary>
public class SquareGraph : MonoBehaviour
{
    public int width = 12;
    public int height = 6;

    // The node every Setup copies; for the playfield, the cell.
    public GameObject nodePrefab;

    // Every node of the grid, first node first. Menu grids list theirs in the scene.
    public List<SquareNode> nodes = new List<SquareNode>();

    SquareNode[,] nodeArray;

    /// <summary>
    /// Indexed [x, y]. Setup makes it width by height * 2.
    /// </summary>
    public SquareNode[,] NodeArray { get { return nodeArray; } }

    void Awake()
    {
        // A grid laid out in the scene without a list takes its child nodes in order.
        if (nodes == null || nodes.Count == 0)
        {
            nodes = new List<SquareNode>(GetComponentsInChildren<SquareNode>(true));
        }
    }

    /// <summary>
    /// Replaces the nodes with a fresh width by height * 2 grid. Node (x, y) sits at local (x, 0,
    /// y), one unit apart, so row y is read back from z. Rows from height up are spawner rows.
    /// Each node is linked to the nodes beside it.
    /// </summary>
    public void Setup()
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] != null)
            {
                DestroyImmediate(nodes[i].gameObject);
            }
        }
        nodes.Clear();

        int rows = height * 2;
        nodeArray = new SquareNode[width, rows];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                GameObject go = Instantiate(nodePrefab);
                go.name = "Cell " + x + ", " + y;
                go.transform.SetParent(transform, false);
                go.transform.localPosition = new Vector3(x, 0, y);
                go.SetActive(true);

                SquareNode node = go.GetComponent<SquareNode>();
                node.xCoord = x;
                node.yCoord = y;
                node.state = SquareNode.NodeState.EMPTY;
                for (int i = 0; i < node.neighbors.Length; i++)
                {
                    node.neighbors[i] = null;
                }

                PF_Cell cell = node as PF_Cell;
                if (cell != null)
                {
                    cell.spawner = y >= height;
                }

                nodeArray[x, y] = node;
                nodes.Add(node);
            }
        }

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                if (y + 1 < rows)
                {
                    nodeArray[x, y].ConnectNode(nodeArray[x, y + 1], SquareNode.Adjacency.NORTH);
                }
                if (x + 1 < width)
                {
                    nodeArray[x, y].ConnectNode(nodeArray[x + 1, y], SquareNode.Adjacency.EAST);
                }
            }
        }
    }

    public SquareNode GetNode(int x, int y)
    {
        return nodeArray[x, y];
    }
}
