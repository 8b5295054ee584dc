/*
 * Base for tutorial lessons: subclasses fill the text fields in Awake and subscribe to game events
 * in BeginLesson. ExitLesson must undo those subscriptions. PF_Tutorial reads the text, sets Owner
 * and calls these methods in order.
 */
using UnityEngine;
using System.Collections;

public abstract class PF_TutorialLesson : MonoBehaviour {
	private PF_Tutorial owner ;
    protected string[] lessonText;
    protected string tipText;
    protected string challengeText;
    protected string title;

	public PF_Tutorial Owner {
		get {
			return owner;
		}
		set {
			owner = value;
		}
	}

    public string[] LessonText {
        get {
            return lessonText;
        }
    }
    public string TipText {
        get {
            return tipText;
        }
    }
    public string ChallengeText {
        get {
            return challengeText;
        }
    }
    public string Title {
        get {
            return title;
        }
    }
    public abstract PF_Tutorial.Lesson LessonType();
    public abstract void BeginLesson();
    /// <summary>
    /// Starts the delayed input unlock and returns false; overrides call this, then return true to
    /// enter the challenge state.
    /// </summary>
    public virtual bool StartChallenge() {
        StartCoroutine(EnableInput());
        return false;
    }
    /// <summary>
    /// Default unlock only waits 0.1 s and changes no input flags.
    /// </summary>
    public virtual IEnumerator EnableInput() {
        yield return new WaitForSeconds(0.1f);
    }
    public abstract void ExitLesson();
}
