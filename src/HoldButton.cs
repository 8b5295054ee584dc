using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

/// <summary>
/// An on-screen button worked by holding: once any of its players has held actionName for
/// delayTime seconds, message is sent to target. It fires once per hold, and letting go starts
/// the timer again. Timer counts down from delayTime; the fill image shows how far the hold has
/// got.
/// </summary>
public class HoldButton : MonoBehaviour
{
    public string actionName = "Back";
    public float delayTime = 1.0f;
    public GameObject target;
    public string message;
    public Image fillImage;

    List<Player> players = new List<Player>();
    float timer;
    bool fired;

    public float Timer
    {
        get { return timer; }
        set { timer = value; }
    }

    void Awake()
    {
        timer = delayTime;
    }

    void OnEnable()
    {
        timer = delayTime;
        fired = false;
    }

    public void AddPlayer(Player p)
    {
        if (!players.Contains(p))
        {
            players.Add(p);
        }
    }

    public void RemovePlayer(Player p)
    {
        players.Remove(p);
    }

    /// <summary>
    /// Every player may hold the button.
    /// </summary>
    public void EnableAllPlayers()
    {
        players.Clear();
        players.AddRange(ReInput.players.GetPlayers());
    }

    void Update()
    {
        bool held = false;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].GetButton(actionName))
            {
                held = true;
                break;
            }
        }

        if (!held)
        {
            timer = delayTime;
            fired = false;
        }
        else if (!fired)
        {
            // Real time, so the hold works with the game paused too.
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0)
            {
                timer = 0;
                fired = true;
                target.SendMessage(message);
            }
        }

        if (fillImage != null)
        {
            fillImage.fillAmount = delayTime > 0 ? 1f - timer / delayTime : 1f;
        }
    }
}
