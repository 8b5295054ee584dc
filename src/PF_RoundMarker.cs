/*
 * Marks one round as won or not by showing a check object and remembering that state in Filled.
 */
using UnityEngine;

public class PF_RoundMarker : MonoBehaviour {
    public GameObject check;

    private bool filled;
    public bool Filled {
        get {
            return filled;
        }
    }

	void Start () {		
	}

    void Update() {

    }

    public void Fill(bool fill = true) {
        check.SetActive(fill);
        filled = fill;
    }
}
