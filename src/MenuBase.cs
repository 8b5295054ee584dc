using System.Collections.Generic;
using UnityEngine;
using Rewired;

/// <summary>
/// The base of every menu screen: a list of options stepped through with menuAxis, a cursor that
/// sits on the selected option, and Submit to choose it. Menus run on real time so they still work
/// while the game is paused (timeScale 0). Back is left to each menu.
/// </summary>
public abstract class MenuBase : MonoBehaviour
{
    /// <summary>
    /// Indexed by option number. Some menus build this at run time.
    /// </summary>
    public GameObject[] optionObjects = new GameObject[0];
    public GameObject cursor;

    public AudioClip moveCursorSound;
    public AudioClip chooseSelectionSound;

    /// <summary>
    /// Seconds between steps while the stick is held.
    /// </summary>
    public float changeDelay = 0.25f;
    /// <summary>
    /// "Vertical" steps with up and down (up goes to the option above), "Horizontal" with left and
    /// right.
    /// </summary>
    public string menuAxis = "Vertical";

    public int curSelection;

    protected float changeTimer;
    protected float realTimeDelta;

    /// <summary>
    /// The Rewired players that drive this menu. Every player by default; menus that belong to one
    /// player replace it in their own Awake.
    /// </summary>
    protected List<Player> players;

    /// <summary>
    /// The controller that opened this menu.
    /// </summary>
    protected int controllerWithFocus;

    protected const float DEAD_ZONE = 0.2f;

    protected void Awake()
    {
        players = new List<Player>(ReInput.players.GetPlayers());
    }

    protected void Start()
    {
        // Puts the cursor on the option selected at load.
        ChangeSelected(curSelection);
    }

    protected void Update()
    {
        UpdateRealTimeDelta();

        ReceiveInput();
    }

    /// <summary>
    /// Unscaled, so the pause menu keeps working while time is stopped.
    /// </summary>
    protected void UpdateRealTimeDelta()
    {
        realTimeDelta = Time.unscaledDeltaTime;
    }

    public virtual void Enter()
    {
        gameObject.SetActive(true);
        // The first push after entering moves at once.
        changeTimer = 0f;
    }

    public virtual void Exit()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The first player pushing menuAxis past the dead zone steps the selection, wrapping at both
    /// ends. Holding repeats every changeDelay; letting go zeroes the timer so the next push moves
    /// at once. Submit from any player chooses the selected option.
    /// </summary>
    public virtual void ReceiveInput()
    {
        float axis = 0f;
        bool submit = false;
        foreach (Player player in players)
        {
            if (axis == 0f)
            {
                axis = player.GetAxis(menuAxis);
            }
            if (player.GetButtonDown("Submit"))
            {
                submit = true;
            }
        }

        int step = 0;
        if (axis > DEAD_ZONE)
        {
            step = 1;
        }
        else if (axis < -DEAD_ZONE)
        {
            step = -1;
        }
        // Up is the option above, which is the lower index.
        if (menuAxis == "Vertical")
        {
            step = -step;
        }

        if (step != 0)
        {
            changeTimer -= realTimeDelta;
            if (changeTimer <= 0f)
            {
                changeTimer = changeDelay;
                if (optionObjects.Length > 0)
                {
                    int s = (curSelection + step) % optionObjects.Length;
                    if (s < 0)
                    {
                        s += optionObjects.Length;
                    }
                    ChangeSelected(s);
                }
            }
        }
        else
        {
            changeTimer = 0f;
        }

        if (submit)
        {
            OptionSelected();
        }
    }

    /// <summary>
    /// Plays the cursor sound when the selection changes and moves the cursor into the selected
    /// option, sized to fill it.
    /// </summary>
    public virtual void ChangeSelected(int s)
    {
        if (s != curSelection)
        {
            AudioManager.PlayOneShot2D(moveCursorSound, true);
        }
        curSelection = s;
        if (cursor && optionObjects != null && optionObjects.Length > 0 && curSelection < optionObjects.Length && curSelection >= 0)
        {
            cursor.GetComponent<RectTransform>().SetParent(optionObjects[s].transform);
            cursor.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }
    }

    /// <summary>
    /// Chooses the selected option, passing on a component of its object when it has one.
    /// </summary>
    public virtual void OptionSelected()
    {
        if (chooseSelectionSound != null)
        {
            AudioManager.PlayOneShot2D(chooseSelectionSound, true);
        }

        MonoBehaviour comp = null;
        if (optionObjects != null && curSelection >= 0 && curSelection < optionObjects.Length && optionObjects[curSelection] != null)
        {
            comp = optionObjects[curSelection].GetComponent<MonoBehaviour>();
        }
        OptionSelected(comp);
    }

    /// <summary>
    /// The option is the index of the component's object in optionObjects; without a component, or
    /// one not in the list, it is the current selection.
    /// </summary>
    public virtual void OptionSelected(MonoBehaviour comp)
    {
        int option = curSelection;
        if (comp != null)
        {
            int index = System.Array.IndexOf(optionObjects, comp.gameObject);
            if (index >= 0)
            {
                option = index;
            }
        }
        OptionSelected(option);
    }

    public abstract void OptionSelected(int option);
}
