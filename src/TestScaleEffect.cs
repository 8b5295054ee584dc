/*
 * Keeps growing the object's scale at scaleSpeed per second. After innerScaleDelay seconds it
 * raises innerScale toward 1 at innerScaleSpeed and writes it to two shader properties on the
 * child renderer's material. With the defaults it reaches 1 five seconds after the 2 s delay. A
 * left click resets the scale, the inner value and the delay.
 */
using UnityEngine;

public class TestScaleEffect : MonoBehaviour {
    public float innerScale;
    public float scaleSpeed = 1.0f;
    public float innerScaleSpeed = 0.2f;
    public float innerScaleDelay = 2f;
    float innerScaleTimer;

    MeshRenderer r;

    // Use this for initialization
    void Awake () {
        r = GetComponentInChildren<MeshRenderer>();
        innerScaleTimer = innerScaleDelay;
	}
	
	// Update is called once per frame
	void Update () {

        float scale = Time.deltaTime * scaleSpeed;
        transform.localScale = new Vector3(transform.localScale.x + scale, transform.localScale.y + scale, transform.localScale.z + scale);
        if (innerScaleTimer > 0) {
            innerScaleTimer -= Time.deltaTime;
        } else {
            innerScale = Mathf.Clamp01(innerScale + innerScaleSpeed * Time.deltaTime);
            r.material.SetFloat("_InnerScaleX", innerScale);
            r.material.SetFloat("_InnerScaleY", innerScale);
        }

        if (Input.GetMouseButtonDown(0)) {
            transform.localScale = Vector3.zero;
            innerScale = 0;
            innerScaleTimer = innerScaleDelay;
            r.material.SetFloat("_InnerScaleX", innerScale);
            r.material.SetFloat("_InnerScaleY", innerScale);
        }
	}
}
