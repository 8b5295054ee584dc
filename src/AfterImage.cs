using UnityEngine;

/// <summary>
/// A fading copy of a character's sprite. Setting ParentSprite copies its current frame and facing;
/// the copy then follows the parent, grows and fades out over lifeTime, and removes itself.
/// </summary>
public class AfterImage : MonoBehaviour
{
    public float lifeTime = 0.5f;
    // Scale reached at the end, as a multiple of the starting scale.
    public float endScale = 1.5f;

    SpriteRenderer sprite;
    SpriteRenderer parentSprite;
    Color startColor;
    Vector3 startScale;
    float timer;

    public SpriteRenderer ParentSprite
    {
        get { return parentSprite; }
        set
        {
            parentSprite = value;
            if (sprite == null)
            {
                sprite = GetComponentInChildren<SpriteRenderer>();
                startColor = sprite.color;
                startScale = transform.localScale;
            }
            sprite.sprite = parentSprite.sprite;
            sprite.flipX = parentSprite.flipX;
            transform.position = parentSprite.transform.position;
            timer = 0;
        }
    }

    void Update()
    {
        if (sprite == null)
        {
            return;
        }

        if (parentSprite != null)
        {
            transform.position = parentSprite.transform.position;
        }

        timer += Time.deltaTime;
        float t = Mathf.Clamp01(timer / lifeTime);
        transform.localScale = startScale * Mathf.Lerp(1f, endScale, t);
        Color c = startColor;
        c.a = Mathf.Lerp(startColor.a, 0f, t);
        sprite.color = c;

        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }
}
