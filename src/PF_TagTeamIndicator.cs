using UnityEngine;

/// <summary>
/// Marks a Doubles fighter's current role above it: role 0 is the attacker and role 1 the
/// swapper. Only the display for the current role is shown.
/// </summary>
public class PF_TagTeamIndicator : MonoBehaviour
{
    public GameObject[] roleDisplays;

    public void SetRole(int role)
    {
        for (int i = 0; i < roleDisplays.Length; i++)
        {
            roleDisplays[i].SetActive(i == role);
        }
    }
}
