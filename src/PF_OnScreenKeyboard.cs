/*
 * Runs an on-screen keyboard driven by one Rewired player, chosen by playerSlot in Awake. Setup
 * gives each option object either a letter group or a bare index. Stick input moves a cursor
 * between the keys, which are SquareNodes in a grid. Pressing a letter key again cycles its
 * group's characters in place, and moving the cursor away commits the character. Show resets the
 * text and the limit. Confirm sends completeMessage with the text to target through SendMessage.
 * Back sends cancelMessage, if one is set, and then exits.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;

public class PF_OnScreenKeyboard : MenuBase
{
    /// <summary>
    /// SetCapsMode upper- or lower-cases the labels of these keys. letterKeys[0] is where the
    /// cursor starts.
    /// </summary>
    public OnscreenKey[] letterKeys;
    public OnscreenKey shiftKey;
    public LetterGroup[] letterGroups;
    public int playerSlot;
    public enum CapsMode
    {
        LOWER,
        SHIFT,
        CAPS_LOCK
    }

    private SquareNode.Adjacency inputDirection;
    private SquareNode selectedNode;
    private OnscreenKey currentKey;

    public TextMeshProUGUI displayText;
    public TextMeshProUGUI characterLimitText;
    public TextMeshProUGUI statusText;
    public GameObject target;
    public string completeMessage;
    public string cancelMessage;
    /// <summary>
    /// Maximum text length. Each Show call replaces it.
    /// </summary>
    private int characterLimit = 32;

    /// <summary>
    /// Position inside the current key's character group.
    /// </summary>
    private int characterIndex;
    /// <summary>
    /// Text position that a repeated press overwrites.
    /// </summary>
    private int inputIndex;

    /// <summary>
    /// True once a letter has been placed and the cursor has not moved since. While true, another
    /// press cycles the letter instead of appending.
    /// </summary>
    private bool letterSelected;
    private CapsMode capsMode;

    private void Awake()
    {
        // Only one player is listed, so ReceiveInput reads players[0] alone.
        players = new List<Player>();
        players.Add(ReInput.players.GetPlayer(playerSlot));
    }

    // Start is called before the first frame update
    void Start()
    {
        base.Start();

        displayText.text = string.Empty;

        Setup(letterGroups);

        selectedNode = letterKeys[0].GetComponent<SquareNode>();
        UpdateCursor(selectedNode);

        UpdateCharacterLimitText();
    }

    /// <summary>
    /// Stores the receiver and the completion message name, then resets. cancelMessage keeps
    /// whatever value it had.
    /// </summary>
    public void Show(GameObject t, string message, string status = "", int limit = 32)
    {
        target = t;
        completeMessage = message;
        Show(status, limit);
    }

    /// <summary>
    /// Resets the typing state but leaves capsMode and the cursor position unchanged.
    /// </summary>
    public void Show(string status, int limit = 32)
    {
        characterLimit = limit;
        characterIndex = 0;
        inputIndex = 0;
        letterSelected = false;
        displayText.text = string.Empty;
        UpdateCharacterLimitText();
        if(statusText != null)
        {
            statusText.text = status;
        }
        this.gameObject.SetActive(true);
    }

    public override void ReceiveInput()
    {
        float horizontalR = 0f;
        float verticalR = 0f;

        if (players[0].GetAxis("Horizontal") != 0f)
        {
            horizontalR = players[0].GetAxis("Horizontal");
        }

        if (players[0].GetAxis("Vertical") != 0f)
        {
            verticalR = players[0].GetAxis("Vertical");
        }
        if (players[0].GetButtonDown("Submit"))
        {
            OptionSelected();
        }
        if (players[0].GetButtonDown("Back"))
        {
            CancelPressed();
        }

        // The larger axis decides the direction, and ties go to the vertical branch.
        if (Mathf.Abs(horizontalR) <= DEAD_ZONE && Mathf.Abs(verticalR) <= DEAD_ZONE)
        {
            inputDirection = SquareNode.Adjacency.NONE;
        }
        else if (Mathf.Abs(horizontalR) > Mathf.Abs(verticalR))
        {
            if (horizontalR < -DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.WEST;

            }
            else if (horizontalR > DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.EAST;

            }
        }
        else
        {
            if (verticalR < -DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.SOUTH;

            }
            else if (verticalR > DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.NORTH;
            }
        }

        // While a direction is held, the cursor steps once every changeDelay seconds. Letting go
        // sets the timer to zero, so the next push moves at once.
        if (inputDirection != SquareNode.Adjacency.NONE)
        {
            changeTimer -= Time.deltaTime;
            if (changeTimer <= 0f)
            {
                changeTimer = changeDelay;
                MoveCursor(inputDirection);
            }
        }
        if (inputDirection == SquareNode.Adjacency.NONE)
        {
            changeTimer = 0f;
        }
    }

    public override void OptionSelected()
    {
        if (selectedNode != null)
        {
            OptionSelected(selectedNode.GetComponent<OnscreenKey>());
        }
    }

    public override void OptionSelected(int option)
    {

    }

    void OptionSelected(OnscreenKey key)
    {
        switch (key.keyType)
        {
            case OnscreenKey.KeyType.LETTER:
                // At the limit, letter presses are ignored, even ones that would only cycle the
                // last character. With a limit of 3 and "abc" shown, pressing the same key again
                // changes nothing.
                if (displayText.text.Length < characterLimit)
                {
                    // The first press appends the group's first character. It is uppercased in
                    // SHIFT and CAPS_LOCK.
                    if (!letterSelected)
                    {
                        characterIndex = 0;
                        if(capsMode == CapsMode.LOWER)
                        {
                            displayText.text += key.Characters[characterIndex];
                        }
                        else
                        {
                            displayText.text += key.Characters[characterIndex].ToString().ToUpper();
                        }
                        letterSelected = true;
                    }
                    else
                    {
                        // A repeated press steps through the group and wraps around. With letters
                        // a, b, c, four presses show a, b, c, a, each written over the character
                        // at inputIndex.
                        characterIndex++;
                        if (characterIndex >= key.Characters.Length)
                        {
                            characterIndex = 0;
                        }
                        char[] charArr = displayText.text.ToCharArray();
                        if (capsMode == CapsMode.LOWER)
                        {
                            charArr[inputIndex] = key.Characters[characterIndex];
                        }
                        else
                        {
                            charArr[inputIndex] = char.ToUpper(key.Characters[characterIndex]);
                        }
                        displayText.text = new string(charArr);
                    }
                    UpdateCharacterLimitText();
                }
                break;

            // Cycles LOWER, then SHIFT, then CAPS_LOCK, then back to LOWER.
            case OnscreenKey.KeyType.CAPITALIZE:
                if(capsMode == CapsMode.LOWER)
                {
                    SetCapsMode(CapsMode.SHIFT);
                }
                else if (capsMode == CapsMode.SHIFT)
                {
                    SetCapsMode(CapsMode.CAPS_LOCK);
                }
                else
                {
                    SetCapsMode(CapsMode.LOWER);
                }
                break;

            case OnscreenKey.KeyType.SPACE:
                // A space is appended whole and moves inputIndex past it, so it is never cycled.
                // Like a letter, it is ignored at the limit.
                if (displayText.text.Length < characterLimit)
                {
                    displayText.text += " ";
                    inputIndex++;
                    UpdateCharacterLimitText();
                }
                break;

            // Does nothing on empty text. Otherwise it drops the last character and moves
            // inputIndex back one.
            case OnscreenKey.KeyType.BACKSPACE:
                if (!string.IsNullOrEmpty(displayText.text))
                {
                    List<char> truncatedText = new List<char>(displayText.text.ToCharArray());
                    truncatedText.RemoveAt(truncatedText.Count - 1);
                    displayText.text = new string(truncatedText.ToArray());
                    inputIndex--;
                    UpdateCharacterLimitText();
                }
                break;
            // Confirm does not hide the keyboard. DonePressed only notifies the target.
            case OnscreenKey.KeyType.CONFIRM:
                DonePressed();
                break;
        }
    }

    /// <summary>
    /// Shows the count and the limit, for example "5/32".
    /// </summary>
    void UpdateCharacterLimitText()
    {
        characterLimitText.text = displayText.text.Length+"/"+characterLimit;
    }

    public override void ChangeSelected(int s)
    {

    }

    /// <summary>
    /// Empty text is never sent, and with no target confirm does nothing.
    /// </summary>
    void DonePressed()
    {
        if(string.IsNullOrEmpty(displayText.text))
        {
            return;
        }

        if (target != null)
        {
            target.SendMessage(completeMessage, displayText.text);
        }
    }

    /// <summary>
    /// Exit runs whether or not a cancel message was sent.
    /// </summary>
    void CancelPressed()
    {
        if(target != null && !string.IsNullOrEmpty(cancelMessage))
        {
            target.SendMessage(cancelMessage);
        }
        Exit();
    }

    /// <summary>
    /// The shift key's label shows lower, capitalised, or upper case to mark the mode. Every letter
    /// key label is lower- or uppercased to match.
    /// </summary>
    void SetCapsMode(CapsMode c)
    {
        capsMode = c;
        switch (c)
        {
            case CapsMode.LOWER:
                shiftKey.text.text = "shift";
                break;
            case CapsMode.SHIFT:
                shiftKey.text.text = "Shift";
                break;
            case CapsMode.CAPS_LOCK:
                shiftKey.text.text = "SHIFT";
                break;
        }
        foreach (var key in letterKeys)
        {
            if(c == CapsMode.LOWER)
            {
                key.text.text = key.text.text.ToLower();
            }
            else
            {
                key.text.text = key.text.text.ToUpper();

            }
        }
    }

    /// <summary>
    /// Leaving a key after placing a letter commits it. inputIndex moves to the next position and a
    /// one-shot SHIFT returns to LOWER. characterIndex resets, so the next key starts at its first
    /// character.
    /// </summary>
    void MoveCursor(SquareNode.Adjacency direction)
    {
        if (selectedNode.neighbors[(int)direction] != null)
        {
            if (selectedNode != selectedNode.neighbors[(int)direction])
            {
                AudioManager.PlayOneShot2D(moveCursorSound, true);
            }

            selectedNode = selectedNode.neighbors[(int)direction];
            currentKey = selectedNode.GetComponent<OnscreenKey>();
            curSelection = currentKey.Index;
            UpdateCursor(selectedNode);
            if (letterSelected)
            {
                inputIndex++;
                if (capsMode == CapsMode.SHIFT)
                {
                    SetCapsMode(CapsMode.LOWER);
                }
            }
            letterSelected = false;
            characterIndex = 0;
        }
    }

    void UpdateCursor(SquareNode node)
    {
        // Moves the cursor to the node's world position instead of reparenting it.
        cursor.GetComponent<RectTransform>().SetPositionAndRotation(node.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Groups are matched to option objects by position. Objects beyond the number of groups get
    /// only an index and no letters.
    /// </summary>
    public void Setup(LetterGroup[] groups)
    {
        for (int i = 0; i < optionObjects.Length; i++)
        {
            if (i < groups.Length)
            {
                optionObjects[i].GetComponent<OnscreenKey>().Setup(groups[i].letters, i, this);
            }
            else
            {
                optionObjects[i].GetComponent<OnscreenKey>().Setup(i, this);
            }
        }
    }

    public void ShowMessage(string message)
    {
        if(statusText != null)
        {
            statusText.text = message;
        }
    }
}

/// <summary>
/// Serialized so that each key's characters can be set in the inspector. Their order is the cycling
/// order.
/// </summary>
[System.Serializable]
public class LetterGroup
{
    [SerializeField]
    public char[] letters;
}
