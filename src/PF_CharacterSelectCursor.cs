using UnityEngine;
using Rewired;

public class PF_CharacterSelectCursor : MonoBehaviour
{
    #region Variables
    // GameObject highlights for this player
    public GameObject[] deactivateForOtherPlayer;

    // The priority of the each object for swapping off
    public int[] deactivationPriorities;

    // The node we're currently occupying
    private SquareNode myNode;
    #endregion

    #region Accessors
    public SquareNode MyNode
    {
        get
        {
            return myNode;
        }
    }
    #endregion
    #region Methods
    // Move this object to a specific node
    public void SelectNode(SquareNode node)
    {
        // Parenting to the node makes the cursor follow the node if it moves.
        this.transform.SetParent(node.transform);
        this.transform.localPosition = Vector3.zero;

        myNode = node;
    }

    // To avoid overlapping with other players
    public void EnableOverlap(bool enable)
    {
        for (int i = 0; i < deactivateForOtherPlayer.Length; i++)
            deactivateForOtherPlayer[i].SetActive(enable);
    }
    #endregion
}
