/*
 * Adds a wind gimmick to the forest stage: one countdown alternates between calm periods and
 * gusts. Within transitionDelay seconds of each switch, the leaf particles and a fading wind sound
 * start or stop. At the switch itself, StartWind scales the movement speed of existing waves and
 * StopWind divides it back. Gusts favour one side and alternate after each gust, and waves
 * launched during a gust are scaled through the WavesDelegate hook. The leaf particle materials
 * also follow the split line.
 */
using UnityEngine;
using DG.Tweening;

public class PF_EnvironmentForest : PF_Environment
{
    bool windBlowing = false;
    bool windDirection = false;
    float windTimer = 0;

    public float windDurationMin = 6.0f;
    public float windDurationMax = 8.0f;
    public float windDelayMin = 16.0f; //NOTE : Your minimum delay should be greater than your maximum duration
    public float windDelayMax = 20.0f; //And that your maximum delay is greater than your minimum delay

    public ParticleSystem[] leafParticles;

    public float speedMod = 0.2f;

    bool transition = false;
    public float transitionDelay = 0.5f;

    // Use this for initialization
    void Start () {

        foreach (ParticleSystem ps in leafParticles)
        {
            ps.Stop();
        }

        if (GimmickEnabled)
        {
            for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
            {
                PF_GameplayManager.Players[i].WavesDelegate += ApplySpeedMod;
            }

            environmentAudio.Play();
            // The wind loop keeps playing at zero volume, and StartWindEffect fades it up.
            environmentAudio.volume = 0;
        }
    }

    protected override void SetMaterialSplits(float split)
    {
        base.SetMaterialSplits(split);

        foreach (ParticleSystem ps in leafParticles)
        {
            ParticleSystemRenderer r = ps.GetComponent<ParticleSystemRenderer>();
            Material m = r.material;
            m.SetFloat("_Split", split);
            r.material = m;
        }
    }

    public override void StartGame()
    {
        base.StartGame();

        if (GimmickEnabled)
        {
            // The integer overload of Random.Range excludes its upper bound, so this is an even
            // coin flip.
            windDirection = Random.Range(0, 2) == 0 ? true : false;
            windTimer = Random.Range(windDelayMin, windDelayMax);
        }
    }

    public override void RoundEnd()
    {
        base.RoundEnd();

        // Only a blowing wind has wave speeds to restore; otherwise a pending gust's fade is dropped.
        if (windBlowing)
            StopWind();
        else
            transition = false;
        StopWindEffect();
    }

    public override void UpdateEnvironment()
    {
        base.UpdateEnvironment();

        if (GimmickEnabled && PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING && windTimer > 0)
        {
            windTimer -= Time.deltaTime;

            // Example: with transitionDelay 0.5, effects begin once 0.5 s remain and the speed
            // change happens at 0 s. The transition flag stops the effects from restarting on
            // every frame of that half second.
            if(windTimer <= transitionDelay && transition == false)
            {
                transition = true;

                if (windBlowing)
                    StopWindEffect();
                else
                    StartWindEffect();
            }

            if (windTimer <= 0)
            {
                if(windBlowing)
                    StopWind();
                else
                    StartWind();
            }
        }
    }

    void StartWind()
    {
        // The loop is already playing from Start; it is started only if it has stopped.
        if (!environmentAudio.isPlaying)
            environmentAudio.Play();

        windTimer = Random.Range(windDurationMin, windDurationMax);

        // A direction of true selects leaf system 0 and the waves whose owner side index is 0.
        // Those waves speed up and the rest slow down, e.g. 1.2x and 0.8x with speedMod 0.2.
        int index = windDirection == true ? 0 : 1;
        leafParticles[index].Play();

        foreach (PF_Wave w in PF_GameplayManager.WaveList)
        {
            if (w.Owner.GetIndexFromSide() == index)
                w.curMovementSpeed *= 1.0f + speedMod;
            else
                w.curMovementSpeed *= 1.0f - speedMod;
        }

        windBlowing = true;
        transition = false;
    }

    void StopWind()
    {
        environmentAudio.volume = 0;
        windTimer = Random.Range(windDelayMin, windDelayMax);

        windBlowing = false;

        int index = windDirection == true ? 0 : 1;

        foreach (PF_Wave w in PF_GameplayManager.WaveList)
        {
            // Dividing by the same factors undoes the scaling applied at the start of the gust or
            // by ApplySpeedMod.
            if (w.Owner.GetIndexFromSide() == index)
                w.curMovementSpeed /= 1.0f + speedMod;
            else
                w.curMovementSpeed /= 1.0f - speedMod;
        }

        // Flipping the direction after each gust makes the next gust blow the other way.
        windDirection = !windDirection;

        transition = false;
    }

    void StopWindEffect()
    {
        for(int i = 0; i < leafParticles.Length; i++)
        {
            leafParticles[i].Stop();
        }

        environmentAudio.DOFade(0, transitionDelay);
    }

    void StartWindEffect()
    {
        int index = windDirection == true ? 0 : 1;
        leafParticles[index].Play();

        environmentAudio.DOFade(1, transitionDelay);
    }

    void ApplySpeedMod(PF_Wave[] waves)
    {
        if (!windBlowing) return;

        int index = windDirection == true ? 0 : 1;
        // The factor is chosen from the first wave's owner and applied to the whole batch.
        float mod = waves[0].Owner.GetIndexFromSide() == index ? 1.0f + speedMod : 1.0f - speedMod;

        foreach (PF_Wave w in waves)
        {
            w.curMovementSpeed *= mod;
        }
    }
}
