/*
 * Lets player 0 cycle an AI difficulty from 0 to 2 with the horizontal axis, showing it as EASY,
 * NORMAL or HARD, and confirm it with Submit. Activate resets to 1 and turns the component on;
 * each frame ReceiveInput turns held input into steps paced by changeDelay, AILevelChanged wraps
 * the value and plays feedback, and DifficultyConfirmed writes the level into
 * GameManager.TransferData under "AILevel". BackOut undoes the confirmation and tells the setup UI
 * to deselect the practice AI character.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;
using TMPro;

public class PF_AIDifficultyUI : MonoBehaviour {
    public TextMeshProUGUI aiLevelText;

    #region Variables

    const int MAX_AI_LEVEL = 2;

    #region Constants
    private int aiLevel = 1; // 0:Easy, 1: Normal, 2: Hard

    public float changeDelay = 0.5f;
    private float playerInputTimer;

    private bool submitEnabled = true;

    public GameObject arrows;
    public GameObject leftArrow;
    public GameObject rightArrow;
    #endregion

    #endregion

    #region Methods

    public void Activate() {
        aiLevel = 1;
        SetAILevel(aiLevel);

        this.gameObject.SetActive(true);
        this.enabled = true;

        // Starting the timer at changeDelay means a direction already held when the menu opens
        // waits one full delay before the first change.
        playerInputTimer = changeDelay;
        arrows.SetActive(true);

        submitEnabled = true;
    }

    // Update is called once per frame
    void Update() {
        ReceiveInput();
    }

    private void AILevelChanged(int change) {
        aiLevel += change;

        if(change < 0) {
            leftArrow.transform.DOKill(true);
            leftArrow.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 1, 0f);
        }
        else {
            rightArrow.transform.DOKill(true);
            rightArrow.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 1, 0f);
        }

        // Wrap around the numbers
        if (aiLevel < 0) {
            // Stepping left from EASY (0) gives -1 and lands on HARD; stepping right from HARD (2)
            // gives 3 and lands on EASY.
            aiLevel = MAX_AI_LEVEL;
        }
        else if(aiLevel > MAX_AI_LEVEL) {
            aiLevel = 0;
        }

        SetAILevel(aiLevel);

        AudioManager.PlayOneShot2D(PF_SoundBank.instance.menuCycle);
    }

    private void SetAILevel(int level) {
        aiLevel = level;

        // Set the text to match the current skill level
        switch(aiLevel) {    
            case 0:
                aiLevelText.text = "EASY";
                break;
            case 1:
                aiLevelText.text = "NORMAL";
                break;
            case 2:
                aiLevelText.text = "HARD";
                break;
        }
    }

    public void DifficultyConfirmed()
    {
        // Send the selected difficulty to the game
        GameManager.TransferData["AILevel"] = aiLevel;

        arrows.SetActive(false);
        // Disabling the component stops Update, so this object no longer reads axis or Submit
        // input.
        this.enabled = false;

        PF_GameSetupUI.instance.ShowStartGameLabel(true);

        // Run animation to indiciate selection
        aiLevelText.transform.DOKill(true);
        aiLevelText.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 1, 0f);

        AudioManager.PlayOneShot2D(PF_SoundBank.instance.optionConfirmed);

        submitEnabled = false;
    }

    public void BackOut() {
        arrows.SetActive(true);
        this.enabled = true;

        PF_GameSetupUI.instance.ShowStartGameLabel(false);

        AudioManager.PlayOneShot2D(PF_SoundBank.instance.invalidSelection);

        submitEnabled = true;

        PF_GameSetupUI.instance.PracticeAIDeselectCharacter();
    }

    private void ReceiveInput() {
        float horizontal = 0;
        horizontal = ReInput.players.GetPlayer(0).GetAxis("Horizontal");

        int change = 0;
        if(horizontal > 0.1f) {
            change = 1;
        }
        else if (horizontal < -0.1f) {
            change = -1;
        }
        else {
            // Releasing the stick zeroes the timer, so the next push changes the level on its
            // first frame: 0 minus deltaTime is below zero.
            playerInputTimer = 0f;
        }

        if(change != 0) {
            playerInputTimer -= Time.deltaTime;

            if(playerInputTimer < 0f) {
                AILevelChanged(change);

                // Adding instead of resetting keeps held repeats steady: with changeDelay 0.5, a
                // held stick steps about twice a second.
                playerInputTimer += changeDelay;
            }
        }

        if (submitEnabled) {
            if (ReInput.players.GetPlayer(0).GetButtonDown("Submit")) {
                DifficultyConfirmed();
            }
        }
        else {
            if (ReInput.players.GetPlayer(0).GetButtonDown("Back")) {
                BackOut();
            }
        }
    }
    #endregion
}
