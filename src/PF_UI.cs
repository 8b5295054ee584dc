/*
 * Drives the match HUD through static methods that act on one instance, which Awake registers.
 * Gameplay code calls these methods for super meters, the countdown, the round timer, hit effects,
 * popups and the end-of-round flow. Each method either writes to the HUD objects wired up in the
 * scene or forwards to PF_Playfield, PF_XPUI, PF_CameraController or the end-game stats UI.
 * ShowEndGame hides the in-round UI and then starts a coroutine that waits in real time before
 * offering the next step. In attract mode that next step is another demo or a return to the main
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using DG.Tweening;

public class PF_UI : MonoBehaviour {

	/// <summary>
	/// Every static member reads this field, so each call needs a PF_UI whose Awake has already
	/// run.
	/// </summary>
	public static PF_UI instance;

	/// <summary>
	/// The end-of-round and end-game delays are real-time seconds. They still elapse while the time
	/// scale is zero.
	/// </summary>
	public const float END_ROUND_DELAY = 1.5f;
	public const float END_GAME_DELAY = 5f;

	public static Color[] PlayerColors{
		get {return instance.playerColors;}
	}
	public Color[] playerColors;

	/// <summary>
	/// Taken from the first HUD's super fill in Awake, and put back whenever a meter is not full.
	/// </summary>
	private Color superDefaultColor;
	public Color superFullColor;
	public Color superActiveColor;

	[Header("Scene References")]
	public PF_PlayerHUD[] playerHuds;
	public Text countdownTimerLabel;
	public Text messageLabel;
    public PF_EndGameMenu endGameMenu;
    public TextMeshProUGUI endGameResultLabel;
    public GameObject suddenDeathMessage;
	public GameObject[] endGameQuotes;
	public PF_PauseMenu pauseMenu;
	public Transform cameraTransitionStart;
	public Text playAgainLabel;      //Set to Next Round if there is a next round
	public GameObject[] superReady;
    public GameObject levelObject;
    public TextMeshProUGUI levelLabel;
    public TextMeshProUGUI levelTitle;
    public Image levelFillSprite;
    public TextMeshProUGUI roundTimeLabel;
	public RectTransform hitSweep;
	private Animation hitSweepAnimation;
	public Animation countDownAnimation;
	public Animation endGameLabelAnimation;
	public GameObject attractModeUI;
    public RectTransform topBar;
    private Animation anim;

	/// <summary>
	/// Measured in scaled time, unlike the two end-of-match delays above.
	/// </summary>
	private float winQuoteDelay = 1.5f;

	[Header("Effects")]
	public Vector3 cameraHitShake = new Vector3(0.3f, 0.3f, 0);
	public float cameraHitShakeDuration = 0.8f;

	void Awake () {
		instance = this;

        // Needs at least one HUD in the array, and uses the first one's fill colour as the default
        // for every team.
        superDefaultColor = playerHuds[0].superMeterFill.color;

		hitSweepAnimation = hitSweep.GetComponent<Animation>();
        anim = GetComponent<Animation>();
    }

	void Start () {
		countdownTimerLabel.gameObject.SetActive(false);
        instance.countdownTimerLabel.text = string.Empty;
        endGameMenu.gameObject.SetActive(false);
        endGameResultLabel.gameObject.SetActive(false);
		suddenDeathMessage.SetActive(false);
        // Relies on PF_XPUI.instance having been set by that component's Awake before this Start
        // runs.
        PF_XPUI.instance.gameObject.SetActive(false);
        messageLabel.gameObject.SetActive(false);
		foreach (GameObject quote in endGameQuotes) {
			quote.SetActive(false);
		}
		hitSweep.gameObject.SetActive(false);
	}
	
	void Update () {
	}

	/// <summary>
	/// Has three states: hype running (active colour, fill from the remaining super timer), not
	/// ready (default colour) and ready (full colour). Calls for characters that are not currently
	/// active are ignored, so only the active teammate drives the HUD.
	/// </summary>
	public static void UpdateSuperMeter (PF_Character c) {
        if (!c.IsActivePlayer()) return;
		if (c.IsHype) {
			instance.playerHuds[c.TeamSlot].superMeterFill.color = instance.superActiveColor;
			instance.playerHuds[c.TeamSlot].superMeterFill.fillAmount = c.SuperTimerNorm();
			// The superReady array may be empty; when it has entries they are indexed by team
			// slot.
			if (instance.superReady.Length > 0) {
				instance.superReady[c.TeamSlot].SetActive(false);
			}
		} else {
            // Read before the fill is overwritten, so the ready branch can tell whether the meter
            // has just become full.
            float lastFullness = instance.playerHuds[c.TeamSlot].superMeterFill.fillAmount;
			instance.playerHuds[c.TeamSlot].superMeterFill.fillAmount = c.SuperMeter;
			if (!c.SuperReady) {
				instance.playerHuds[c.TeamSlot].superMeterFill.color = instance.superDefaultColor;
				instance.EnableHypeReady(c.TeamSlot, false);
				if (instance.superReady.Length > 0) {
					instance.superReady[c.TeamSlot].SetActive(false);
				}
			} else {
                // The sound plays only on the transition. For example, a previous fill of 0.8
                // followed by ready plays it once; the next call sees 1 and stays silent.
                if (lastFullness < 1f) {
                    AudioManager.PlayOneShot2D(PF_SoundBank.instance.superMeterFull);
                }

				instance.playerHuds[c.TeamSlot].superMeterFill.color = instance.superFullColor;
				instance.EnableHypeReady(c.TeamSlot);
				if (instance.superReady.Length > 0) {
					instance.superReady[c.TeamSlot].SetActive(true);
				}
			}
		}
	}

    public void EnableHypeReady(int characterSlot, bool enable = true) {
        playerHuds[characterSlot].SetHypeReady(enable);
    }

	/// <summary>
	/// Reuses the countdown label to show the localized word for round followed by the number.
	/// </summary>
	public static void UpdateRoundLabel (int roundNumber) {
		instance.countdownTimerLabel.gameObject.SetActive(true);
		instance.countdownTimerLabel.text = I2.Loc.LocalizationManager.GetTranslation("ROUND") + " " + roundNumber;
    }

	/// <summary>
	/// Rounds up and shows one less than the result. For example, 3.2 becomes 4 and shows "3", 0.5
	/// becomes 1 and shows the crash text, and 0 or less hides the label. Sound and animation fire
	/// only when the text changes, so calling this every frame ticks once per second.
	/// </summary>
	public static void UpdateCountdown (float time) {
		string lastText = instance.countdownTimerLabel.text;
		int timeInt = Mathf.CeilToInt(time);
		if (timeInt > 1) {		//Countdown
            instance.countdownTimerLabel.gameObject.SetActive(true);
            instance.countdownTimerLabel.text = (timeInt - 1).ToString();
            if (instance.countdownTimerLabel.text != lastText) {
                AudioManager.PlayOneShot2D(PF_SoundBank.instance.timerCountDown);
                instance.countDownAnimation.Play();
            }
        } else if (timeInt == 1) {	//CRASH!
			instance.countdownTimerLabel.text = I2.Loc.LocalizationManager.GetTranslation("GENERAL_CRASH") + "!!";
			if (instance.countdownTimerLabel.text != lastText) {
                Debug.Log("Play start round sound");
                AudioManager.PlayOneShot2D(PF_SoundBank.instance.roundStart);
				instance.countDownAnimation.Play();
			} 
		} else {
			instance.countdownTimerLabel.gameObject.SetActive(false);
		}
	}

	public static void ShowMessage (string message) {
		instance.messageLabel.text = message;
		instance.messageLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Restarts every DOTween animation under the message so it replays from the beginning each
	/// time sudden death is shown.
	/// </summary>
	public static void ShowSuddenDeath () {
		instance.suddenDeathMessage.SetActive(true);
		DOTweenAnimation[] anims = instance.suddenDeathMessage.GetComponentsInChildren<DOTweenAnimation>();
		foreach (DOTweenAnimation a in anims) {
			a.DORestart(false);
		}
	}

	/// <summary>
	/// Resets all HUDs first. HUDs whose index has no player (past the array end or a null entry)
	/// are then hidden, and the rest are set up with that team's characters.
	/// </summary>
	public static void Reset () {
		for (int i = 0; i < instance.playerHuds.Length; i++) {
			instance.playerHuds[i].Reset();
		}
        for (int i = 0; i < instance.playerHuds.Length; i++) {
            if (i >= PF_GameplayManager.Players.Length || PF_GameplayManager.Players[i] == null) {
                instance.playerHuds[i].gameObject.SetActive(false);
            } else {
                instance.playerHuds[i].Setup(PF_GameplayManager.Teams[i].Characters);
            }
        }
        PrepareGame();
		ShowPause(false);
	}

	/// <summary>
	/// Only sets the localized level title.
	/// </summary>
	public static void PrepareGame () {
        instance.levelTitle.text = I2.Loc.LocalizationManager.GetTranslation("GENERAL_LEVEL");
    }

    /// <summary>
    /// Clears the round UI, turns off hype lines and warnings for slots 0 and 1, and hands input to
    /// menus. It then waits for the game-over or round delay before showing the matching options.
    /// </summary>
    public static void ShowEndGame(string result, Color textColor, PF_StatsManager.StatKey[] gameStats, PF_StatsManager.StatKey[] playerStats, bool gameOver) {
		instance.endGameMenu.gameObject.SetActive(false);
		instance.endGameMenu.NewGame = false;
        instance.endGameResultLabel.gameObject.SetActive(true);
		instance.endGameResultLabel.text = result;
        instance.endGameResultLabel.color = textColor;
		instance.endGameLabelAnimation.Play();
		instance.playAgainLabel.text = I2.Loc.LocalizationManager.GetTranslation("NEXT_ROUND");
		instance.endGameMenu.exitGameOption.SetActive(false);
		instance.messageLabel.gameObject.SetActive(false);
		PF_Playfield.EnableHypeLines(0, false);
		PF_Playfield.EnableHypeLines(1, false);
		EnableWarning(0, false);
		EnableWarning(1, false);
        PF_InputManager.EnableMenuInputAll();
        if (gameOver) {
            instance.StartCoroutine(instance.ShowEndGameDelay(gameStats, playerStats));
        } else {
            instance.StartCoroutine(instance.ShowEndRoundDelay());
        }
    }

    System.Collections.IEnumerator ShowEndRoundDelay() {
        yield return new WaitForSecondsRealtime(END_ROUND_DELAY);
        ShowEndRoundOptions();
    }

    /// <summary>
    /// With a human player it opens the end menu. With none (attract mode), it returns to the main
    /// menu once more than 60 seconds have passed since the time stored under "AttractModeTime",
    /// and otherwise starts another demo. The cast needs that key to hold a DateTime.
    /// </summary>
    void ShowEndRoundOptions() {
		if (PF_GameplayManager.instance.NumHumanPlayers > 0) {
            instance.endGameMenu.Enter();
		} else if ((DateTime.Now - (DateTime)GameManager.TransferData["AttractModeTime"]).TotalSeconds > 60) {
			GameManager.LoadLevel("PF_MainMenu", false);
		} else {
			GameManager.StartDemo(false);
		}
	}

	System.Collections.IEnumerator ShowEndGameDelay(PF_StatsManager.StatKey[] gameStats, PF_StatsManager.StatKey[] playerStats) {
		yield return new WaitForSecondsRealtime(END_GAME_DELAY);
		ShowEndGameOptions(gameStats, playerStats);
	}

	/// <summary>
	/// Hides the result label before the stats screen takes over.
	/// </summary>
	void ShowEndGameOptions(PF_StatsManager.StatKey[] gameStats, PF_StatsManager.StatKey[] playerStats) {
        instance.endGameResultLabel.gameObject.SetActive(false);
        PF_EndGameStatsUI.Show(gameStats, playerStats);
	}

    public static void ShowXPDisplay(int level, int xp, int totalXP, int xpNeededForLevel) {
        PF_XPUI.Display(level, xp, totalXP, xpNeededForLevel);
    }

    /// <summary>
    /// Does nothing when no pause menu is assigned.
    /// </summary>
    public static void ShowPause (bool show) {
		if (instance.pauseMenu == null) return;
		if (show) {
			instance.pauseMenu.Enter();
		} else {
			instance.pauseMenu.Exit();
		}
	}

	public static void ShowWinQuote (string quote, GameObject character) {
		instance.StartCoroutine(instance.WinQuoteCoroutine(quote, character));
	}

	/// <summary>
	/// The winner's team slot picks the quote object and the winner tape. The other of slots 0 and
	/// 1 gets the loser tape, so only two teams are handled.
	/// </summary>
	IEnumerator WinQuoteCoroutine (string quote, GameObject character) {
		yield return new WaitForSeconds(winQuoteDelay);
		int slot = character.GetComponent<PF_Character>().Team.TeamSlot;
		instance.endGameQuotes[slot].SetActive(true);
		instance.endGameQuotes[slot].GetComponentInChildren<Text>().text = quote;
		EnableWinnerTape(slot);
		if (slot == 0) {
			EnableLoserTape(1);
		} else {
			EnableLoserTape(0);
		}
        instance.anim.Play("UIShowWinQuote");
        AudioManager.PlayOneShot2D(PF_SoundBank.instance.uiSlide);
    }
		
	public static void ShowLevel (bool s) {
		instance.levelObject.SetActive(s);
	}

	/// <summary>
	/// Restarts in the current scene: it hides end-of-match UI, returns the top bar to its anchored
	/// origin and re-prepares gameplay. ReloadLevel instead loads the scene again.
	/// </summary>
	public void ResetLevel () {
		endGameMenu.gameObject.SetActive(false);
        endGameResultLabel.gameObject.SetActive(false);
		foreach (GameObject quote in endGameQuotes) {
			quote.SetActive(false);
		}
        topBar.anchoredPosition = Vector2.zero;
        PrepareGame();
        PF_GameplayManager.PrepareGameplay();
    }

	public void ReloadLevel () {
		endGameMenu.gameObject.SetActive(false);
        endGameResultLabel.gameObject.SetActive(false);
        GameManager.LoadLevel(PF_GameplayManager.SceneName, false);
    }

	public static void RoundWon (int player) {
        instance.playerHuds[player].FillNextRoundMarker();
    }

	public static void ShowRoundMarkers (int number) {
		for (int i = 0; i < instance.playerHuds.Length; i++) {
			instance.playerHuds[i].ShowRoundMarkers(number);
		}
	}

	public static void UpdateLevelLabel (string level) {
		instance.levelLabel.text = level;
	}
    public static void UpdateLevelLabel (int level) {
        instance.levelLabel.text = level.ToString();
    }

    public static void UpdateLevelFill (float fill) {
		instance.levelFillSprite.fillAmount = fill;
	}

	/// <summary>
	/// Counting down rounds up (4.3 shows 5) and counting up rounds down (4.7 shows 4). When a
	/// countdown value changes to 5 or less the label punches and ticks, and at 0 it plays the
	/// round-start sound instead.
	/// </summary>
	public static void UpdateTime (float time, bool countDown = true, bool bounceScale = false) {
        string lastText = instance.roundTimeLabel.text;
        int timeInt = 0;
		//Check for countdown or count up
		if (countDown) {
			timeInt = Mathf.CeilToInt(time);		//Round up to display seconds remaining
		} else {
			timeInt = Mathf.FloorToInt(time);      //Round down to display seconds elapsed
		}
		instance.roundTimeLabel.text = timeInt.ToString();
        if (countDown && lastText != instance.roundTimeLabel.text) {
            if (timeInt <= 5) {
                instance.roundTimeLabel.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 1, 0);
                if (timeInt == 0) {
                    AudioManager.PlayOneShot2D(PF_SoundBank.instance.roundStart);
                } else {
                    AudioManager.PlayOneShot2D(PF_SoundBank.instance.timerCountDown);
                }
            }
        } else if (bounceScale) {
            instance.roundTimeLabel.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 1, 0);
        }
	}

	/// <summary>
	/// Shakes the camera, then plays the sweep for the side that was hit. Slot 1 uses normal scale
	/// and the right sweep; any other slot mirrors the sweep on x and plays the left animation.
	/// </summary>
	public static void TakeHitEffect (int characterSlot) {
		PF_CameraController.instance.ShakePosition(instance.cameraHitShake, instance.cameraHitShakeDuration);
		instance.hitSweep.gameObject.SetActive(true);
		if (characterSlot == 1) {
			instance.hitSweep.localScale = Vector3.one;
			instance.hitSweepAnimation.Play("HitSweepRight");
		} else {
			instance.hitSweep.localScale = new Vector3(-1, 1, 1);
			instance.hitSweepAnimation.Play("HitSweepLeft");
		}
	}

	/// <summary>
	/// Points the team's name, hype meter and super meter at the newly active character.
	/// </summary>
	public static void SwitchNamesForTeam (int team, int activePlayer) {
		instance.playerHuds[team].playerNames.SwitchToName(activePlayer);
        instance.playerHuds[team].SetHypeMeter(PF_GameplayManager.Teams[team].Characters[activePlayer]);
        UpdateSuperMeter(PF_GameplayManager.Teams[team].Characters[activePlayer]);
    }

	public static void IntroCameraMotion () {
		Debug.Log("Intro Camera Motion");
		PF_CameraController.instance.MoveCameraFrom(instance.cameraTransitionStart.position, 3f, 0.5f);
	}

	public static void EnableWarning (int index, bool enable) {
		PF_Playfield.EnableWarning(index, enable);
	}

	public static void EnableWinnerTape (int index) {
		PF_Playfield.EnableWinnerTape(index);
	}

	public static void EnableLoserTape (int index) {
		PF_Playfield.EnableLoserTape(index);
	}

	public static void EnableSecondWindBanner (int index) {
		PF_Playfield.EnableSecondWindBanner(index);
	}

	public static void UpdateSecondWindFill (int index, float amount) {
		PF_Playfield.UpdateSecondWindFill(index, amount);
	}

	/// <summary>
	/// Casts the mode to PF_GameModeStandard, so this needs that mode. The playfield animation is
	/// told whether more than one hit is needed to win.
	/// </summary>
	public static void SuddenDeath () {
		ShowSuddenDeath();
		AudioManager.PlayOneShot2D(PF_SoundBank.instance.suddenDeath);
		PF_Playfield.SuddenDeathAnimation(((PF_GameModeStandard)PF_GameplayManager.Mode).HitsToWin != 1);
	}

    /// <summary>
    /// These overloads forward to the popup group on the HUD for the given player slot.
    /// </summary>
    public static void AddPopup(int playerSlot, string text) {
        instance.playerHuds[playerSlot].popupGroup.AddPopup(text);
    }

    public static void AddPopup(int playerSlot, PF_PopupGroup.PopupEvents e) {
        instance.playerHuds[playerSlot].popupGroup.AddPopup(e);
    }
    public static void AddPopup(int playerSlot, PF_PopupGroup.PopupEvents e, string appendText) {
        instance.playerHuds[playerSlot].popupGroup.AddPopup(e, appendText);
    }

    public static void AddPopup(int playerSlot, PF_PopupGroup.PopupEvents e, int amount) {
        instance.playerHuds[playerSlot].popupGroup.AddPopup(e, amount);
    }
}
