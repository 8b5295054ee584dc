/*
 * Shows the post-game menu. Continue either reloads or resets the level, depending on NewGame, and
 * Exit returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class PF_EndGameMenu : MenuBase
{

    public GameObject exitGameOption;
    public enum Options
    {
        CONTINUE = 0,
        EXIT = 1
    }

    bool newGame;
    public bool NewGame { get { return newGame; } set { newGame = value; } }

    public override void Enter()
    {
        gameObject.SetActive(true);
    }

    void Update()
    {
        // Skips the base per-frame update while the pause menu is showing, so this menu takes no
        // input under it.
        if (!PF_PauseMenu.instance.gameObject.activeSelf)
            base.Update();
    }

    public override void OptionSelected(int option)
    {
        // Selections that arrive while the menu is hidden are ignored.
        if (!gameObject.activeSelf)
            return;

        switch (option)
        {
            case (int)Options.CONTINUE:
                // When NewGame is set, PF_UI reloads the level; otherwise it resets the current
                // level.
                if (newGame)
                {
                    Exit();
                    PF_UI.instance.ReloadLevel();
                }
                else
                {
                    Exit();
                    PF_UI.instance.ResetLevel();
                }
                break;
            case (int)Options.EXIT:
                Exit();
                GameManager.LoadLevel("PF_MainMenu");
                break;
        }
    }
}
