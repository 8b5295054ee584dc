/*
 * Gives a character that only supplies its type and the names and descriptions of its trait and
 * special, leaving all behaviour to PF_Character.
 */
using UnityEngine;

public class PF_Character_TimeTraveller : PF_Character {
    public override PF_Character.CharacterType GetCharacterType() {
        return PF_Character.CharacterType.TIME_TRAVELER;
    }
    public override string GetTraitName() { return "Time Dilation"; }
    public override string GetTraitDescription() { return "Opponent's waves move slower"; }

    public override string GetSpecialName() {
        return "Time Out!";
    }
    public override string GetSpecialDescription() {
        return "Pause the board for a few seconds";
    }

}
