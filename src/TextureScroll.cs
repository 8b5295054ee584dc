using UnityEngine;

/// <summary>
/// Scrolls the texture of the renderer on this object, such as the hype lines beside the field.
/// </summary>
public class TextureScroll : MonoBehaviour
{
    // Texture offset added per second.
    public Vector2 scrollSpeed = new Vector2(1f, 0f);
    public string textureName = "_MainTex";

    Renderer myRenderer;
    Vector2 offset;

    void Awake()
    {
        myRenderer = GetComponent<Renderer>();
    }

    void Update()
    {
        // Kept below one whole texture, where it repeats anyway.
        offset += scrollSpeed * Time.deltaTime;
        offset.x %= 1f;
        offset.y %= 1f;
        myRenderer.material.SetTextureOffset(textureName, offset);
    }
}
