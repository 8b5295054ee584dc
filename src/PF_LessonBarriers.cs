/// <summary>
/// Teaches barriers: once the lesson begins, every playfield update scans all barriers and
/// completes the lesson as soon as one reaches height 3 or more. The challenge enables every input
/// except hype, and ExitLesson removes the check.
/// </summary>
public class PF_LessonBarriers : PF_TutorialLesson {
	
	void Awake () {
        lessonText = new string[2];
        lessonText[0] = PF_Language.TUTORIAL_BARRIERS_01;
        lessonText[1] = PF_Language.TUTORIAL_BARRIERS_02;
        challengeText = PF_Language.TUTORIAL_BARRIERS_CHALLENGE;
        tipText = PF_Language.TUTORIAL_BARRIERS_TIP;
        title = PF_Language.TUTORIAL_BARRIERS_TITLE;
    }

    void Start () {
	
	}
	
	public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.BARRIERS;
    }

    public override void BeginLesson() {
		// PF_Tutorial.BeginLesson calls ClearBarriers right after this subscription.
		PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate += CheckBarriers;
	}
	public override bool StartChallenge() {
        base.StartChallenge();
        Owner.Ui.inputDisplay.ShowInputs(true, true, false, true, true);
        return true;
    }
	public override void ExitLesson() {
        PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate -= CheckBarriers;
    }
	private void CheckBarriers() {
		// The break stops at the first tall barrier, so one update cannot call CompleteLesson once
		// for each qualifying barrier.
		foreach( PF_Barrier b in PF_GameplayManager.Playfield.AllBarriers ) {
			if( b.Height >= 3 ) {
				Owner.CompleteLesson(this);
				break;
			}
		}
	}
    public override System.Collections.IEnumerator EnableInput()
    {
        yield return new UnityEngine.WaitForSeconds(0.1f);
        PF_GameplayManager.Players[0].AttackEnabled = true;
        PF_GameplayManager.Players[0].SwapEnabled = true;
        PF_GameplayManager.Players[0].CancelSwapEnabled = true;
        // Hype stays off; the other four inputs are enabled.
        PF_GameplayManager.Players[0].HypeEnabled = false;
        PF_GameplayManager.Players[0].MovementEnabled = true;
    }
}
