/*
 * Moves a wave along the x axis of a grid playfield and settles what it runs into. FireWave or
 * Setup binds the wave to an owning character, picks the direction from the owner's side,
 * registers it with the owner and the gameplay manager, and opens a short parry window. After
 * that, each UpdateWave call moves it and flags its crash for recompute. OnTriggerEnter hits enemy
 * characters, grows or creates barriers, parries or starts crashes with opposing waves, and links
 * same-side waves into groups that share one speed. In a crash, SetCrashWave pairs two waves and
 * UpdateCrashing shrinks their meshes as they close; DestroyWave hands the object to Factory, and
 * the teardown clears links, scale and crash state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PF_Wave : SquareNode {

    /// <summary>
    /// The values double as signs. Cast to int they give -1 or +1, which UpdateWave multiplies into
    /// the x step and the xCoord change, and CreateBarrierRecursor subtracts to step back toward
    /// the owner.
    /// </summary>
    public enum Direction
    {
        LEFT = -1,
        RIGHT = 1
    }

    public float maxMovementSpeed = 6.0f;
    public float minMovementSpeed = 2.0f;
    /// <summary>
    /// Units per second read by UpdateWave. FireWave sets it, and SetSpeedForWaveGroup can later
    /// overwrite it when waves link into a group.
    /// </summary>
    public float curMovementSpeed;
    /// <summary>
    /// Holds the speed given to FireWave, while curMovementSpeed may change later through group
    /// boosts.
    /// </summary>
    protected float setMovementSpeed;
    protected float accelerationDelay = 0.5f;

    public int maxSpeedSize = 1;
    public int minSpeedSize = 6;

    public Transform[] meshes;
    public Transform meshRoot;

    public GameObject barrierPrefab;

    /// <summary>
    /// Number of layers GrowBarrier adds to a barrier and logs as a stat.
    /// </summary>
    int waveSize = 1;
    /// <summary>
    /// Set by FireWave before Setup, which reads it to scale the movement sound's volume.
    /// </summary>
    protected int waveGroupSize;
    /// <summary>
    /// Compared with the opposing wave's power in SetCrashWave to choose how far this wave's mesh
    /// shrinks.
    /// </summary>
    public float power = 1.0f;

    protected PF_Character owner;
    protected Direction direction;

    /// <summary>
    /// The opposing wave in the current crash. SetCrashWave links both waves to each other.
    /// </summary>
    PF_Wave crashingWave;
    /// <summary>
    /// UpdateWave sets this and UpdateCrashing clears it, so a crash pair is recomputed once per
    /// move even though each wave can trigger the other.
    /// </summary>
    public bool crashNeedsUpdating = false;
    public GameObject destructionPrefab;
    public GameObject crashPrefab;
    public GameObject parryPrefab;

    public AudioClip crashSound;

    AudioSource myAudio;

    /// <summary>
    /// Mesh x scale when the crash began. UpdateCrashing lerps from endingCrashScale toward this
    /// value.
    /// </summary>
    private float startingCrashScale;
    private float endingCrashScale;
    /// <summary>
    /// The x gap to the opponent at which UpdateCrashing's t reaches 1.
    /// </summary>
    private float startingCrashDist;

    /// <summary>
    /// Distance moved since the last grid step. Reaching 1 advances xCoord.
    /// </summary>
    protected float distanceTravelled = 0;

    /// <summary>
    /// True from Setup until ExitParryFrame ends it. A wave in this window parries an opposing wave
    /// that is not in its own window.
    /// </summary>
    bool parryFrame = false;

    bool canBeParried = true;

    /// <summary>
    /// Called by StartCrash with the other wave, after the crash link has been set.
    /// </summary>
    public WaveDelegate StartCrashCallback = null;

    private GameObject crashEffect;

    [Header("Acceleration Test")]
    public float maxSpeed = 10;
    public float startSpeed = 2;

    private float acceleration;

    public AudioClip explosionSound;
    public AudioClip waveMovementSound;

    public delegate void WaveDelegate(PF_Wave w);

    #region Setters&Getters
    public PF_Character Owner
    {
        get { return owner; }
        set { owner = value; }
    }
    public Direction GetDirection
    {
        get { return direction; }
    }
    public PF_Wave CrashingWave
    {
        get { return crashingWave; }
    }
    public AudioSource MyAudio
    {
        get { return myAudio; }
    }
    public bool ParryFrame
    {
        get { return parryFrame; }
        set { parryFrame = value; }
    }
    public bool CanBeParried
    {
        get { return canBeParried; }
        set { canBeParried = value; }
    }

    /// <summary>
    /// True only while paired and after a move since the last UpdateCrashing.
    /// </summary>
    public bool NeedsToUpdateCrash()
    {
        return (crashingWave != null && crashNeedsUpdating);
    }
    public int WaveSize
    {
        get { return waveSize; }
        set { waveSize = value; }
    }
    #endregion Setters&Getters

    #region Unity_Methods

    void Awake()
    {
        base.Awake();

        myAudio = GetComponent<AudioSource>();
    }

    protected void Start()
    {
        if (explosionSound == null)
        {
            explosionSound = PF_SoundBank.instance.waveExplosion;
        }
    }

    #endregion Unity_Methods

    #region VTable_Methods

    /// <summary>
    /// Each call advances xCoord by at most one cell. At 6 units/s and a 0.2 s frame the wave moves
    /// 1.2 units, xCoord steps once and 0.2 carries over.
    /// </summary>
    public virtual void UpdateWave()
    {
        Vector3 pos = transform.position;
        float movementThisFrame = curMovementSpeed * Time.deltaTime;

        pos.x += movementThisFrame * (int)direction;
        distanceTravelled += movementThisFrame;

        if (distanceTravelled >= 1.0f)
        {
            distanceTravelled -= 1.0f;
            xCoord += (int)direction;
        }

        transform.position = pos;

        crashNeedsUpdating = true;
    }

    #endregion VTable_Methods

    /// <summary>
    /// Waits one fixed time step, then closes the parry window that Setup opened.
    /// </summary>
    protected IEnumerator ExitParryFrame()
    {
        yield return new WaitForSeconds(Time.fixedDeltaTime);
        ParryFrame = false;
    }

    /// <summary>
    /// Passing null only drops this wave's link. Otherwise it sets the scale range that
    /// UpdateCrashing interpolates, where a wave already crashing starts from its previous target.
    /// The target stays at the start scale if this wave's power is negative. It drops to 0 if the
    /// opponent is at least as strong or has negative power. Otherwise it is the start minus the
    /// power ratio: start 1 with powers 2 against 1 gives 0.5.
    /// </summary>
    public void SetCrashWave(PF_Wave wave)
    {
        PF_Wave previousWave = crashingWave;

        crashingWave = wave;

        if (wave != null)
        {
            if (previousWave != null) {
                startingCrashScale = endingCrashScale;
            }

            else
            {
                startingCrashScale = meshRoot.localScale.x;
            }

            if(power < 0)
            {
                endingCrashScale = startingCrashScale;
            }
            else if (power <= wave.power || wave.power < 0)
            {
                endingCrashScale = 0;
            }
            else
            {
                endingCrashScale = startingCrashScale - (wave.power / power);
            }


            StartCrashEffect();

            // Links the opponent back to this wave; once both point at each other, the check stops
            // the recursion.
            if (crashingWave.crashingWave != this)
            {
                crashingWave.SetCrashWave(this);
            }

            // The opponent's start scale is already set at this point. Start scales 1 and 0.6 give
            // a distance of 0.6; equal scales give 1.
            startingCrashDist = 1f - Mathf.Abs(startingCrashScale - crashingWave.startingCrashScale);
        }
    }

    /// <summary>
    /// Requires crashingWave to be non-null. The gap is measured along this wave's facing, and t =
    /// (gap + 1) / (startingCrashDist + 1). A gap of -1 gives the end scale, and a gap of
    /// startingCrashDist gives the start scale. With distance 1 and gap 0, t is 0.5, which lands
    /// half-way between the two.
    /// </summary>
    public void UpdateCrashing()
    {
        Vector3 diff = crashingWave.transform.position - transform.position;

        // need for direction when wave is pointing left
        float differenceX = diff.x;

        if (direction == Direction.LEFT)
        {
            differenceX *= -1;
        }

        float t = (differenceX + 1) / (startingCrashDist + 1);

        float finalScale = Mathf.Lerp(endingCrashScale, startingCrashScale, t);

        // Cleared before calling the opponent, so the opponent's call back into NeedsToUpdateCrash
        // returns false and the recursion ends.
        crashNeedsUpdating = false;

        if (crashingWave.NeedsToUpdateCrash())
        {
            crashingWave.UpdateCrashing();
        }

        // Drops the crash once the opponent is inactive, since that wave's teardown clears only
        // its own link.
        if (!crashingWave.gameObject.activeSelf)
        {
            SetCrashWave(null);
        }

        // The mesh only ever shrinks here; a larger lerp result is ignored.
        if (finalScale < meshRoot.localScale.x)
        {
            SetMeshScale(finalScale);
        }
    }

    /// <summary>
    /// Snaps the wave onto the cell at ground height and copies the cell's grid coordinates.
    /// </summary>
    public void SetCell(PF_Cell cell)
    {
        Vector3 pos;

        pos = cell.transform.position;
        pos.y = 0;

        transform.position = pos;
        xCoord = cell.xCoord;
        yCoord = cell.yCoord;
    }

    /// <summary>
    /// Starts the mesh flattened to 0.1 in height. After the delay it rises to 1.3 over 75% of the
    /// duration, then settles to 1 over the remaining 25%.
    /// </summary>
    public void DoScaleAnimation(float duration, float delay)
    {
        meshRoot.localScale = new Vector3(1, 0.1f, 1);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(delay);
        seq.Append(meshRoot.DOScaleY(1.3f, duration * 0.75f)).SetEase(Ease.OutQuad);
        seq.Append(meshRoot.DOScaleY(1, duration * 0.25f));
        seq.Play();
    }

    /// <summary>
    /// Group size is stored before Setup because Setup reads it for the sound volume. The wave is
    /// placed at the cell's position with y at 0.
    /// </summary>
    public virtual void FireWave(PF_Character c, PF_Cell cell, float speed, int groupSize = 0)
    {
        waveGroupSize = groupSize;

        Setup(c);

        Vector3 pos;

        pos = cell.transform.position;
        pos.y = 0;

        transform.position = pos;

        curMovementSpeed = setMovementSpeed = speed;
    }

    /// <summary>
    /// Same as the other overload, but the wave stays where it is.
    /// </summary>
    public virtual void FireWave(PF_Character c, float speed, int groupSize = 0)
    {
        waveGroupSize = groupSize;

        Setup(c);

        curMovementSpeed = setMovementSpeed = speed;
    }

    /// <summary>
    /// A left-side owner fires rightward with the mesh turned 180 degrees, and a right-side owner
    /// fires leftward. The owner's wave layer set here is what OnTriggerEnter uses to tell its own
    /// waves from opposing ones. Requires myAudio from Awake.
    /// </summary>
    public virtual void Setup(PF_Character c)
    {
        owner = c;

        if (owner.MySide == PF_Character.Side.LEFT)
        {
            direction = Direction.RIGHT;
            meshRoot.localRotation = Quaternion.Euler(0, 180, 0);
        }
        if (owner.MySide == PF_Character.Side.RIGHT)
        {
            direction = Direction.LEFT;
            meshRoot.localRotation = Quaternion.identity;
        }

        PhysicsUtility.SetLayerRecursively(gameObject, owner.WaveLayer);
        owner.CurWaves.Add(this);

        PF_GameplayManager.AddWave(this);

        ParryFrame = true;
        StartCoroutine(ExitParryFrame());

        distanceTravelled = 0;

        if(waveMovementSound == null)
        {
            waveMovementSound = PF_SoundBank.instance.waveMovementSound;
        }

        myAudio.volume = AudioManager.SfxVolume;

        // Four waves in a group each play at half the SFX volume, and two or fewer play at full
        // volume.
        if (waveGroupSize > 2)
        {
            myAudio.volume /= (waveGroupSize / 2.0f);
        }

        myAudio.clip = waveMovementSound;
        myAudio.Play();
    }

    /// <summary>
    /// Spawns the crash prefab at the wave, facing the mesh, and enables its TimedActivation.
    /// Clearing and then replaying every particle system makes the effect start empty. Falls back
    /// to the sound bank's crash clip when no crashSound is set.
    /// </summary>
    void StartCrashEffect()
    {
        if (crashPrefab != null)
        {
            crashEffect = Factory.Instantiate(crashPrefab, transform.position, meshRoot.transform.rotation);

            crashEffect.GetComponent<TimedActivation>().enabled = true;
            ParticleSystem[] particles = crashEffect.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Clear();
                particles[i].Play();
            }
        }

        if (crashSound != null)
        {
            AudioManager.PlayOneShot(crashSound, true, transform.position, true);
        }
        else
        {
            AudioManager.PlayOneShot(PF_SoundBank.instance.waveCrash, true, transform.position, true);
        }
    }

    /// <summary>
    /// Reparents the effect under Factory's cache object for the crash prefab and stops its
    /// particles.
    /// </summary>
    void StopCrashEffect()
    {
        if (crashEffect == null)
        {
            return;
        }

        crashEffect.transform.parent = Factory.GetCacheFromPrefab(crashPrefab).transform;
        ParticleSystem[] particles = crashEffect.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
    }

    /// <summary>
    /// Only logs, and only for collisions with objects on the same layer.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.layer == gameObject.layer)
        {
            Debug.Log("WAVE CRASH!!!");
        }
    }

    /// <summary>
    /// The link is set first, so the callback sees the crash already in place.
    /// </summary>
    void StartCrash(PF_Wave otherWave)
    {
        SetCrashWave(otherWave);
        if (StartCrashCallback != null)
        {
            StartCrashCallback(otherWave);
        }
    }

    /// <summary>
    /// Acts on the layer of the other collider. An enemy character blows up the wave. The hit only
    /// counts if that character is not already HIT and not parrying; otherwise the character is
    /// told it parried.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Character"))
        {
            PF_Character otherChar = other.GetComponent<PF_Character>();
            if (otherChar.Team != owner.Team)
            {
                DestroyWave(true);
                if (otherChar.curState != PF_Character.State.HIT && !otherChar.InParryState)
                {
                    PF_GameplayManager.CharacterHit(otherChar, owner);
                }
                else
                {
                    Debug.Log("Perfect parry!");
                    otherChar.WaveParried();
                }
            }
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("Barrier") ||
            (other.gameObject.layer == LayerMask.NameToLayer("WallLeft") && owner.MySide == PF_Character.Side.RIGHT) ||
            (other.gameObject.layer == LayerMask.NameToLayer("WallRight") && owner.MySide == PF_Character.Side.LEFT))
        {
            // Walls count only on the far side: a right-side owner's wave uses WallLeft, and a
            // left-side owner's wave uses WallRight. The hit barrier grows if it is below its max,
            // and otherwise a barrier is placed via the recursor.
            if (owner.BarriersEnabled)
            {
                PF_Barrier barrier = other.gameObject.GetComponent<PF_Barrier>();
                if (barrier != null && barrier.Height < barrier.maxHeight)
                {
                    GrowBarrier(barrier);
                }
                else
                {
                    CreateBarrier();
                }
            }
            else
            {
                DestroyWave(false, false);
            }
        }
        else if (other.gameObject.layer == PF_GameplayManager.GetOppositeWavelayer(gameObject.layer))
        {
            PF_Wave otherWave = other.gameObject.GetComponent<PF_Wave>();
            if (otherWave.parryFrame && !parryFrame)
            {
                if (canBeParried)
                {
                    PF_GameplayManager.Mode.WaveParried(this);
                    otherWave.owner.WaveParried();
                    DestroyWave(true, true, parryPrefab);
                }
                else
                {
                    otherWave.DestroyWave(true, true);
                }
            }
            else if (otherWave.parryFrame == parryFrame &&
                crashingWave == null &&
                otherWave.crashingWave != this)
            {
                StartCrash(otherWave);
            }
        }
        else if (other.gameObject.layer == gameObject.layer)
        {
            PF_Wave otherWave = other.gameObject.GetComponent<PF_Wave>();
            if (!IsNeighbor(otherWave))
            {
                if (Mathf.Abs(curMovementSpeed - otherWave.curMovementSpeed) > 0.05f)
                {
                    Debug.Log("WAVE BOOST!");
                    float finalSpeed = (otherWave.curMovementSpeed + curMovementSpeed) / 2.0f;

                    Vector3 diff = otherWave.transform.position - transform.position;

                    if (diff.x > 0 && direction == Direction.RIGHT)
                    {
                        ConnectNode(otherWave, Adjacency.EAST);
                    }
                    else if(diff.x < 0 && direction == Direction.LEFT)
                    {
                        ConnectNode(otherWave, Adjacency.WEST);
                    }
                    else
                    {
                        return;
                    }

                    // Set the speed last so as to not break the connections
                    if (curMovementSpeed != otherWave.curMovementSpeed)
                    {
                        otherWave.SetSpeedForWaveGroup(finalSpeed);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The wave is removed whether or not the barrier could still grow.
    /// </summary>
    public void GrowBarrier(PF_Barrier b)
    {
        if (b.Height < b.maxHeight)
        {
            b.SetSize(b.Height + waveSize);
            PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.BARRIER_LAYERS_FORMED, waveSize, owner.TeamSlot);
        }
        DestroyWave(false, false);
    }

    /// <summary>
    /// Like GrowBarrier, but the barrier grows by its own tick step, while the stat still logs
    /// waveSize.
    /// </summary>
    public void GrowBarrierTicks(PF_Barrier b)
    {
        if (b.Height < b.maxHeight)
        {
            b.GrowByTicks();
            PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.BARRIER_LAYERS_FORMED, waveSize, owner.TeamSlot);
        }
        DestroyWave(false, false);
    }

    /// <summary>
    /// Finds the cell under the wave and starts the barrier search there.
    /// </summary>
    void CreateBarrier()
    {
        PF_Cell cell = PF_GameplayManager.Playfield.GetCell(transform.position);

        if (cell == null) // This can happen if the wave manages to escape the playfield boundaries
        {
            Debug.Log("Wave escaped the field!");
        }
        else
        {
            CreateBarrierRecursor(cell);
        }
    }

    /// <summary>
    /// Walks back toward the owner one cell at a time past full barriers, until it finds an empty
    /// cell or one whose barrier can still grow. Past the field's edge the wave is destroyed with no
    /// barrier.
    /// </summary>
    void CreateBarrierRecursor(PF_Cell c)
    {
        if (c == null)
        {
            DestroyWave(false, false);
            return;
        }
        if (c.curBarrier == null)
        {
            // No barrier is placed on the owner's side of the line. With the line at 5, a
            // rightward wave at cell 4 gives 4 - 5 < 0 and is removed.
            if (direction == Direction.RIGHT)
            {
                if (c.xCoord - PF_GameplayManager.Playfield.LinePosition < 0) // Wave is in player's territory
                {
                    DestroyWave(false, false);
                    return;
                }
            }
            else
            {
                if (c.xCoord - PF_GameplayManager.Playfield.LinePosition >= 0) // Wave is in player's territory
                {
                    DestroyWave(false, false);
                    return;
                }
            }

            // The new barrier takes the owner's starting height and max height.
            GameObject barrierInst = Factory.Instantiate(barrierPrefab);
            PF_Barrier barrier = barrierInst.GetComponent<PF_Barrier>();
            barrier.CreateBarrier(c, owner.StartingBarrierHeight);
            PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.BARRIER_LAYERS_FORMED, owner.StartingBarrierHeight, owner.TeamSlot);
            barrier.maxHeight = owner.MaxBarrierHeight;
            DestroyWave(false, false);
        }
        else if (c.curBarrier.Height < c.curBarrier.maxHeight)
        {
            GrowBarrier(c.curBarrier);
        }
        else
        {
            // GetCell returns null past the field's edge, which the next call checks.
            CreateBarrierRecursor(PF_GameplayManager.Playfield.GetCell(c.xCoord - (int)direction, c.yCoord));
        }
    }

    /// <summary>
    /// Walks the neighbor links breadth-first, using the list as a queue. A wave is queued only
    /// when its speed changes, so cycles end. The start wave's own speed is not written, and every
    /// non-null neighbor must carry a PF_Wave.
    /// </summary>
    void SetSpeedForWaveGroup(float speed)
    {
        List<PF_Wave> waves = new List<PF_Wave>();
        waves.Add(this);

        while (waves.Count > 0)
        {
            if (waves[0].neighbors != null)
            {
                for (int i = 0; i < waves[0].neighbors.Length; i++)
                {
                    if (waves[0].neighbors[i] != null)
                    {
                        PF_Wave neighbor = waves[0].neighbors[i].GetComponent<PF_Wave>();
                        if (neighbor.curMovementSpeed != speed)
                        {
                            neighbor.curMovementSpeed = speed;
                            waves.Add(neighbor);
                        }
                    }
                }
            }

            waves.RemoveAt(0);
        }
    }

    /// <summary>
    /// A scale of 0 or less removes the wave as crashed. Otherwise the mesh is offset back by (1 -
    /// scale) / 2 against the facing, so scale 0.5 puts a rightward wave's mesh at -0.25. The
    /// collider width is set to 90% of the scale and follows the mesh center.
    /// </summary>
    public void SetMeshScale(float scale)
    {
        // If the mesh scale becomes too small, just blow it up
        if (scale <= 0)
        {
            DestroyWave(false, true);
            return;
        }

        Vector3 meshScale = meshRoot.transform.localScale;
        meshScale.x = scale;

        meshRoot.transform.localScale = meshScale;

        // Shift the mesh position
        float positionDif = (1 - scale) / 2.0f;
        Vector3 pos = meshRoot.transform.localPosition;

        if (direction == Direction.RIGHT)
        {
            pos.x = -positionDif;
        }
        else
        {
            pos.x = positionDif;
        }

        meshRoot.transform.localPosition = pos;

        // Adjust the collider accordingly
        Vector3 colliderSize = this.GetComponent<Collider>().bounds.size;
        Vector3 colliderCenter = ((BoxCollider)this.GetComponent<Collider>()).center;

        colliderSize.x = scale * 0.9f;
        colliderCenter.x = meshRoot.transform.localPosition.x;

        ((BoxCollider)this.GetComponent<Collider>()).size = colliderSize;
        ((BoxCollider)this.GetComponent<Collider>()).center = colliderCenter;
    }

    /// <summary>
    /// Exploding spawns the override effect or destructionPrefab, rotated by the owner's side, and
    /// plays the explosion sound; this path needs owner to be set. A crash is reported to the game
    /// mode before the audio stops and the object goes to Factory.
    /// </summary>
    public void DestroyWave(bool explode = false, bool destroyedByCrash = false, GameObject overrideEffect = null)
    {
        GameObject destroyEffect = (overrideEffect == null) ? destructionPrefab : overrideEffect;
        if (explode)
        {
            Quaternion rotation = (owner.MySide == PF_Character.Side.LEFT) ? Quaternion.identity : Quaternion.Euler(0, 180, 0);
            if (destroyEffect != null)
            {
                Instantiate(destroyEffect, transform.position, rotation);
            }
            AudioManager.PlayOneShot(explosionSound, true, transform.position, true);
        }

        if (destroyedByCrash)
        {
            WaveHasBeenCrashed();
        }

        myAudio.Stop();

        Factory.Destroy(gameObject);

    }

    /// <summary>
    /// Virtual hook that reports the crash to the current game mode.
    /// </summary>
    public virtual void WaveHasBeenCrashed()
    {
        PF_GameplayManager.Mode.WaveCrashed(this);
    }

    /// <summary>
    /// Unregisters the wave and clears only this wave's neighbor slots. Scale 1 gives a zero mesh
    /// offset and restores the collider. Only this side of a crash link is cleared, and the wave is
    /// removed from the owner's list.
    /// </summary>
    public void OnFactoryDestroy()
    {
        // remove self from neighbors
        PF_GameplayManager.RemoveWave(this);

        for (int i = 0; i < neighbors.Length; i++)
        {
            neighbors[i] = null;
        }

        SetMeshScale(1);
        SetCrashWave(null);

        if (owner != null)
        {
            owner.CurWaves.Remove(this);
        }
    }

    /// <summary>
    /// Runs the same teardown as OnFactoryDestroy when Unity destroys the object.
    /// </summary>
    void OnDestroy()
    {
        // remove self from neighbors
        PF_GameplayManager.RemoveWave(this);

        for (int i = 0; i < neighbors.Length; i++)
        {
            neighbors[i] = null;
        }

        SetMeshScale(1);
        SetCrashWave(null);

        if (owner != null)
        {
            owner.CurWaves.Remove(this);
        }
    }
}
