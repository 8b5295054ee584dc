/*
 * Teaches movement: the challenge marks three cells one at a time with a cursor, and the player
 * must stand on each in turn. After each completed move, MovementCompleteCallback compares the
 * player's cell with target; a match raises positionsHit, which picks the next cell or completes
 * the lesson. Only movement input is enabled.
 */
using UnityEngine;
using System.Collections;

public class PF_LessonMovement : PF_TutorialLesson {
    /// <summary>
    /// Selects the target cell in HighlightNextPosition; reset to 0 by StartChallenge.
    /// </summary>
    private int positionsHit = 0;
    private int numberOfPositions = 3;
    /// <summary>
    /// The cell the player must reach; left null when positionsHit is outside 0–2.
    /// </summary>
    private PF_Cell target;
    /// <summary>
    /// Assigned outside this class; ExitLesson hides it.
    /// </summary>
    public PF_SwapCursor positionHighlight ;

    void Awake () {
        lessonText = new string[1];
        lessonText[0] = PF_Language.TUTORIAL_MOVEMENT_01;
        challengeText = PF_Language.TUTORIAL_MOVEMENT_CHALLENGE;
        tipText = PF_Language.TUTORIAL_MOVEMENT_TIP;
        title = PF_Language.TUTORIAL_MOVEMENT_TITLE;
	}

	void Start () {
	
	}
    public override PF_Tutorial.Lesson LessonType()
    {
        return PF_Tutorial.Lesson.MOVEMENT;
    }
    public override void BeginLesson()
    {
        PF_GameplayManager.Players[0].MovementCompleteDelegate += MovementCompleteCallback;
    }
    public override bool StartChallenge()
    {
        base.StartChallenge();
        positionsHit = 0;
        HighlightNextPosition();
        PF_TutorialUI.instance.ShowProgressCounter(0, numberOfPositions);
        Owner.Ui.inputDisplay.ShowInputs(false, false, false, false, true);
        return true;
    }
    public override void ExitLesson()
    {
        PF_GameplayManager.Players[0].MovementCompleteDelegate -= MovementCompleteCallback;
        // The highlight cursor is hidden here because nothing else in this lesson deactivates it.
        positionHighlight.gameObject.SetActive(false);
    }
    private void HighlightNextPosition() {
        PF_GameplayManager.Playfield.UpdateBlockGroupings();
        target = null;
        // Targets in order: cell (1,4), then (4,1), then (4,4).
        switch( positionsHit ) {
            case 0:
                target = PF_GameplayManager.Playfield.GetCell(1, 4);
                break;
            case 1:
                target = PF_GameplayManager.Playfield.GetCell(4, 1);
                break;
            case 2:
                target = PF_GameplayManager.Playfield.GetCell(4, 4);
                break;
        }
        if( target != null ) {
            positionHighlight.SetCell(target);
        }
    }
    private void DestinationHit() {
        positionsHit++;
        PF_TutorialUI.instance.UpdateProgressCounter(positionsHit, numberOfPositions);
        if( positionsHit < numberOfPositions ) {
            HighlightNextPosition();
        }
        else {
            // Groupings are recomputed again before handing control back to the tutorial.
            PF_GameplayManager.Playfield.UpdateBlockGroupings();
            Owner.CompleteLesson(this);
        }
    }
    public void MovementCompleteCallback() {
        // Checked after every completed move; moves that end on any other cell are ignored.
        if (PF_GameplayManager.Players[0].CurCell == target) {
            DestinationHit();
        }
    }
    public override System.Collections.IEnumerator EnableInput()
    {
        yield return new WaitForSeconds(0.1f);
        // The other input flags are not set here and keep their current values.
        PF_GameplayManager.Players[0].MovementEnabled = true;
    }
}
