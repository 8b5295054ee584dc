/*
 * A marker that moves onto a given cell and replays its animation, hiding itself when given null.
 */
using UnityEngine;

public class PF_SwapCursor : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}

	public void SetCell(PF_Cell cell) {
		if(cell == null) {
			gameObject.SetActive(false);
			return;
		}
		
		transform.position = cell.transform.position;
		gameObject.SetActive(true);
		gameObject.GetComponent<Animation>().Play();
	}
}
