/*
 * Pops up a "+N" label for added score. AddScore adds up the points, puts the label back at its
 * start and restarts the timer. Each physics step then counts the shown number up and slides the
 * label toward a point 100 units higher. When the timer runs out, it clears and resets everything.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameLocal : MonoBehaviour {

  public Text AddScoreText;
  public RectTransform AddScoreLabel;
  public float AddScoreVisibleTime = 3f;
  /// <summary>
  /// Positive only while the label is showing; -1 marks it idle.
  /// </summary>
  private float _lastAddTime = -1f;

  private int _currentScore = 0;
  private float _currentVisibleScore = 0f;

  private AudioSource _dzinkSound;

  //positions
  private Vector3 _moveTo;
  private Vector3 _moveFrom;

  // Use this for initialization
  void Awake () {
    _dzinkSound = AddScoreLabel.GetComponent<AudioSource>();
    _moveTo = new Vector3(AddScoreLabel.localPosition.x, AddScoreLabel.localPosition.y + 100);
    _moveFrom = new Vector3(AddScoreLabel.localPosition.x, AddScoreLabel.localPosition.y);

  }
  
  void Start () {

  }

  void FixedUpdate()
  {
    if (_lastAddTime > 0)
    {
      if (_currentVisibleScore < _currentScore)
      {
        // Each step moves three times the total divided by the visible time per second, so the
        // count reaches the total in about a third of AddScoreVisibleTime.
        _currentVisibleScore = Mathf.MoveTowards(_currentVisibleScore, _currentScore, 3f * Time.deltaTime * (_currentScore / AddScoreVisibleTime));
      }
      
      _lastAddTime -= Time.deltaTime;
      AddScoreText.text = "+" + Mathf.Round(_currentVisibleScore);

      Vector3 velocity = Vector3.zero;
      AddScoreLabel.localPosition = Vector3.SmoothDamp(AddScoreLabel.localPosition, _moveTo, ref velocity, 0.2f /*smooth transion time*/);
    }
    else
    {
      AddScoreText.text = string.Empty;
      _currentScore = 0;
      _currentVisibleScore = 0;
      _lastAddTime = -1;

      //return to initial position
      AddScoreLabel.localPosition = _moveFrom;
    }
  }

  public void AddScore(int score)
  {
    AddScoreLabel.localPosition = _moveFrom;
    _lastAddTime = AddScoreVisibleTime;
    _currentScore += score;
  }
}
