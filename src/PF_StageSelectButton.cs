/*
 * Describes one stage choice; Start copies previewMaterial so changes to it leave the shared asset
 * untouched.
 */
using UnityEngine;

public class PF_StageSelectButton : MonoBehaviour {
    public PF_Environment.EnvironmentType type;
    public Sprite previewSprite;
    public Material previewMaterial;
    public bool available = true;
    public bool gimmickAvailable = true;

    void Start() {
        previewMaterial = Instantiate(previewMaterial);
    }
}
