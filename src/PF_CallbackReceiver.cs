/*
 * Each private method relays a call by name to the assigned PF_Character or plays a sound, so
 * events raised on this GameObject drive the character's attack, special, super, hit and facing
 * steps. Any event whose method is called needs character to be set.
 */
using UnityEngine;

public class PF_CallbackReceiver : MonoBehaviour {

	public PF_Character character;
	public AudioClip[] characterSounds;
	
	private void AttackEnter(){
		character.AttackEnter ();
	}

	private void AttackFrame(){
		character.Attack ();
	}

	private void AttackExit(){
		character.AttackCallback ();
	}

	private void SpecialExit(){
		character.SpecialCallback ();
	}

	private void SuperEnter(){
		character.SuperEnter ();
	}

	private void SuperFrame(){
		character.SuperFrame ();
	}

	private void SuperExit(){
		character.SuperCallback ();
	}

	private void HitEnter(){
		character.HitEnter ();
	}

	private void HitExit(){
		character.HitCallback ();
	}

	private void ResetFacing(){
		character.UpdateFacing ();
	}

	private void SetFacingLeft(){
		character.SetFacingLeft ();
	}

	private void SetFacingRight(){
		character.SetFacingRight ();
	}

	private void FootstepSound(){
	}
	
	/// <summary>
	/// The index must fall inside characterSounds. The clip plays at this object's current world
	/// position.
	/// </summary>
	private void PlaySound(int index){
		AudioManager.PlayOneShot(characterSounds[index], true, transform.position, true);
	}

	/// <summary>
	/// Without an argument the character receives action 0.
	/// </summary>
	private void CharacterAction(int index = 0){
		character.CharacterAnimationAction (index);
	}
}
