using UnityEngine;

/// <summary>
/// Relays animation events from the child animator to the clone on the parent.
/// </summary>
public class PF_ShadowCallbackReceiver : MonoBehaviour {
    public PF_ShadowClone clone;
    public AudioClip[] soundEffects;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void AttackFrame() {
        clone.AttackFrame();
    }

    public void AttackExit() {
        clone.AttackExit();
    }

    /// <summary>
    /// index must fall within soundEffects.
    /// </summary>
    public void PlaySound(int index){
        AudioManager.PlayOneShot(soundEffects[index], true, transform.position, true);
    }
}
