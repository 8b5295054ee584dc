using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class PF_CharacterSelectButton : MonoBehaviour
{
    #region Variables
    // The character the button represents
    public PF_Character character;

    // The sprite for the button
    public Sprite characterSprite;
    public Image buttonPortrait;
    public RuntimeAnimatorController characterAnimator;
    public Vector2 offset;

    // If this option is available in the demo
    public bool availableInDemo;

    // If this option isn't ready for play
    private bool available = true;
    #endregion

    #region Accessors
    public bool Available
    {
        get
        {
            return available;
        }
    }
    #endregion
    #region Methods
    private void Awake()
    {
        // Only availableInDemo decides availability, so anything not flagged for the demo is
        // locked.
        available = availableInDemo;
    }

    // Use this for initialization
    void Start ()
    {
        // Locked characters have their portrait shown as a black silhouette.
        if (!available)
            buttonPortrait.color = Color.black;
	}
	#endregion
}
