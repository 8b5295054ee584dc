/*
 * Runs the tutorial game mode: it sets up a one-player board with an environment opponent, then
 * steps through the lessons. AdvanceTutorial is a three-state machine; Submit presses move through
 * the explanation pages and the wrap-up, and a lesson's own CompleteLesson ends its challenge.
 * continueEnabled is false during the challenge, so only the lesson can advance it. The next
 * lesson is lessons[(int)LessonType() + 1], so the lessons array must follow the order of the
 * Lesson enum.
 */
using UnityEngine;
using System.Collections;

public class PF_Tutorial : PF_GameMode {
    /// <summary>
    /// The numeric values double as indices into lessons.
    /// </summary>
    public enum Lesson { INTRO, MOVEMENT, ATTACKING, SWAPPING, CRASHING, SPECIAL_ATTACK, BARRIERS, HYPE_METER, GRADUATION, MAX};
    public GameObject tutorialCharacter;
    public PF_TutorialLesson[] lessons;
    public PF_Character environmentCharacter;
    public enum LessonState {EXPLANATION, CHALLENGE, WRAPUP };
    private PF_TutorialLesson currentLesson;
    private LessonState currentLessonState;
    private int lessonTextIndex;
    private PF_TutorialUI ui;
    /// <summary>
    /// Gates Submit presses in Update; cleared on entering a challenge and set again at wrap-up.
    /// </summary>
    private bool continueEnabled = true;

    public PF_TutorialUI Ui {
        get {
            return ui;
        }
    }
	// Use this for initialization
	void Start () {
        // Every lesson starts disabled, so its Update (such as the wave timer) runs only once
        // EnterChallengeState enables it.
        for (int i = 0; i < lessons.Length; i++) {
            lessons[i].Owner = this;
            lessons[i].enabled = false;
        }
        environmentCharacter.SetSide(PF_Character.Side.RIGHT);
    }

	// Update is called once per frame
	void Update () {
        // Reads Submit from Rewired player 0, the player given the controller in PrepareRound.
        if( continueEnabled && Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Submit") ) {
            AdvanceTutorialPressed();
        }
	}
    
    public override bool CharacterHit(PF_Character target, PF_Character attacker) {
        // Every hit is passed to the target's TakeHitDelegate and reported as handled; the wave
        // lesson counts hits this way.
        target.TakeHitDelegate();
        return true;
        
    }
    public override void CreateGame() {
        // Two slots: PrepareRound fills slot 0 with the tutorial character, and the environment
        // character joins team 1.
        PF_GameplayManager.Players = new PF_Character[2];
        PF_GameplayManager.SetTeamSize(1);
        PF_GameplayManager.Teams[1].AddCharacter(environmentCharacter);
        PF_EnvironmentManager.instance.SetupEnvironment(PF_Environment.EnvironmentType.TRAINING, false);
    }

    public override void PrepareRound() {
        Factory.DestroyAll();
        ui = GetComponentInChildren<PF_TutorialUI>();
        PF_Playfield.Setup(playfieldWidth, playfieldHeight);

        PF_GameplayManager.instance.NumHumanPlayers = 0;
        PF_GameplayManager.InitializePlayer(tutorialCharacter, 0, PF_Character.Side.LEFT);
        PF_GameplayManager.Players[0].MovementEnabled = false;

        // All controllers are removed from every player, then only the controller stored in
        // TransferData is given to player 0.
        foreach ( Rewired.Player p in Rewired.ReInput.players.GetPlayers()) {
            p.controllers.ClearAllControllers();
        }
        Rewired.ReInput.players.GetPlayer(0).controllers.AddController((Rewired.Controller)GameManager.TransferData["RewiredController"],true);
        PF_GameplayManager.Players[0].RewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        PF_GameplayManager.instance.NumHumanPlayers++;
        // The break makes only the first controller set the on-screen prompts; with no controllers
        // the UI is left as it was.
        foreach( Rewired.Controller c in PF_GameplayManager.Players[0].RewiredPlayer.controllers.Controllers) {
            ui.SetControllerType(c.type, c.name);
            break;
        }

        curLevel = 0;
        PF_UI.UpdateLevelFill(0);
        PF_UI.UpdateLevelLabel(0);
        PF_UI.instance.playerHuds[0].hypeLabel.text = PF_GameplayManager.Players[0].GetHypeText();
        // NumHumanPlayers was set to 0 and then raised to 1 above, so attract mode is hidden.
        PF_UI.instance.attractModeUI.SetActive(PF_GameplayManager.instance.NumHumanPlayers == 0);
        PF_UI.instance.playerHuds[0].ShowRoundMarkers(0);
        PF_UI.ShowLevel(false);
        PF_UI.IntroCameraMotion();

        PF_GameplayManager.Players[0].SpeedMod = 1f;

        initialized = true;
        ui.HideAllTextBoxes();
        // StartGame, and so the first lesson, begins 0.5 s after PrepareRound.
        StartCoroutine(StartGameDelay());
    }
    private IEnumerator StartGameDelay() {
        yield return new WaitForSeconds(0.5f);
        PF_GameplayManager.StartGame();
    }

