/*
 * Rebuilds the target's children as count item instances, each with a two-digit numbered name (for
 * example "Item 01"). Colours cycle through the palette from a random offset, and health and
 * damage are random values between 0.4 and 1.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SoftMasking.Samples
{
    public class ItemsGenerator : MonoBehaviour
    {
        public RectTransform target;
        public Sprite image;

        public int count;
        public string baseName;

        public Item itemPrefab;

        static readonly Color[] colors = new Color[]
        {
            Color.red, Color.green, Color.blue, Color.cyan, Color.yellow, Color.magenta, Color.gray,
        };

        public void Generate()
        {
            DestroyChildren();
            // The integer Random.Range excludes its maximum, so the offset is 0 to 5. With an
            // offset of 2, item 5 gets colour (2+5)%7 = 0, which is red.
            var stride = Random.Range(0, colors.Length - 1);
            for (var i = 0; i < count; ++i)
            {
                var item = Instantiate(itemPrefab);
                item.transform.SetParent(target, false);
                item.Set(
                    string.Format("{0} {1:D2}", baseName, i + 1), image, colors[(stride + i) % colors.Length],
                    Random.Range(0.4f, 1f), Random.Range(0.4f, 1f)
                );
            }
        }

        void DestroyChildren()
        {
            // DestroyImmediate removes the child at once, so childCount drops each pass. A
            // deferred Destroy would keep this loop from ending.
            while (target.childCount > 0)
            {
                DestroyImmediate(target.GetChild(0).gameObject);
            }
        }
    }
}
