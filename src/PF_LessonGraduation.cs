/*
 * Final lesson with one page and a title, no challenge and no subscriptions. The base
 * StartChallenge returns false, so the tutorial moves on, sees GRADUATION and exits to the main
 * menu.
 */
using UnityEngine;

public class PF_LessonGraduation : PF_TutorialLesson {
    void Awake() {
        lessonText = new string[1];
        lessonText[0] = PF_Language.TUTORIAL_GRADUATION;
        title = PF_Language.TUTORIAL_GRADUATION_TITLE;
    }

    void Start() {
    }

    public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.GRADUATION;
    }

    public override void BeginLesson() {
    }

    public override void ExitLesson() {
    }
}
