/*
 * Teaches swapping: the challenge lays out a fixed board and asks for three swaps, each on a pair
 * of cells taken from swapPositions. Swap commands are dropped unless the cursor is on one cell of
 * the current pair. Each swap frame raises swapCount, which picks the next pair, so currentPair,
 * swapCount and swapPositions must stay in step. Unlike most lessons, the subscriptions are made
 * in StartChallenge, and ExitLesson removes them.
 */
using UnityEngine;
using System.Collections;

public class PF_LessonSwapping : PF_TutorialLesson {
    /// <summary>
    /// Grid coordinates of the two cells the current swap must involve.
    /// </summary>
    private IntVector2[] currentPair = new IntVector2[2];
    /// <summary>
    /// Assigned outside this class; read in pairs, with swap k at indices 2k and 2k+1, so it needs
    /// at least 2 * numberOfSwaps = 6 entries.
    /// </summary>
    public IntVector2[] swapPositions;

    private int swapCount = 0;
    private int numberOfSwaps = 3;

    private int[,] challengeColors = {
        {2,1,4,4,3,1,3,2,1,0,3,0},
        {1,0,2,3,1,4,1,0,1,2,1,1},
        {3,1,4,2,2,4,0,1,2,3,4,2},
        {3,2,2,4,1,1,3,0,1,2,2,1},
        {4,1,4,2,4,0,4,3,4,4,3,4},
        {0,0,1,1,2,3,3,4,1,2,0,0}
    };

    void Awake () {
        lessonText = new string[2];
        lessonText[0] = PF_Language.TUTORIAL_SWAPPING_01;
        lessonText[1] = PF_Language.TUTORIAL_SWAPPING_02;
        challengeText = PF_Language.TUTORIAL_SWAPPING_CHALLENGE;
        tipText = PF_Language.TUTORIAL_SWAPPING_TIP;
        title = PF_Language.TUTORIAL_SWAPPING_TITLE;
    }

	void Start () {
	
	}

    public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.SWAPPING;
    }

    public override void BeginLesson() {
    }
    public override bool StartChallenge() {
        base.StartChallenge();
        swapCount = 0;
        PF_TutorialUI.instance.ShowProgressCounter(0, numberOfSwaps);
        PF_GameplayManager.Players[0].SwapCommandDelegate += SwapCommandCallback;
        PF_GameplayManager.Players[0].SwapFrameDelegate += SwapFrameCallback;
        // Subscribed only at challenge start, so the pair outlines are not redrawn during the
        // explanation pages.
        PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate += HighlightCurrentSwapPair;
        // The fixed board is laid out before the first pair is chosen.
        PF_GameplayManager.Playfield.AssignAllBlockColors(challengeColors);
        SetNextSwapPair();
        Owner.Ui.inputDisplay.ShowInputs(false, true, false, false, true);
        return true;
    }
    public override void ExitLesson() {
        PF_GameplayManager.Players[0].SwapCommandDelegate -= SwapCommandCallback;
        PF_GameplayManager.Players[0].SwapFrameDelegate -= SwapFrameCallback;
        PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate -= HighlightCurrentSwapPair;
    }
    private void SwapCommandCallback() {
        // A command issued while the cursor is on SwapCell is dropped at once.
        if( PF_GameplayManager.Players[0].CurCell == PF_GameplayManager.Players[0].SwapCell ) {
            PF_GameplayManager.Players[0].SwapQ = false;
            return;
        }
        bool good = false;
        // Accepted only when the cursor's x and y match either cell of the current pair; otherwise
        // SwapQ is cleared.
        for( int i = 0; i < currentPair.Length; i++ ) {
            if( currentPair[i].x == PF_GameplayManager.Players[0].CurCell.xCoord && currentPair[i].y == PF_GameplayManager.Players[0].CurCell.yCoord) {
                good = true;
                break;
            }
        }
        if( !good ) {
            PF_GameplayManager.Players[0].SwapQ = false;
        }
    }
    private void SwapFrameCallback() {
        // swapCount rises before SetNextSwapPair reads it. After the first swap it is 1, so the
        // pair becomes swapPositions[2] and [3]; after the third it is 3 and the lesson completes
        // without reading past index 5.
        swapCount++;
        PF_TutorialUI.instance.UpdateProgressCounter(swapCount, numberOfSwaps);
        if( swapCount >= numberOfSwaps ) {
            Owner.CompleteLesson(this);
        }
        else {
            SetNextSwapPair();
            // The new pair is outlined at once instead of waiting for the next playfield update.
            HighlightCurrentSwapPair();
        }
    }
    private void SetNextSwapPair() {
        currentPair[0] = swapPositions[swapCount * 2];
        currentPair[1] = swapPositions[swapCount * 2 + 1];
    }
    private void HighlightCurrentSwapPair() {
        PF_GameplayManager.Playfield.UpdateBlockGroupings();
        // Both coordinates must name cells that hold a block, since .block is used directly.
        PF_GameplayManager.Playfield.GetCell(currentPair[0].x, currentPair[0].y).block.OutlineBlock();
        PF_GameplayManager.Playfield.GetCell(currentPair[1].x, currentPair[1].y).block.OutlineBlock();
    }
    public override IEnumerator EnableInput()
    {
        yield return new WaitForSeconds(0.1f);
        PF_GameplayManager.Players[0].MovementEnabled = true;
        PF_GameplayManager.Players[0].AttackEnabled = false;
        PF_GameplayManager.Players[0].SwapEnabled = true;
        PF_GameplayManager.Players[0].CancelSwapEnabled = false;
        PF_GameplayManager.Players[0].HypeEnabled = false;
    }
}
