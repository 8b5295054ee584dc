using UnityEngine;
using I2.Loc;
using TMPro;

/// <summary>
/// No behaviour yet; both Unity callbacks are empty.
/// </summary>
public class PF_CharacterBioMenu : MonoBehaviour
{
    #region Methods
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
    #endregion
}
