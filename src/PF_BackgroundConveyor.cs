/*
 * Scrolls a stack of UI rows downward each frame and recycles them: when the last row in rowList
 * reaches bottomPosition, it is moved 64 units above the first row, its PF_RandomUIBlock children
 * are re-randomized, and it goes to the front of the list, so the last entry is always the next
 * row to recycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class PF_BackgroundConveyor : MonoBehaviour {
    public RectTransform[] rows;
    private List<RectTransform> rowList;

    public RectTransform bottomPosition;
    public float scrollingSpeed = 50f;

    // Use this for initialization
    void Start () {
        // A copy, so reordering the list never changes the rows array.
        rowList = new List<RectTransform>(rows);
    }
	
	// Update is called once per frame
	void Update () {
        for (int i = 0; i < rows.Length; i++)
        {
            RectTransform row = rowList[i];
            row.localPosition = row.localPosition + (Vector3.down * scrollingSpeed * Time.deltaTime);
        }

        if (rowList[rowList.Count - 1].localPosition.y <= bottomPosition.localPosition.y)
        {
            RectTransform row = rowList[rowList.Count - 1];
            row.localPosition = rowList[0].localPosition + (Vector3.up * 64);

            PF_RandomUIBlock[] blocks = row.GetComponentsInChildren<PF_RandomUIBlock>();
            for (int i = 0; i < blocks.Length; i++)
            {
                blocks[i].Randomize();
            }

            rowList.RemoveAt(rowList.Count - 1);
            rowList.Insert(0, row);
        }
    }
}
