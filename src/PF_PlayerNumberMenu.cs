/*
 * Runs a grid menu whose cursor moves between SquareNode cells. Each frame, axis input from every
 * Rewired player is merged into one direction, and held directions repeat once per changeDelay. A
 * move updates selectedNode, selectedButton and curSelection, taking curSelection from the target
 * cell's PF_MainMenuButton value. selectedNode must be set before Start, which places the cursor
 * on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PF_PlayerNumberMenu : MenuBase
{
    public enum MenuOptions
    {
        ONE_V_ONE,
        TWO_V_TWO,
        ONE_V_LEVEL,
        TWO_V_LEVEL
    }

    public static PF_PlayerNumberMenu instance;
    /// <summary>
    /// Reads through the static instance, so Awake must have run first.
    /// </summary>
    public static int PlayerOneController
    {
        get { return instance.playerOneController; }
    }

    /// <summary>
    /// Direction from the latest ReceiveInput; NONE means no axis is beyond the dead zone.
    /// </summary>
    SquareNode.Adjacency inputDirection;
    public SquareNode selectedNode;
    public Button selectedButton;
    int playerOneController;

    private void Awake()
    {
        instance = this;
        base.Awake();
    }

    private void Start()
    {
        // The first option's Button is selected at start while the cursor goes to selectedNode;
        // curSelection is not set here.
        selectedButton = optionObjects[0].GetComponent<Button>();
        UpdateCursor(selectedNode);
    }

    private void Update()
    {
        UpdateRealTimeDelta();

        ReceiveInput();
    }

    public override void ReceiveInput()
    {
        float horizontal = 0;
        float vertical = 0;

        // A later player with non-zero input overwrites an earlier one, so on each axis the last
        // such player wins.
        foreach (Rewired.Player player in Rewired.ReInput.players.GetPlayers(false))
        {
            if (player.GetAxis("Horizontal") != 0)
                horizontal = player.GetAxis("Horizontal");
            if (player.GetAxis("Vertical") != 0)
                vertical = player.GetAxis("Vertical");
            if (player.GetButtonDown("Submit"))
                OptionSelected();
        }

        // Both axes share the dead zone, and the larger axis decides the direction, so (0.5,
        // -0.7) gives SOUTH.
        if (Mathf.Abs(horizontal) <= DEAD_ZONE && Mathf.Abs(vertical) <= DEAD_ZONE)
            inputDirection = SquareNode.Adjacency.NONE;
        else if (Mathf.Abs(horizontal) > Mathf.Abs(vertical))
        {
            // When both axes have equal magnitude, the vertical branch decides, so (0.6, 0.6)
            // gives NORTH.
            if (horizontal < -DEAD_ZONE)
                inputDirection = SquareNode.Adjacency.WEST;
            else if (horizontal > DEAD_ZONE)
                inputDirection = SquareNode.Adjacency.EAST;
        }
        else
        {
            if (vertical < -DEAD_ZONE)
                inputDirection = SquareNode.Adjacency.SOUTH;
            else if (vertical > DEAD_ZONE)
                inputDirection = SquareNode.Adjacency.NORTH;
        }

        // The first press moves at once because the timer sits at 0 while idle; holding a
        // direction then moves once per changeDelay.
        if (inputDirection != SquareNode.Adjacency.NONE)
        {
            changeTimer -= Time.deltaTime;
            if (changeTimer <= 0)
            {
                changeTimer = changeDelay;
                MoveCursor(inputDirection);
            }
        }
        if (inputDirection == SquareNode.Adjacency.NONE)
        {
            // Resetting to 0 on release makes the next press move immediately.
            changeTimer = 0;
        }
    }

    void MoveCursor(SquareNode.Adjacency direction)
    {
        // A null neighbor marks a grid edge, and nothing changes; the neighbors array is indexed
        // by the Adjacency value.
        if (selectedNode.neighbors[(int)direction] != null)
        {
            // No sound plays when a neighbor points back to the same node.
            if (selectedNode != selectedNode.neighbors[(int)direction])
                AudioManager.PlayOneShot2D(moveCursorSound, true);
            selectedNode = selectedNode.neighbors[(int)direction];
            selectedButton = selectedNode.content.GetComponent<Button>();
            // The selection value comes from the button's buttonValue, not from its position in
            // optionObjects.
            curSelection = selectedButton.GetComponent<PF_MainMenuButton>().buttonValue;
            UpdateCursor(selectedNode);
        }
    }

    void UpdateCursor(SquareNode node)
    {
        // Passing false keeps the cursor's local values, so it sits relative to the new cell.
        cursor.GetComponent<RectTransform>().SetParent(node.content.transform, false);
        cursor.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
    }

    /// <summary>
    /// Left empty; selection changes go through MoveCursor.
    /// </summary>
    public override void ChangeSelected(int s)
    {

    }

    public override void OptionSelected(MonoBehaviour comp)
    {
        // The passed component is ignored, and the current selection is used instead.
        if (selectedButton != null)
            OptionSelected(curSelection);
    }

    public override void OptionSelected(int option)
    {
        // All four options simply exit this menu; other values do nothing.
        switch (option)
        {
            case (int)MenuOptions.ONE_V_ONE:
                Exit();
                break;
            case (int)MenuOptions.TWO_V_TWO:
                Exit();
                break;
            case (int)MenuOptions.ONE_V_LEVEL:
                Exit();
                break;
            case (int)MenuOptions.TWO_V_LEVEL:
                Exit();
                break;
        }
    }
}
