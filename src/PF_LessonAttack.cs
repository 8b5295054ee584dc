/*
 * Teaches attacking: the challenge lays out a fixed board and asks for attacks on three color
 * groups in a set order. Once BeginLesson subscribes, the attack-command callback cancels any
 * queued attack on a block that is not the current target color. Each attack-frame callback
 * advances attackCount, updates the progress counter and outlines the next color's groups, and
 * completes the lesson after the third attack. attackCount indexes attackColors and is shared by
 * every callback, and each playfield update outlines the current target again.
 */
using System.Collections;
using UnityEngine;

public class PF_LessonAttack : PF_TutorialLesson {
    /// <summary>
    /// Index into attackColors of the color the player must attack now; reset to 0 by
    /// StartChallenge and raised once per completed attack.
    /// </summary>
    private int attackCount = 0;
    /// <summary>
    /// Must not exceed attackColors.Length, because attackCount indexes that array while it is
    /// below this count.
    /// </summary>
    private int numberOfAttacks = 3;
    private PF_Block.BlockColor[] attackColors = { PF_Block.BlockColor.BLUE, PF_Block.BlockColor.YELLOW, PF_Block.BlockColor.PURPLE };
    /// <summary>
    /// Six rows of twelve values passed to AssignAllBlockColors, so the challenge starts from a
    /// known board instead of random blocks.
    /// </summary>
    private int[,] challengeColors = {
        {0,0,1,1,3,3,3,2,1,0,3,0},
        {1,1,4,2,2,1,1,0,1,2,1,1},
        {3,1,1,2,2,2,0,0,2,2,4,2},
        {3,3,3,3,1,1,3,0,1,2,2,1},
        {4,4,4,0,4,4,4,3,4,4,4,4},
        {0,0,0,0,2,2,3,3,1,2,0,0}
    };
    // Use this for initialization
    void Awake () {
        // The owner reads these fields through the base properties: both pages are shown in order,
        // then the challenge text, then the tip at wrap-up.
        lessonText = new string[2];
        lessonText[0] = PF_Language.TUTORIAL_ATTACKING_01;
        lessonText[1] = PF_Language.TUTORIAL_ATTACKING_02;
        challengeText = PF_Language.TUTORIAL_ATTACKING_CHALLENGE;
        tipText = PF_Language.TUTORIAL_ATTACKING_TIP;
        title = PF_Language.TUTORIAL_ATTACKING_TITLE;
    }

    void Start () {
	
	}
	
	public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.ATTACKING;
    }

    public override void BeginLesson() {
        // Each += here has a matching -= in ExitLesson; beginning the lesson twice without exiting
        // would make each callback fire twice.
        PF_GameplayManager.Players[0].AttackCommandDelegate += AttackCommandCallback;
        PF_GameplayManager.Players[0].AttackFrameDelegate += AttackCompleteCallback;
        PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate += HighlightCurrentColorGroup;
    }
    public override bool StartChallenge() {
        // The board is recolored and attackCount reset before the first target is outlined, so the
        // outline reads the new groups.
        PF_GameplayManager.Playfield.AssignAllBlockColors(challengeColors);
        base.StartChallenge();
        attackCount = 0;
        // The first outline waits for the end of the frame through HighlightDelay; later targets
        // are outlined directly by AttackCompleteCallback.
        StartCoroutine(HighlightDelay(attackColors[attackCount]));
        PF_TutorialUI.instance.ShowProgressCounter(0,numberOfAttacks);
        Owner.Ui.inputDisplay.ShowInputs(true, false, false, false, true);
        return true;
    }
    public override IEnumerator EnableInput() {
        // Input unlocks 0.1 s after the challenge starts, with only movement and attack turned on.
        yield return new WaitForSeconds(0.1f);
        PF_GameplayManager.Players[0].MovementEnabled = true;
        PF_GameplayManager.Players[0].AttackEnabled = true;
        PF_GameplayManager.Players[0].SwapEnabled = false;
        PF_GameplayManager.Players[0].CancelSwapEnabled = false;
        PF_GameplayManager.Players[0].HypeEnabled = false;
    }
    public override void ExitLesson() {
        PF_GameplayManager.Players[0].AttackCommandDelegate -= AttackCommandCallback;
        PF_GameplayManager.Players[0].AttackFrameDelegate -= AttackCompleteCallback;
        PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate -= HighlightCurrentColorGroup;
    }
    private void AttackCommandCallback() {
        // Clearing AttackQ drops the queued attack; for example, with attackCount 1 only a YELLOW
        // block under the cursor keeps it.
        if (!PF_GameplayManager.Players[0].CurCell.block.ColorEquals(attackColors[attackCount])) {
            PF_GameplayManager.Players[0].AttackQ = false;
            return;
        }
    }
    private void AttackCompleteCallback() {
        // Every attack frame counts as a success, because wrong-color attacks were already
        // cancelled at command time. At the third attack attackCount becomes 3 and the lesson
        // completes rather than reading attackColors[3].
        attackCount++;
        PF_TutorialUI.instance.UpdateProgressCounter(attackCount,numberOfAttacks);
        if (attackCount < numberOfAttacks) {
            HighlightColorGroup(attackColors[attackCount]);
        }
        else {
            Owner.CompleteLesson(this);
        }
    }
    private IEnumerator HighlightDelay(PF_Block.BlockColor color) {
        yield return new WaitForEndOfFrame();
        HighlightColorGroup(color);
    }
    private void HighlightCurrentColorGroup() {
        // Subscribed to playfield updates, so the current target is outlined again whenever the
        // board is updated.
        HighlightColorGroup(attackColors[attackCount]);
    }
    private void HighlightColorGroup(PF_Block.BlockColor color) {
        // Groupings are recomputed first so GroupSize matches the board. Only left-side blocks of
        // the color in groups of three or more are outlined: a pair stays plain, a group of three
        // is outlined.
        PF_GameplayManager.Playfield.UpdateBlockGroupings();
        for (int i = 0; i < PF_Playfield.LeftSideCells.Count; i++) {
            PF_Block b = PF_Playfield.LeftSideCells[i].block;
            if (b != null && b.ColorEquals(color) && b.GroupSize >= 3) {
                b.UpdateOutlines(PF_Block.BlockColor.NONE);
            }
        }
    }
}
