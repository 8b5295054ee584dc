/*
 * Opening lesson with two pages and a title but no challenge or tip text. The inherited
 * StartChallenge returns false, so after the last page the tutorial goes straight to the next
 * lesson.
 */
using UnityEngine;

public class PF_LessonIntro : PF_TutorialLesson {
    void Awake() {
        lessonText = new string[2];
        lessonText[0] = PF_Language.TUTORIAL_INTRO_01;
        lessonText[1] = PF_Language.TUTORIAL_INTRO_02;
        title = PF_Language.TUTORIAL_INTRO_TITLE;
    }

    void Start() {
    }

    public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.INTRO;
    }

    public override void BeginLesson() {
    }

    public override void ExitLesson() {
    }
}
