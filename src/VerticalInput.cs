/*
 * Feeds a virtual vertical axis from throttle and brake flags. Each physics step picks a target of
 * 1, -1 or 0, with brake winning when both are held, and each frame moves the axis value toward it
 * at 2 units per second.
 */
using UnityEngine;
using UnitySampleAssets.CrossPlatformInput;

public class VerticalInput : MonoBehaviour
{
  private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;
  public string verticalAxisName = "Vertical";
  private float _targetValue;
  private float _currentValue;

  void OnEnable()
  {
    _verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName, false);
  }

  public bool ThrottleDown { get; set; }
  public bool BreakDown { get; set; }

  void FixedUpdate()
  {
    if (ThrottleDown && BreakDown)
    {
      _targetValue = -1f;
    }
    else if (ThrottleDown && !BreakDown)
    {
      _targetValue = 1f;
    }
    else if (!ThrottleDown && BreakDown)
    {
      _targetValue = -1f;
    }
    else if (!ThrottleDown && !BreakDown)
    {
      _targetValue = 0f;
    }
  }

  void Update()
  {
    _currentValue = Mathf.MoveTowards(_currentValue, _targetValue, Time.deltaTime * 2);
    // When the target's size is below the current one, the value jumps instead of easing; e.g.
    // releasing the throttle at 0.8 drops straight to 0.
    if(Mathf.Abs(_targetValue) < Mathf.Abs(_currentValue))
    {
      _currentValue = _targetValue;
    }

    _verticalVirtualAxis.Update(_currentValue);
  }

    void OnDisable()
    {

        _verticalVirtualAxis.Remove();
    }
  
}
