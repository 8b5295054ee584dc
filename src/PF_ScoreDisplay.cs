/*
 * Shows a running score fed by popups that rise from a spawn point and are added to the score when
 * they reach an end point. AddScorePopup queues each new popup below the last one, Update moves
 * the whole queue upward every frame and banks those that arrive, and AddScore punches the label
 * on each increase. It also drives a multiplier badge and a final or new-high score panel, which
 * Start hides.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PF_ScoreDisplay : MonoBehaviour {
    public TextMeshProUGUI scoreLabel;

    public float baseMovementSpeed = 50.0f;
    public float maxMovementSped = 100.0f;
    public float spacing = 5;
    public int maxQueueSize = 5;

    public GameObject scoreLabelGroup;
    public GameObject scorePopupPrefab;
    public Transform popupSpawn;
    public Transform popupEnd;
    public GameObject multiDisplayGroup;
    public TextMeshProUGUI multiTitle;
    public TextMeshProUGUI multiValueLabel;

    public Transform popupParent;

    private int displayedScore;

    private List<PF_ScorePopup> scorePopupInstances = new List<PF_ScorePopup>();

    // Score summary screen
    public GameObject newHighscoreObject;
    public TextMeshProUGUI newHighscoreLabel;
    public TextMeshProUGUI highscoreTitle;

    void Start() {
        HideHighScore();
    }

    void Update() {
        // Speed grows with the queue length: with 50 and 100 and a queue size of 5, two popups
        // move at 50 + 50 * 0.4 = 70; Mathf.Lerp clamps t, so queues beyond 5 stay at 100.
        float s = Mathf.Lerp(baseMovementSpeed, maxMovementSped, (float)scorePopupInstances.Count / maxQueueSize);
        int scoreToAdd = 0;

        if (scorePopupInstances.Count > 0) {
            // Walking backward keeps the indices of unvisited popups valid after RemoveAt.
            for (int i = scorePopupInstances.Count - 1; i >= 0; i--) {
                RectTransform rect = scorePopupInstances[i].GetComponent<RectTransform>();

                rect.localPosition += Vector3.up * s * Time.deltaTime;

                if (scorePopupInstances[i].transform.position.y >= popupEnd.position.y) {
                    GameObject removeInstance = scorePopupInstances[i].gameObject;
                    scoreToAdd += scorePopupInstances[i].ScoreValue;

                    scorePopupInstances.RemoveAt(i);
                    Destroy(removeInstance);
                }
            }
        }

        // Arrivals in one frame are summed into a single AddScore call, so the label punches once;
        // a total of zero or less is not added.
        if (scoreToAdd > 0) {
            AddScore(scoreToAdd);
        }
    }

    public void AddScore(int s) {
        displayedScore += s;
        scoreLabel.text = displayedScore.ToString();
        scoreLabel.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 1, 0.0f);
    }

    /// <summary>
    /// Unlike AddScore, sets the value without the punch animation.
    /// </summary>
    public void SetScore(int s) {
        displayedScore = s;
        scoreLabel.text = s.ToString();
    }

    public void AddScorePopup(string message, int value) {
        GameObject newScorePopupInstance = Instantiate(scorePopupPrefab, popupParent);
        PF_ScorePopup newPopup = newScorePopupInstance.GetComponent<PF_ScorePopup>();

        newPopup.Setup(message + " +" + value.ToString(), value);

        if (scorePopupInstances.Count == 0) {
            //move to spawn point
            newPopup.transform.position = popupSpawn.transform.position;
        } else {
            // Later popups stack spacing units below the newest one, so the queue keeps its order
            // as it rises.
            newPopup.transform.localPosition = scorePopupInstances[scorePopupInstances.Count - 1].transform.localPosition + Vector3.down * spacing;
        }
        scorePopupInstances.Add(newPopup);
    }

    public void ShowMulti(int value, string title = "MULTI") {
        multiDisplayGroup.SetActive(true);
        multiDisplayGroup.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 1, 1.0f);
        multiTitle.text = title;
        multiValueLabel.text = value.ToString() + "X";
    }

    public void HideScore() {
        scoreLabelGroup.SetActive(false);
        multiDisplayGroup.SetActive(false);
    }

    public void ShowHighScore(int score, bool isHighscore) {
        newHighscoreObject.SetActive(true);
        newHighscoreLabel.text = score.ToString();
        highscoreTitle.text = isHighscore ? "NEW HIGH SCORE!!" : "FINAL SCORE";
    }

    public void HideHighScore() {
        newHighscoreObject.SetActive(false);
    }
}
