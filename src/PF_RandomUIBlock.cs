/*
 * Gives a UI image the shared material from the first child Renderer of a randomly picked object;
 * Randomize can be called again to re-pick.
 */
using UnityEngine;
using UnityEngine.UI;

public class PF_RandomUIBlock : MonoBehaviour {
    private Image blockImage;

    public RandomObject materialRandomizer;

    void Start()
    {
        blockImage = GetComponent<Image>();
        Randomize();
    }

    public void Randomize() {
        blockImage.material = materialRandomizer.GetRandomObject().GetComponentInChildren<Renderer>().sharedMaterial;
    }
}
