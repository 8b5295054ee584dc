/*
 * Base behaviour for a stage background: it holds the background and floor sprites, the stage
 * music and a "_Split" shader value that places the dividing line between the two sides.
 * SetLinePosition turns a playfield column into a split from 0 to 1. It either applies the split
 * at once or starts a timed blend, which UpdateEnvironment advances each frame. Subclasses
 * override the virtual hooks for setup, game start, round end and extra split targets.
 */
using UnityEngine;

using DG.Tweening;

public class PF_Environment : MonoBehaviour
{
    public enum EnvironmentType
    {
        TRAINING,
        FOREST,
        CITY,
        PARK,
        TODO
    }

    public EnvironmentType environmentType;

    public SpriteRenderer backgroundSprite;
    public SpriteRenderer floorSprite;
    public AudioClip music;
    protected AudioSource environmentAudio;

    private float currentSplit = 0.5F;
    private float targetSplit = 0.5F;
    private const float SPLIT_SHIFT_RATE = 0.50F;
    private float initialSplit;
    private float splitLerp;

    private bool gimmickEnabled;

    public bool GimmickEnabled { get { return gimmickEnabled; } set { gimmickEnabled = value; } }

    void Awake()
    {
        environmentAudio = GetComponent<AudioSource>();
        if (environmentAudio != null)
        {
            environmentAudio.volume = AudioManager.SfxVolume;
        }
    }

    public virtual void UpdateEnvironment()
    {
        if (splitLerp > 0.0F)
        {
            splitLerp -= Time.deltaTime;

            // splitLerp counts down from SPLIT_SHIFT_RATE (0.5 s), so 1 - splitLerp/0.5 runs from
            // 0 to 1. Mathf.Lerp clamps that fraction, so a last frame that drives splitLerp below
            // zero lands exactly on targetSplit.
            currentSplit = Mathf.Clamp01(Mathf.Lerp(initialSplit, targetSplit, 1.0f - (splitLerp / SPLIT_SHIFT_RATE)));

            SetMaterialSplits(currentSplit);
        }
    }

    public virtual void StartGame()
    {
    }

    public virtual void SetLinePosition(int pos, bool transition = false)
    {
        float newSplit = 0.0F;

        if (pos == 0)
        {
            newSplit = 0;
        }
        else if (pos == PF_GameplayManager.Playfield.Width)
        {
            newSplit = 1.0F;
        }
        else
        {
            // Example: with Width 12, column 8 gives 0.5 + (8 - 6) * 0.039 = 0.578. The two edge
            // columns, 0 and Width, map to exactly 0 and 1 instead.
            newSplit = 0.5F + ((pos - (PF_GameplayManager.Playfield.Width / 2)) * 0.039F);
        }

        if (transition)
        {
            // The blend starts from currentSplit, so a new transition begun mid-blend continues
            // from where the line is now.
            initialSplit = currentSplit;
            targetSplit = newSplit;
            splitLerp = SPLIT_SHIFT_RATE;
        }
        else
        {
            SetMaterialSplits(newSplit);
            currentSplit = targetSplit = newSplit;
            splitLerp = 0.0F;
        }
    }

    virtual protected void SetMaterialSplits(float split)
    {
        // The split is written to both the background and floor materials; subclasses add more
        // targets by overriding and calling this base version.
        Material m = backgroundSprite.material;
        m.SetFloat("_Split", split);
        backgroundSprite.material = m;

        m = floorSprite.material;
        m.SetFloat("_Split", split);
    }

    public virtual void RoundEnd()
    {

    }

    public virtual void SetupEnvironment()
    {
        GameManager.PlaySoundTrack(music, false);
    }
}
