/*
 * Teaches surviving waves: once the challenge enables this component, Update fires a row of waves
 * on a fixed timer. A wave counts as survived only if CharacterHit, fed by the player's
 * TakeHitDelegate, did not run since the previous wave. After three survived waves the lesson
 * completes. characterHit is shared by FireWave and CharacterHit, and waveTimer is used only by
 * Update.
 */
using UnityEngine;
using System.Collections;

public class PF_LessonWaveCrashing : PF_TutorialLesson {
    /// <summary>
    /// Seconds from one wave to the next; Update adds it to the timer each time a wave fires.
    /// </summary>
    public float timeBetweenWaves = 7f;
    public float timeBeforeFirstWave = 2f;
    public float waveSpeed = 1.5f;
    private float waveTimer;
    private int waveCount = 0;
    private int numberOfWaves = 3;
    /// <summary>
    /// Starts true so the first firing earns no credit, because no wave has been faced yet.
    /// </summary>
    private bool characterHit = true;

    void Awake () {
        lessonText = new string[2];
        lessonText[0] = PF_Language.TUTORIAL_WAVECRASHING_01;
        lessonText[1] = PF_Language.TUTORIAL_WAVECRASHING_02;
        challengeText = PF_Language.TUTORIAL_WAVECRASHING_CHALLENGE;
        tipText = PF_Language.TUTORIAL_WAVECRASHING_TIP;
        title = PF_Language.TUTORIAL_WAVECRASHING_TITLE;
    }

	void Start () {
	
	}
	
    /// <summary>
    /// This only runs while the component is enabled, which the tutorial sets on entering the
    /// challenge and clears on completion.
    /// </summary>
    void Update () {
        waveTimer -= Time.deltaTime;
        if( waveTimer <= 0 ) {
            FireWave();
            // Adding rather than assigning keeps the period steady despite frame overshoot: waves
            // fire at 2 s, 9 s, 16 s and so on.
            waveTimer += timeBetweenWaves;
        }
    }

    public override PF_Tutorial.Lesson LessonType() {
        return PF_Tutorial.Lesson.CRASHING;
    }

    public override void BeginLesson() {
    }
    public override bool StartChallenge() {
        base.StartChallenge();
        waveCount = 0;
        PF_GameplayManager.Players[0].TakeHitDelegate += CharacterHit;
        PF_TutorialUI.instance.ShowProgressCounter(0,numberOfWaves);
        // The first wave comes timeBeforeFirstWave seconds after the challenge starts.
        waveTimer = timeBeforeFirstWave;
        Owner.Ui.inputDisplay.ShowInputs(true, true, false, true, true);
        return true;
    }
    public override void ExitLesson() {
        PF_GameplayManager.Players[0].TakeHitDelegate -= CharacterHit;
    }
    private void FireWave() {
        PF_GameplayManager.Playfield.ClearBarriers();
        // A wave is credited when the next one is due. With no hits, firings at 9, 16 and 23 s
        // give counts 1, 2 and 3, and the lesson completes at 23 s without firing a fourth wave.
        if (!characterHit) {
            waveCount++;
            PF_TutorialUI.instance.UpdateProgressCounter(waveCount, numberOfWaves);
            if( waveCount >= numberOfWaves ) {
                Owner.CompleteLesson(this);
                return;
            }
        }
        // One wave per playfield row, each starting from column Width - 3 of that row.
        for( int i = 0; i < PF_GameplayManager.Playfield.Height; i++ ) {
            GameObject o = Instantiate(Owner.environmentCharacter.wavePrefab);
            PF_Wave w = o.GetComponent<PF_Wave>();
            w.SetCell(PF_GameplayManager.Playfield.GetCell(PF_GameplayManager.Playfield.Width - 3, i));
            w.FireWave(Owner.environmentCharacter, PF_GameplayManager.Playfield.GetCell(PF_GameplayManager.Playfield.Width - 3, i), waveSpeed, 6);
        }
        // Cleared after spawning, so only hits during this wave's interval block its credit.
        characterHit = false;
    }
    private void CharacterHit() {
        characterHit = true;
    }
    public override IEnumerator EnableInput()
    {
        yield return new WaitForSeconds(0.1f);
        PF_GameplayManager.Players[0].MovementEnabled = true;
        PF_GameplayManager.Players[0].AttackEnabled = true;
        PF_GameplayManager.Players[0].SwapEnabled = true;
        PF_GameplayManager.Players[0].CancelSwapEnabled = true;
        PF_GameplayManager.Players[0].HypeEnabled = false;
    }
}
