using UnityEngine;

/// <summary>
/// One colour scheme of a fighter: the sprite material (its _PaletteTex holds the colours), the
/// name shown when it is unlocked, and the picture shown with that name.
/// </summary>
[System.Serializable]
public class PF_CharacterPalette
{
    public Material material;
    public string displayName;
    public Sprite displaySprite;
}
