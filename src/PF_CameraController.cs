/*
 * Gives other code one shared camera to shake, move and zoom. Awake caches the main camera, its
 * child cameras and the starting field of view. Update copies any field of view change to the
 * child cameras, so field of view tweens on the main camera reach them too.
 */
using UnityEngine;
using DG.Tweening;

public class PF_CameraController : MonoBehaviour {

	public static PF_CameraController instance;

	public Camera myCamera;
	
	private Camera[] childCameras;
	private Vector3 cameraPosition;
	/// <summary>
	/// Baseline field of view, set only in Awake. Every pulse is measured from it and returns to
	/// it.
	/// </summary>
	private float fieldOfView;
	private float previousFOV;
	
	private Sequence fieldOfViewSequence;

	private void Awake(){
		if (myCamera == null) {
			myCamera = Camera.main;
		}
		childCameras = GetComponentsInChildren<Camera> ();
		cameraPosition = myCamera.transform.position;
		previousFOV = fieldOfView = myCamera.fieldOfView;
		instance = this;
	}

	void Start () {
	}

	void Update () {
		// Children are written only when the main camera's field of view moved since the last
		// frame.
		if(myCamera.fieldOfView != previousFOV){
			for (int i = 0; i < childCameras.Length; i++) {
				childCameras[i].fieldOfView = myCamera.fieldOfView; 
			}
			previousFOV = myCamera.fieldOfView;
		}
	}

	//Shake the camera's position back and forth
	public void ShakePosition(Vector3 shakeAmount, float time){
		iTween.ShakePosition (myCamera.gameObject, iTween.Hash ("amount", shakeAmount, "islocal", true, "time", time, "ignoretimescale", true));
	}

	public void MoveCameraFrom(Vector3 position, float time, float pause = 0f){
		// With From(), the camera jumps to the given position and tweens back to where it was.
		myCamera.transform.DOMove (position, time, false).From ().SetDelay (pause);
	}

	public void PulseFieldOfView(float amount, float inTime, float pause, float outTime){
		// A running pulse is killed so pulses never stack; the new one tweens from the current
		// value.
		if(fieldOfViewSequence != null && fieldOfViewSequence.IsPlaying())
			fieldOfViewSequence.Kill();
		// For example, a baseline of 60 and an amount of -1.5 give 58.5.
		float newFieldOfView = fieldOfView + amount;
		fieldOfViewSequence = DOTween.Sequence ();
		fieldOfViewSequence.Append(myCamera.DOFieldOfView (newFieldOfView, inTime));
		if(pause > 0f)
			fieldOfViewSequence.AppendInterval(pause);
		// With outTime at zero the camera stays at the new field of view.
		if(outTime > 0f)
			fieldOfViewSequence.Append(myCamera.DOFieldOfView (fieldOfView, outTime));
		fieldOfViewSequence.Play ();
	}
}//end of class
