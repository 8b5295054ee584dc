/*
 * Splits each team into two members, one of whom attacks while the other swaps. CreateGame adds a
 * role indicator to every player and makes member 0 the attacker on both teams. Each hit accepted
 * passes the attacker role within the team that landed it.
 */
using UnityEngine;

public class PF_GameModeTagTeam : PF_GameModeStandard
{
    public GameObject teamRoleIndicator;
    public PF_TagTeamIndicator[] teamRoleInstances;

    public override void CreateGame()
    {
        base.CreateGame();

        // SetAttacker indexes these four slots by PlayerSlot, so each player's PlayerSlot must
        // match its index in Players.
        teamRoleInstances = new PF_TagTeamIndicator[4];
        for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
        {
            teamRoleInstances[i] =
                PF_GameplayManager.Players[i].AddEffect(teamRoleIndicator).GetComponent<PF_TagTeamIndicator>();
        }

        // Initialize the game state to have the first character for each side
        // set to attack, and the second set to swap
        SetAttacker(0, 0);
        SetAttacker(1, 0);
    }

    public override bool CharacterHit(PF_Character target, PF_Character attacker)
    {
        bool take = base.CharacterHit(target, attacker);
        if (take)
            SwitchRoles(attacker.TeamSlot);
        return take;
    }

    private void SwitchRoles(int team)
    {
        // Flips between members 0 and 1.
        int newIndex = PF_GameplayManager.GetActiveCharacterFromTeam(team).TeamMemberIndex == 0 ? 1 : 0;
        SetAttacker(team, newIndex);
        PF_UI.SwitchNamesForTeam(team, newIndex);
    }

    private void SetAttacker(int team, int index)
    {
        // The attacker drops any swap in progress and loses swapping; the defender gains swapping
        // and loses attacking. ActivePlayerIndex records the attacker.
        int otherIndex = (index == 0) ? 1 : 0;
        PF_Character attacker = PF_GameplayManager.Teams[team].Characters[index];
        PF_Character defender = PF_GameplayManager.Teams[team].Characters[otherIndex];

        // Cancel whatever we're doing and return from any barriers
        attacker.ForceCancelSwap();
        attacker.AttackEnabled = true;
        attacker.SwapEnabled = false;
        attacker.CancelSwapEnabled = false;
        teamRoleInstances[attacker.PlayerSlot].SetRole(0);

        teamRoleInstances[defender.PlayerSlot].SetRole(1);
        defender.AttackEnabled = false;
        defender.SwapEnabled = true;
        defender.CancelSwapEnabled = true;

        PF_GameplayManager.Teams[team].ActivePlayerIndex = index;
    }
}
