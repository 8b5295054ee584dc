/*
 * Plays two music tracks at once, one on the GameManager source and one on the stage's own
 * AudioSource, and cross-fades between them. While the line sits tied in the middle, the current
 * track is swapped shortly before it ends. The first score hit fades toward the leading side's
 * track and releases the tie until the line returns to the middle. With the gimmick on, gimmick
 * blocks join the block pool, and a player standing on one fires a wave from that cell. Animated
 * props follow a scaled version of the split.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class PF_EnvironmentPark : PF_Environment
{
    private bool tied = true;
    public PF_Environment.EnvironmentType cat;
    public PF_Environment.EnvironmentType dog;

    public AudioClip secondaryMusic;

    public float splitScale = 1.1282052f;

    public SpriteRenderer[] animatedProps;

    public GameObject leftGimmickWavePrefab;
    public GameObject rightGimmickWavePrefab;

    public float gimmickWaveSpeed = 5.0f;

    public PooledRandomObject gimmickRandomBlock;

    // Use this for initialization
    void Start () {

        for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
        {
            // The sound-mix hook is added whether or not the gimmick is enabled.
            PF_GameplayManager.Players[i].ScoreHitDelegate += UpdateSoundMix;
        }

        if (GimmickEnabled)
        {
            for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
            {
                // Copying i gives each lambda its own player number rather than the loop
                // variable's final value.
                int index = i;

                PF_GameplayManager.Players[i].MovementCompleteDelegate += () => { CheckGimmickBlock(index); };
            }

            PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate += CheckAllGimmickBlocks;
        }
    }

    AudioSource nextAudio;

    void Awake()
    {
        // This Awake applies the music volume rather than the sound-effect volume the base class
        // uses.
        environmentAudio = GetComponent<AudioSource>();
        if (environmentAudio != null)
        {
            environmentAudio.volume = AudioManager.MusicVolume;
        }
    }

    public override void SetupEnvironment()
    {
        if (GimmickEnabled)
        {
            PF_GameplayManager.Mode.pooledRandomBlock = gimmickRandomBlock;
        }

        tied = true;

        //start off at 0
        environmentAudio.volume = 0;

        //point current audio source to be our non-music source
        AudioUtility.CurMusicSource = GameManager.Audio;

        //create this for the fade
        nextAudio = environmentAudio;

        // One coin flip decides which clip goes on which source. Both sources play, and the stage
        // source stays silent at volume 0 until a cross-fade.
        if (UnityEngine.Random.Range(0,2) == 0)
        {
            Debug.Log("Start with Cat Music");

            environmentAudio.clip = secondaryMusic;
            GameManager.PlaySoundTrack(music, false);
        }
        else
        {
            Debug.Log("Start with Dog Music");

            environmentAudio.clip = music;
            GameManager.PlaySoundTrack(secondaryMusic, false);
        }

        environmentAudio.Play();
    }

    bool inFade = false;

    public override void UpdateEnvironment()
    {
        base.UpdateEnvironment();

        if (tied)
        {
            // Example: with a 90 s clip, the fade starts once playback passes 89 s. inFade stays
            // set for 2 s through FadeCallback, so the following frames do not start the same
            // cross-fade again.
            if (AudioUtility.CurMusicSource.clip.length - AudioUtility.CurMusicSource.time < 1.0f && inFade == false)// fade out
            {
                inFade = true;
                CrossFadeMusic();
                StartCoroutine(FadeCallback());
            }
        }
    }

    void Update()
    {
    }
    IEnumerator FadeCallback()
    {
        yield return new WaitForSeconds(2.0f);
        inFade = false;
    }
    private void CrossFadeMusic()
    {
        //remember the source we were on
        AudioSource tempAudio = AudioUtility.CurMusicSource;

        //perform the fade
        AudioUtility.FadeSwitchMusic(AudioUtility.CurMusicSource, nextAudio, 1, AudioManager.MusicVolume);

        //save the new audio
        nextAudio = tempAudio;
    }

    private void UpdateSoundMix()
    {
        if (tied)
        {
            // A line left of the middle fades to secondaryMusic, and a line right of it fades to
            // music. In both cases the tie is released after this first hit, even when no fade was
            // needed.
            if (PF_GameplayManager.Playfield.LinePosition < (PF_GameplayManager.Playfield.Width / 2) && AudioUtility.CurMusicSource.clip != secondaryMusic)
            {

                Debug.Log("Fade to Dog Music");
                CrossFadeMusic();
            }
            else if (PF_GameplayManager.Playfield.LinePosition > (PF_GameplayManager.Playfield.Width / 2) && AudioUtility.CurMusicSource.clip != music)
            {

                Debug.Log("Fade to Cat Music");
                CrossFadeMusic();
            }
            tied = false;
        }
        else if (PF_GameplayManager.Playfield.LinePosition == (PF_GameplayManager.Playfield.Width / 2))
        {
            // The tie is restored only when a score hit finds the line exactly at the middle
            // column.
            tied = true;
        }
    }

    protected override void SetMaterialSplits(float split)
    {
        base.SetMaterialSplits(split);

        // Example: a split of 0.6 with splitScale 1.1282052 gives 0.5 + 0.1 * 1.128 ≈ 0.613, so
        // the props move further than the background.
        float modSplit = 0.5F + ((split - 0.5F) * splitScale);

        for(int i = 0; i < animatedProps.Length; i++)
        {
            Material m = animatedProps[i].material;
            m.SetFloat("_Split", modSplit);
            animatedProps[i].material = m;
        }
    }

    void CheckAllGimmickBlocks()
    {
        for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
        {
            CheckGimmickBlock(i);
        }
    }

    void CheckGimmickBlock(int index)
    {
        if (PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING)
        {
            if (PF_GameplayManager.Players[index].CurCell.IsBlockValid())
            {
                if (PF_GameplayManager.Players[index].CurCell.block.blockColor == PF_Block.BlockColor.GIMMICK)
                {
                    DoGimmickBlock(index, PF_GameplayManager.Players[index].CurCell.block);
                }
            }
        }
    }

    void DoGimmickBlock(int index, PF_Block b)
    {
        PF_Character c = PF_GameplayManager.Players[index];

        GameObject wave = null;
        if (c.MySide == PF_Character.Side.LEFT)
        {
            wave = Instantiate(leftGimmickWavePrefab);
        }
        else
        {
            wave = Instantiate(rightGimmickWavePrefab);
        }

        // The wave speed is scaled by the mode's multiplier; after firing, the attack flag is
        // cleared and the gimmick block is destroyed.
        wave.GetComponent<PF_Wave>().FireWave(c, b.cell, gimmickWaveSpeed * PF_GameplayManager.Mode.GetSpeedMultiplier());
        c.AttackQ = false;
        b.DestroyBlock();
    }
}
