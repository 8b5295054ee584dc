/*
 * Static helpers over Rewired players. They reassign controllers, switch each player between the
 * "Default" and "Menu" map categories, and ramp joystick vibration with a DOTween tween. Pausing
 * code switches all players to menu maps, and resuming switches them back to gameplay maps.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;

public class PF_InputManager : MonoBehaviour {

	public static PF_InputManager instance;

	void Awake(){
		instance = this;
	}

	public static void ResetControllers(){
		ReInput.controllers.AutoAssignJoysticks ();
		ReInput.players.GetPlayer (0).controllers.hasKeyboard = true;
		// Of the first four players, only player 0 keeps the keyboard.
		for (int i = 0; i < 4; i++) {
			ReInput.players.GetPlayer (i).controllers.hasKeyboard = i == 0;
		}
	}

	public static void EnableMenuInputAll(){
		foreach (Player p in ReInput.players.Players) {
			EnableMenuInput (p);
		}
	}

	public static void EnableMenuInput(Player p){
		p.controllers.maps.SetMapsEnabled (false, "Default");
		p.controllers.maps.SetMapsEnabled (true, "Menu");
	}

	public static void EnableGameplayInputAll(){
		foreach (Player p in ReInput.players.Players) {
			EnableGameplayInput (p);
		}
	}

	public static void EnableGameplayInput(Player p){
		p.controllers.maps.SetMapsEnabled (true, "Default");
		p.controllers.maps.SetMapsEnabled (false, "Menu");
	}

	public static void EnableAllInputAll(){
		foreach (Player p in ReInput.players.Players) {
			EnableAllInput (p);
		}
	}

	public static void EnableAllInput(Player p){
		p.controllers.maps.SetMapsEnabled (true, "Default");
		p.controllers.maps.SetMapsEnabled (true, "Menu");
	}

	public static void VibeTween(Player p, float startingVibe, float endVibe, float duration){
		// The Vibration preference defaults to 1. A stored value below 1 turns vibration off.
		if (p == null || PlayerPrefs.GetInt ("Vibration", 1) < 1) {
			return;
		}
		// Tweens use the player as their id, so a new call replaces that player's previous ramp.
		DG.Tweening.DOTween.Kill (p);
		Joystick j = (Joystick)p.controllers.GetLastActiveController (ControllerType.Joystick);
		if (j != null) {
			for (int i = 0; i < j.vibrationMotorCount; i++) {
				j.SetVibration (i, startingVibe, 0.1f);
			}
			// Each step reads motor 0 and writes the value to every motor for 0.1 seconds. For
			// example, VibeTween(p, 0, .3, .5) ramps from 0 to 0.3 over half a second.
			DG.Tweening.DOTween.To (()=> j.GetVibration(0), x=> SetVibration(j, x, 0.1f), endVibe, duration).SetId(p);
		}
	}

	public static void SetVibration(Joystick j, float strength, float duration){
		for (int i = 0; i < j.vibrationMotorCount; i++) {
			j.SetVibration (i, strength, duration);
		}
	}
}
