/*
 * Writes time, score and progress into the round's UI, and opens the lose or complete panel at the
 * end.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGame : MonoBehaviour
{
    public Text TimeText;
    public Slider ProgressSlider;
    public Text ScoreText;
    public GameObject LoosePanel;
    public GameObject CompletePanel;
    public WinnerStarsController WinnerStars;

    public void SetTime(DateTime time)
    {
        // mm:ss shows minutes and seconds, so 75 s past midnight reads 01:15.
        TimeText.text = time.ToString("mm:ss");
    }

    public void SetProgress(float progress)
    {
        ProgressSlider.value = progress;
    }

    public void SetScore(int score)
    {
        ScoreText.text = score.ToString();
    }

    /// <summary>
    /// Both end screens pause the game.
    /// </summary>
    public void Loose()
    {
        LoosePanel.SetActive(true);
        Time.timeScale = 0;
    }

    public void Complete(bool win, int stars)
    {
        CompletePanel.SetActive(true);
        // A loss always shows 0 stars: Complete(false, 3) sets none.
        WinnerStars.SetStars(win ? stars : 0);
        Time.timeScale = 0;
    }
}
