/*
 * Teaches the special attack: the challenge lays out a fixed board, and any attack is cancelled at
 * command time unless it meets the player's first special. An attack is kept only when the block
 * under the cursor matches that special's color and its group is at least the special's cost. The
 * first attack frame that follows completes the lesson.
 */
using UnityEngine;
using System.Collections;

public class PF_LessonSpecialAttack : PF_TutorialLesson {
    /// <summary>
    /// Six rows of twelve values laid onto the board by AssignAllBlockColors when the challenge
    /// starts.
    /// </summary>
    private int[,] challengeColors = {
        {0,3,1,1,3,3,3,2,1,0,3,0},
        {1,1,4,2,2,1,1,0,1,2,1,1},
        {3,1,0,2,2,2,0,0,2,2,4,2},
        {3,0,0,0,1,1,3,0,1,2,2,1},
        {4,4,4,2,4,4,4,3,4,4,4,4},
        {1,3,1,3,2,0,3,3,1,2,0,0}
    };

    void Awake () {
        lessonText = new string[3];
        lessonText[0] = PF_Language.TUTORIAL_SPECIALATTACK_01;
        lessonText[1] = PF_Language.TUTORIAL_SPECIALATTACK_02;
        lessonText[2] = PF_Language.TUTORIAL_SPECIALATTACK_03;
        challengeText = PF_Language.TUTORIAL_SPECIALATTACK_CHALLENGE;
        tipText = PF_Language.TUTORIAL_SPECIALATTACK_TIP;
        title = PF_Language.TUTORIAL_SPECIALATTACK_TITLE;
    }

	void Start () {
	
	}

    public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.SPECIAL_ATTACK;
    }

    public override void BeginLesson() {
        PF_GameplayManager.Players[0].AttackCommandDelegate += AttackCommandCallback;
        PF_GameplayManager.Players[0].AttackFrameDelegate += AttackCompleteCallback;
    }
    public override bool StartChallenge() {
        base.StartChallenge();
        // Recolored after base.StartChallenge, which only starts the delayed input coroutine, so
        // the board is set before input unlocks.
        PF_GameplayManager.Playfield.AssignAllBlockColors(challengeColors);
        Owner.Ui.inputDisplay.ShowInputs(true, true, false, true, true);
        return true;
    }
    public override void ExitLesson() {
        PF_GameplayManager.Players[0].AttackCommandDelegate -= AttackCommandCallback;
        PF_GameplayManager.Players[0].AttackFrameDelegate -= AttackCompleteCallback;
    }
    void AttackCommandCallback() {
        // Only Specials[0] is checked; for example, with cost 4 a matching block in a group of 3
        // has its attack dropped.
        PF_Special s = PF_GameplayManager.Players[0].Specials[0];
        if (!PF_GameplayManager.Players[0].CurCell.block.ColorEquals(s.color) || PF_GameplayManager.Players[0].CurCell.block.GroupSize < s.cost) {
            PF_GameplayManager.Players[0].AttackQ = false;
        }
    }
    void AttackCompleteCallback() {
        // Any attack frame completes the lesson, since invalid attacks never got past
        // AttackCommandCallback.
        Owner.CompleteLesson(this);
    }
    public override System.Collections.IEnumerator EnableInput()
    {
        yield return new UnityEngine.WaitForSeconds(0.1f);
        PF_GameplayManager.Players[0].AttackEnabled = true;
        PF_GameplayManager.Players[0].SwapEnabled = true;
        PF_GameplayManager.Players[0].CancelSwapEnabled = true;
        PF_GameplayManager.Players[0].HypeEnabled = false;
        PF_GameplayManager.Players[0].MovementEnabled = true;
    }
}
