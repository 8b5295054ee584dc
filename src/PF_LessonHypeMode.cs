/*
 * Teaches the hype meter: the challenge calls SetSuper(0.75f), enables all five inputs and
 * completes on the player's first hype frame. HypeFrameDelegate is subscribed in BeginLesson and
 * removed in ExitLesson, so the same HypeUsed callback is the only completion path.
 */
using System.Collections;
using UnityEngine;

public class PF_LessonHypeMode : PF_TutorialLesson {

    void Awake() {
        lessonText = new string[3];
        lessonText[0] = PF_Language.TUTORIAL_HYPEMETER_01;
        lessonText[1] = PF_Language.TUTORIAL_HYPEMETER_02;
        lessonText[2] = PF_Language.TUTORIAL_HYPEMETER_03;
        challengeText = PF_Language.TUTORIAL_HYPEMETER_CHALLENGE;
        tipText = PF_Language.TUTORIAL_HYPEMETER_TIP;
        title = PF_Language.TUTORIAL_HYPEMETER_TITLE;
    }

    void Start() {

    }

    public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.HYPE_METER;
    }

    public override void BeginLesson() {
        // The subscription is live from the first explanation page on, but hype input is only
        // switched on by EnableInput once the challenge starts.
        PF_GameplayManager.Players[0].HypeFrameDelegate += HypeUsed;
    }
    public override bool StartChallenge() {
        base.StartChallenge();
        // Set after base.StartChallenge has started the input coroutine, which waits 0.1 s before
        // enabling anything.
        PF_GameplayManager.Players[0].SetSuper(0.75f);
        Owner.Ui.inputDisplay.ShowInputs(true, true, true, true, true);
        return true;
    }
    public override void ExitLesson() {
        PF_GameplayManager.Players[0].HypeFrameDelegate -= HypeUsed;
    }
    private void HypeUsed() {
        Owner.CompleteLesson(this);
    }

    public override IEnumerator EnableInput() {
        yield return new WaitForSeconds(0.1f);
        PF_GameplayManager.Players[0].AttackEnabled = true;
        PF_GameplayManager.Players[0].SwapEnabled = true;
        PF_GameplayManager.Players[0].CancelSwapEnabled = true;
        // This is the only lesson whose EnableInput turns hype on.
        PF_GameplayManager.Players[0].HypeEnabled = true;
        PF_GameplayManager.Players[0].MovementEnabled = true;
    }
}
