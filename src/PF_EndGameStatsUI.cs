/*
 * Shows end-of-round stats and collects each human player's rematch choice. Show activates the
 * panel, fills the header and player slots through Setup, hides unused slots and turns input on.
 * Each slot calls back into PlayerSelectedOption. Once no human is still waiting, the gathered
 * status either reloads the level or loads the main menu. The transition flag lets only the first
 * of these run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PF_EndGameStatsUI : MonoBehaviour
{
    public enum PlayerStatus
    {
        WAITING,
        PLAY_AGAIN,
        BACK_OUT
    }

    public PF_EndGamePlayerStatsUI[] playerStats;

    public static PF_EndGameStatsUI instance;

    /// <summary>
    /// Starts as PLAY_AGAIN and is only ever changed to BACK_OUT, so a single human backing out
    /// decides the outcome for everyone.
    /// </summary>
    private PlayerStatus responseStatus = PlayerStatus.PLAY_AGAIN;

    public PF_StatElement[] headerStats;

    private bool transition;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Hidden at start; only Show turns it on, and Show needs Awake to have set instance.
        gameObject.SetActive(false);
    }

    public static void Show(PF_StatsManager.StatKey[] gameKeys, PF_StatsManager.StatKey[] playerKeys)
    {
        instance.gameObject.SetActive(true);
        instance.Setup(gameKeys, playerKeys);

        for (int i = 0; i < instance.playerStats.Length; ++i)
        {
            if (i < PF_GameplayManager.Players.Length
                && PF_GameplayManager.Players[i] != null)
            {
                instance.playerStats[i].Show();
            }
            else
            {
                instance.playerStats[i].gameObject.SetActive(false);
            }
        }
        // Input for all players is turned on so that each human can pick an option in their slot.
        PF_InputManager.EnableAllInputAll();

        // Cleared here so that each new showing can trigger one rematch or back-out.
        instance.transition = false;
    }

    public void Setup(PF_StatsManager.StatKey[] gameKeys, PF_StatsManager.StatKey[] playerKeys)
    {
        if (playerKeys != null)
        {
            // Players and CurrentRound.playerStats are indexed by each slot. Slots past the players,
            // or with no player, are hidden by Show and set up for no one.
            for (int i = 0; i < playerStats.Length; i++)
            {
                if (i >= PF_GameplayManager.Players.Length || PF_GameplayManager.Players[i] == null)
                    continue;
                playerStats[i].Setup(PF_GameplayManager.Players[i],
                    PF_StatsManager.CurrentRound.playerStats[i],
                    playerKeys);
                playerStats[i].OptionCallback += PlayerSelectedOption;
            }
        }

        if (gameKeys != null)
        {
            for (int i = 0; i < headerStats.Length; i++)
            {
                // Header slots past the end of gameKeys are hidden.
                if (gameKeys.Length > i)
                    headerStats[i].Setup(gameKeys[i], -1);
                else
                    headerStats[i].gameObject.SetActive(false);
            }
        }
    }

    private void PlayerSelectedOption()
    {
        // For example, with two humans where one picked PLAY_AGAIN and the other is WAITING,
        // nothing happens. When the second one picks BACK_OUT, the loop finds no one waiting,
        // responseStatus becomes BACK_OUT and DoBackOut runs.
        bool statusesDecided = true;
        for (int i = 0; i < playerStats.Length; i++)
        {
            // AI players and slots with no player never block the decision. With no humans, it
            // resolves on the first callback.
            if (playerStats[i].MyPlayer == null || !playerStats[i].MyPlayer.IsHuman)
                continue;

            if (playerStats[i].Status == PlayerStatus.WAITING)
            {
                statusesDecided = false;
            }
            else if (playerStats[i].Status == PlayerStatus.BACK_OUT)
            {
                responseStatus = PlayerStatus.BACK_OUT;
            }
        }

        if (statusesDecided)
        {
            if (responseStatus == PlayerStatus.PLAY_AGAIN)
            {
                DoRematch();
            }
            else if (responseStatus == PlayerStatus.BACK_OUT)
            {
                DoBackOut();
            }
        }
    }

    private void DoRematch()
    {
        // Later callbacks after the decision has been made return here, so the level is reloaded
        // at most once for each Show.
        if (transition)
            return;
        transition = true;

        PF_UI.instance.ReloadLevel();
    }

    private void DoBackOut()
    {
        if (transition)
            return;
        transition = true;

        GameManager.LoadLevel("PF_MainMenu");
    }
}
