/*
 * Shows a button icon and localized label on a character each time it issues an attack, swap or
 * hype command, then hides them after disableDelay seconds. SetCharacter subscribes to the
 * character's three command delegates and parents this object to the character's sprite at zero
 * offset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PF_ControlsDisplay : MonoBehaviour {


	public Image buttonImage;
	public Text commandLabel;

	/// <summary>
	/// Each value indexes buttonSprites, and its name is the localization term for the label.
	/// </summary>
	public enum Buttons
	{
		ATTACK,
		SWAP,
		GENERAL_HYPE
	}

	private float disableTimer = 0;
	public float disableDelay = 2;
	public Sprite[] buttonSprites;

	private PF_Character myCharacter;

	void Start()
	{
		buttonImage.gameObject.SetActive (false);
		commandLabel.gameObject.SetActive (false);

	}

	void Update()
	{
		// The prompt hides only when the countdown crosses zero, and each new command restarts it.
		if (disableTimer > 0)
		{
			disableTimer -= Time.deltaTime;
			if(disableTimer <= 0)
			{
				buttonImage.gameObject.SetActive (false);
				commandLabel.gameObject.SetActive (false);
			}
		}
	}

	public void ShowButton(Buttons b)
	{
		buttonImage.gameObject.SetActive (true);
		commandLabel.gameObject.SetActive (true);
		buttonImage.sprite = buttonSprites [(int)b];
		commandLabel.text = I2.Loc.LocalizationManager.GetTranslation (b.ToString ());
		disableTimer = disableDelay;
		// Completing any running tween first returns the scale to its end value, so repeated
		// commands do not stack punches.
		buttonImage.transform.DOKill (true);
		buttonImage.transform.DOPunchScale (new Vector3 (0.25f, 0.25f, 0.25f), 0.5f, 1, 0f);
	}

	public void SetCharacter(PF_Character c)
	{
		myCharacter = c;
		c.SwapCommandDelegate += ShowSwap;
		c.AttackCommandDelegate += ShowAttack;
		c.HypeCommandDelegate += ShowHype;

		transform.SetParent (c.Sprite.transform);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}

	void ShowAttack()
	{
		
		ShowButton (Buttons.ATTACK);
	}

	void ShowSwap()
	{
		ShowButton (Buttons.SWAP);
	}

	void ShowHype()
	{
		ShowButton (Buttons.GENERAL_HYPE);
	}

}
