/*
 * Animates turning a score into money. After AnimateScore sets both figures, Update waits about
 * two seconds, then moves the score into the money label over AddScoreVisibleTime seconds until
 * the whole score is added. Unscaled time keeps this running when Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreToMoneyController : MonoBehaviour
{

  public Text ScoreText;
  public Text MoneyText;
  public float AddScoreVisibleTime;

  private int _score;
  private int _initialMoney;

  private int _currentScore;
  private int _currentMoney;

  private bool _animateScore = false;
  /// <summary>
  /// This delay is counted down once only, so a second AnimateScore call starts converting without
  /// it.
  /// </summary>
  private float _timeToStart = 2.0f;

  private float _step = 0.0f;

  void Awake()
  {
    _currentMoney = GameProfile.Money;
  }

  public void AnimateScore(int score, int money)
  {
    _step = 0.0f;
    _score = score;

    _currentScore = score;

    _initialMoney = money;
    _currentMoney = money;

    _animateScore = true;
    UpdateLabels();
  }

  void Update()
  {
    if (!_animateScore)
    {
      return;
    }

    if (_timeToStart >= 0.0f)
    {
      _timeToStart -= Time.unscaledDeltaTime;
    }
    else
    {
      if (_currentMoney < _initialMoney + _score)
      {
        _step += Time.unscaledDeltaTime / AddScoreVisibleTime;

        _currentMoney = (int)Mathf.Round(_initialMoney + _score * _step);
        // Example: score 100, initial money 50 and step 0.3 give money 80 and score 70.
        _currentScore = _score - (_currentMoney - _initialMoney);

        UpdateLabels();
      }
      else
      {
        _currentMoney = _initialMoney + _score;
        _currentScore = 0;

        _animateScore = false;
        UpdateLabels();
      }
    }
  }

  private void UpdateLabels()
  {
    ScoreText.text = _currentScore.ToString("F0");
    MoneyText.text = "$" + _currentMoney.ToString("N0");
  }
}
