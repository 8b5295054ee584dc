using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random picks drawn from a pool instead of rolled afresh: the pool holds every object copies
/// times and is refilled once it runs dry. Over each pool every object comes up equally often, so
/// no block colour can go missing or flood the field for long.
/// </summary>
public class PooledRandomObject : RandomObject
{
    public int copies = 2;

    List<GameObject> pool = new List<GameObject>();

    public override GameObject GetRandomObject()
    {
        if (pool.Count == 0)
        {
            for (int c = 0; c < copies; c++)
            {
                pool.AddRange(objects);
            }
        }

        int index = Random.Range(0, pool.Count);
        GameObject pick = pool[index];
        pool.RemoveAt(index);
        return pick;
    }
}
