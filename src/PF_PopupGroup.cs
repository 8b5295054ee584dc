/*
 * Shows a stack of short text popups that slide horizontally toward an end point, fade during
 * their last fadeTime seconds and are destroyed when their life runs out. AddPopup instantiates
 * the prefab, places it at the spawn point or just below the newest popup if that one has not
 * moved far enough, and starts the slide; Update counts lifetimes down every frame. Popups made in
 * the same frame are staggered by multiplePopupsDelay using a counter that LateUpdate resets.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

using I2.Loc;

public class PF_PopupGroup : MonoBehaviour
{
    #region Variables
    public Transform popupSpawnPoint;
    public Transform popupEndPoint;

    public GameObject popupPrefab;

    public Vector2 popupPivot;
    public TextAlignmentOptions popupTextAlignment;

    private string[] hypeMessages;

    private List<PF_Popup> popups = new List<PF_Popup>();

    public float popupMovementSpeed = 50f;      // The pixels per second at which the popups move
    public float popupLifeTime = 2f;            // The amount of time a popup lasts on the screen
    public float multiplePopupsDelay = 0.25f;   // How much time between multple popup events
    public float fadeTime = 0.25f;              // How long a popup takes to fade out at the end of its life

    public float defaultPopupHeight = 20f;      // The default height of a popup, to avoid needing popup reference

    private int popupsAddedThisFrame;
    #endregion

    #region Methods

    private void Awake()
    {
        // Hype messages are translated once at wake and kept as strings, so a later language
        // change does not reach them.
        hypeMessages = new string[]
        {
            LocalizationManager.GetTranslation("POPUP_HYPE_01"),
            LocalizationManager.GetTranslation("POPUP_HYPE_02"),
            LocalizationManager.GetTranslation("POPUP_HYPE_03"),
            LocalizationManager.GetTranslation("POPUP_HYPE_04")
        };
    }

    // Update is called once per frame
    void Update()
    {
        // Fade out and destroy all finished popups
        for(int i = popups.Count - 1; i >= 0; i--)
        {
            // Iterating from the end lets RemoveAt run without skipping the next popup.
            popups[i].LifeTime -= Time.deltaTime;

            if(popups[i].LifeTime <= 0f)
            {
                Destroy(popups[i].gameObject);

                popups.RemoveAt(i);
            }
            else
            {
                // Alpha follows LifeTime / fadeTime clamped to 0..1: with fadeTime 0.25, a popup
                // with 0.1 s left is 40% of the way from clear to white, and one with more than
                // 0.25 s left is fully white.
                popups[i].popupText.color = Color.Lerp(Color.clear, Color.white, Mathf.Clamp01(popups[i].LifeTime / fadeTime));
            }
        }
    }

    private void LateUpdate()
    {
        // Runs after every Update, so the stagger count covers only popups added during a single
        // frame.
        popupsAddedThisFrame = 0;
    }

    public void AddPopup(PopupEvents e)
    {
        AddPopup(GetTextForEvent(e));
    }

    public void AddPopup(PopupEvents e, string appendText)
    {
        AddPopup(GetTextForEvent(e) + " " + appendText);
    }

    public void AddPopup(PopupEvents e, int amount)
    {
        AddPopup(GetTextForEvent(e) + " " + amount.ToString());
    }

    public void AddPopup(string text)
    {
        GameObject p = Instantiate(popupPrefab);
        PF_Popup popup = p.GetComponent<PF_Popup>();

        // Slightly delay the popup if multiple popups were created this frame
        float extra = multiplePopupsDelay * popupsAddedThisFrame;
        // Example: the third popup in one frame gets extra = 0.25 * 2 = 0.5, so it lives 2.5 s and
        // starts moving 0.5 s late.
        popup.Setup(text, defaultPopupHeight, popupLifeTime + extra);

        p.transform.SetParent(transform);
        p.transform.localScale = Vector3.one;

        RectTransform rectTransform = popup.GetComponent<RectTransform>();
        rectTransform.pivot = popupPivot;
        popup.popupText.alignment = popupTextAlignment;

        // Calculate whether you should pop up at the start or later
        if (popups.Count == 0 || popups[popups.Count - 1].transform.position.y >= popupSpawnPoint.position.y + popup.Height)
        {
            // Spawn at the spawn point when the list is empty or the newest popup is already at
            // least one popup height above it.
            p.transform.position = popupSpawnPoint.position;
        }
        else
        {
            // Otherwise stack one height below the newest popup so the two do not overlap.
            p.transform.localPosition = new Vector3(popupSpawnPoint.localPosition.x, popups[popups.Count - 1].transform.localPosition.y - popup.Height, 0f);
        }

        popups.Add(popup);

        // Only x changes: the popup tweens to the end point's x over 0.3 s, keeping the y it was
        // given.
        iTween.MoveTo(p, iTween.Hash("delay", extra, "time", 0.3f, "position", new Vector3(popupEndPoint.position.x, p.transform.position.y, 0f), "islocal", false));

        popupsAddedThisFrame++;
    }

    private string GetTextForEvent(PopupEvents e) {
        switch (e)
        {
            case PopupEvents.HIT_SCORED:
                return LocalizationManager.GetTranslation("POPUP_HIT");
            case PopupEvents.ATTACK_INTERRUPTED:
                return LocalizationManager.GetTranslation("POPUP_INTERRUPT");
            case PopupEvents.PARRY:
                return LocalizationManager.GetTranslation("POPUP_PARRY");
            case PopupEvents.SECOND_WIND:
                return LocalizationManager.GetTranslation("POPUP_SECOND_WIND");
            case PopupEvents.SPECIAL_ATTACK:
                return LocalizationManager.GetTranslation("POPUP_SPECIAL_ATTACK");
            case PopupEvents.WAVE_BOOST:
                return LocalizationManager.GetTranslation("POPUP_WAVE_BOOST");
            case PopupEvents.HYPE:
                // Random.Range with int bounds excludes the upper bound, so any of the hype
                // messages can be picked.
                int random = Random.Range(0, hypeMessages.Length);
                return hypeMessages[random];
            case PopupEvents.LOCKDOWN:
                return LocalizationManager.GetTranslation("LOCKDOWN");
            default:
                return "EMPTY EVENT";
        }
    }
    #endregion

    public enum PopupEvents {
        HIT_SCORED,
        PARRY,
        ATTACK_INTERRUPTED,
        SECOND_WIND,
        SPECIAL_ATTACK,
        WAVE_BOOST,
        HYPE,
        LOCKDOWN
    }
}
