/*
 * When another collider enters this trigger, a PF_Wave is destroyed with an explosion. Otherwise a
 * PF_Barrier is crushed if it belongs to the side this trigger's layer opposes.
 */
using UnityEngine;

public class PF_ExplosionTrigger : MonoBehaviour {

	public float innerScaleSpeed = .2f;
	public float innerScaleDelay = .5f;
	public float innerScale;
	private float innerScaleTimer;

	private MeshRenderer r;

	// Use this for initialization
	void Awake () {
		r = GetComponentInChildren<MeshRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider other){
		PF_Wave wave = other.GetComponent<PF_Wave> ();
		if (wave != null) {
			wave.DestroyWave (true);
		} else {
			PF_Barrier barrier = other.GetComponent<PF_Barrier>();
			if(barrier != null){
				// A trigger on the ExplosionTriggerLeft layer crushes right-side barriers. A
				// trigger on any other layer crushes left-side barriers.
				if(LayerMask.LayerToName(gameObject.layer) == "ExplosionTriggerLeft"){
					if(barrier.MySide == PF_Character.Side.RIGHT){
						barrier.StartCrushAnimation();
					}
				} else {
					if(barrier.MySide == PF_Character.Side.LEFT){
						barrier.StartCrushAnimation();
					}
				}
			}
		}
	}
}
