/*
 * Groups the characters on one side and applies team-wide states to all of them: danger, second
 * wind, victory, defeat and hit effects. Update counts up the danger time and counts down the
 * second-wind timer, leaving second wind when it expires. It also counts down a one-second mercy
 * timer. SetTeamSize has to allocate the array before AddCharacter fills the first empty slot.
 */
using UnityEngine;
using DG.Tweening;

public class PF_Team : MonoBehaviour
{
    private PF_Character[] characters;
    public Vector3[] offsets;
    public int teamSlot;

    public float SecondWindTimer { get { return secondWindTimer; } }
    private float secondWindTimer;

    private bool inDanger = false;
    private float dangerTime = 0.0F;

    public int TeamSlot { get { return teamSlot; } set { teamSlot = value; } }

    public PF_Character[] Characters { get { return characters; } set { characters = value; } }
    public bool InDanger { get { return inDanger; } }
    public float DangerTime { get { return dangerTime; } }
    public int ActivePlayerIndex { get { return activePlayerIndex; } set { activePlayerIndex = value; } }

    private int activePlayerIndex; //support multi palyer keyboards and controllers

    void Update()
    {
        if (inDanger)
        {
            dangerTime += Time.deltaTime;
        }

        if (secondWindTimer > 0.0F)
        {
            secondWindTimer -= Time.deltaTime;

            if (secondWindTimer <= 0.0F)
            {
                ExitSecondWind();
            }
        }

        if (InMercyState())
        {
            // mercyTimer is lowered only while it is positive, so it stops just past zero.
            // IsImmune checks only second wind, not mercy.
            mercyTimer -= Time.deltaTime;
        }
    }

    public PF_Character GetActiveCharacter()
    {
        return characters[ActivePlayerIndex];
    }

    public void AddCharacter(PF_Character c)
    {
        //first open slot
        for (int i = 0; i < Characters.Length; i++)
        {
            if (Characters[i] == null)
            {
                Characters[i] = c;
                Characters[i].TeamMemberIndex = i;
                // Each member's sprite is shifted by the offset for its slot, so offsets needs at
                // least as many entries as the team size. If no slot is empty, the character is
                // not stored, but its Team is still set.
                Characters[i].Sprite.transform.localPosition += offsets[i];

                break;
            }
        }

        c.Team = this;
    }

    public void SetTeamSize(int size)
    {
        characters = new PF_Character[size];
    }

    public bool TakeHit(PF_Character c)
    {
        bool r = c.TakeHit();

        // When TakeHit reports true, the hit effect plays on every member, not only the one that
        // was hit.
        if (r)
        {
            foreach (PF_Character c2 in characters)
            {
                c2.HitEffect();
            }
        }

        return r;
    }

    public bool IsImmune()
    {
        if (secondWindTimer > 0.0F)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private float mercyTimer;
    private const float MERCY_DELAY = 1.0F;

    public bool InMercyState()
    {
        return mercyTimer > 0.0F;
    }

    public void Victory()
    {
        ExitSecondWind();

        foreach (PF_Character c in characters)
        {
            c.Victory();
        }
    }

    public void Defeat(bool timeup = false)
    {
        ExitSecondWind();

        foreach (PF_Character c in characters)
        {
            c.Defeat(timeup);
        }
    }

    public void EnterDangerZone()
    {
        inDanger = true;

        foreach (PF_Character c in characters)
        {
            c.EnterDangerZone();
        }
    }

    public void ExitDangerZone()
    {
        // Calls made while not in danger return early, so dangerTime is cleared only on an actual
        // exit.
        if (!inDanger) return;

        foreach (PF_Character c in characters)
        {
            c.ExitDangerZone();
        }

        inDanger = false;
        dangerTime = 0.0F;
    }

    public void EnterSecondWind(float duration)
    {
        secondWindTimer = duration;

        AudioManager.PlayOneShot2D(PF_SoundBank.instance.secondWind, true);

        foreach (PF_Character c in characters)
        {
            c.EnterSecondWind();
        }
    }

    public void ExitSecondWind()
    {
        // Zeroing the timer ends immunity at once; Victory and Defeat call this so neither team
        // keeps second wind after the round.
        secondWindTimer = 0.0F;

        PF_UI.EnableWarning(teamSlot, false);

        foreach (PF_Character c in characters)
        {
            c.ExitSecondWind();
        }
    }

    public void EnterMercyInvuln()
    {
        // Example: at 60 fps, Update removes about 0.0167 per frame, so InMercyState stays true
        // for about 60 frames.
        mercyTimer = MERCY_DELAY;
    }

    //This is called by a character when they are done celebrating. If they were the last character on the team
    //  celebrating, then deactivate the hype lines.
    public void PlayerHypeEnded(int playerSlot)
    {
        bool someoneStillHype = false;
        for(int i = 0; i < characters.Length; i++)
        {
            // The team's hype lines switch off only when no member reports IsHype.
            if(characters != null && characters[i].IsHype == true)
            {
                someoneStillHype = true;
                break;
            }
        }
        if (!someoneStillHype)
        {
            PF_Playfield.EnableHypeLines(teamSlot, false);
        }

    }
}
