/*
 * When the character is next to the divider line, attack speed is multiplied by 1.5 and each
 * launched wave is shifted one column. Away from the line, both follow the base class.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using I2.Loc;

public class PF_Character_Luchador : PF_Character
{
    public GameObject strongWavePrefab;
    const float ON_LINE_SPEED_MOD = 1.5f;

    #region OVERRIDES
    public override string GetDisplayName()
    {
        return "HAWK JUSTICE";
    }

    public override CharacterType GetCharacterType()
    {
        return CharacterType.LUCHADOR;
    }

	public override string GetTraitName()
	{
        return "Close Quarters";
	}

	public override string GetTraitDescription()
	{
		return "Waves launched when on the divider line start closer to the opponent and move much faster";
	}

	public override string GetSpecialName()
	{
		return "Flying Justice";
	}

	public override string GetSpecialDescription()
	{
		return "Jump over enemy waves and attack";
	}

    void Start()
    {
        base.Start();

        // Added rather than assigned, so other wave handlers still run.
        WavesDelegate += ShiftWaves;
    }

    public override float AttackSpeed(int groupHeight)
    {
        if (NextToLine())
            return base.AttackSpeed(groupHeight) * ON_LINE_SPEED_MOD;

        return base.AttackSpeed(groupHeight);
    }

	private void ShiftWaves(PF_Wave[] waves)
    {
        if (!NextToLine())
            return;

        foreach(var w in waves)
        {
            // OppositeSide() cast to int is added to the wave's x coordinate, moving its column by
            // that amount while keeping its row.
            w.SetCell(PF_Playfield.instance.GetCell(w.xCoord + (int)OppositeSide(), w.yCoord));
        }
    }
    #endregion
}