    public override void StartGame() {
        BeginLesson(0);
        continueEnabled = true;
    }
    public override void WrapupGame() {
    }
    public override void EndGame() {

    }
    public override PF_Block SpawnBlock(PF_Cell c) {
        GameObject o = Factory.Instantiate(blockPrefab);
        PF_Block b = o.GetComponent<PF_Block>();
        // The new block takes the color of a randomly chosen prefab, without animation, and is
        // placed on its cell at once.
        b.SetColor(randomBlock.GetRandomObject().GetComponent<PF_Block>().blockColor, false);
        b.SetCellImmediate(c);
        return b;
    }
    public override void SetPause(bool pause) {
        PF_UI.ShowPause(pause);
    }

    #region Tutorial Lessons
    private void BeginLesson(int l) {
        // Page 0 is shown here, so AdvanceTutorial starts its page count at index 1.
        lessonTextIndex = 0;
        currentLessonState = LessonState.EXPLANATION;
        currentLesson = lessons[l];
        currentLesson.BeginLesson();
        ui.HideAllTextBoxes();
        ui.ShowTextBox(currentLesson.LessonText[0], currentLesson.Title);
        PF_GameplayManager.Playfield.ClearBarriers();
    }
    public void CompleteLesson(PF_TutorialLesson l) {
        // Called by a lesson during its challenge, so AdvanceTutorial below enters wrap-up and
        // shows the tip.
        l.ExitLesson();
        l.enabled = false;
        ui.HideChallengePopup(true);
        ui.ShowChallengeCompletePopup();
        AdvanceTutorial();
    }

    private void AdvanceTutorialPressed( MonoBehaviour comp = null ) {
        // Presses are ignored while the UI reports a transition.
        if (ui.Transition) {
            return;
        }
        AdvanceTutorial();
    }

    private void AdvanceTutorial() {
        switch (currentLessonState) {
            case LessonState.EXPLANATION:
                // For a two-page lesson, the first press shows page 1 and the second press makes
                // the index 2, which starts the challenge. If StartChallenge returns false, as in
                // the intro, the tutorial skips to the next lesson.
                lessonTextIndex++;
                if ( lessonTextIndex >= currentLesson.LessonText.Length) {
                    if( currentLesson.StartChallenge() ) {
                        EnterChallengeState();
                    }
                    else {
                        ProceedToNextLesson();
                    }
                }
                else {
                    ui.UpdateTextBox(currentLesson.LessonText[lessonTextIndex], null);
                }
                break;
            case LessonState.CHALLENGE:
                EnterWrapupState();
                break;
            case LessonState.WRAPUP:
                ProceedToNextLesson();
                break;
        }
    }
    private IEnumerator StartChallengeDelay() {
        yield return new WaitForSeconds(0.1f);
        EnterChallengeState();
    }
    private void ProceedToNextLesson() {
        ui.HideAllTextBoxes();
        // GRADUATION ends the tutorial; any other lesson type is followed by the entry one index
        // higher.
        if ( currentLesson.LessonType() == Lesson.GRADUATION) {
            ExitTutorial();
        }
        else {
            BeginLesson((int)currentLesson.LessonType()+1);
        }
    }
    private void EnterChallengeState() {
        currentLessonState = LessonState.CHALLENGE;
        ui.HideTextBox(true);
        ui.HideTipPopup();
        ui.ShowChallengePopup(currentLesson.ChallengeText);
        // Enabling the lesson lets its Update run; continueEnabled stays false until wrap-up.
        currentLesson.enabled = true;
        continueEnabled = false;
    }
    private void EnterWrapupState() {
        currentLessonState = LessonState.WRAPUP;
        ui.ShowTipPopup(currentLesson.TipText);
        // Movement is locked while the tip is shown; the next lesson's EnableInput turns it back
        // on.
        PF_GameplayManager.Players[0].MovementEnabled = false;
        continueEnabled = true;
    }
    private void ExitTutorial() {
        GameManager.LoadLevel("PF_MainMenu", false);
    }
#endregion
}
