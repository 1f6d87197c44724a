/*
 * Turns a needle between minAngle and maxAngle each physics step. It uses wheel speed, or the
 * engine's RPM value instead when an engine is set, adds a small random shake and eases toward the
 * target.
 */
using UnityEngine;

public class VelocityMeter : MonoBehaviour {
  public GameObject meterArrow;
  public float minAngle;
  public float maxAngle;
  private float _valuePerDegree;
  public float MaxVelocity;
  public WheelCollider wheel;
  public EngineController engine;
  private float _angle;
  public float smooth = 1.0f;

  // Use this for initialization
  void Start () {
    _valuePerDegree = (maxAngle - minAngle) / MaxVelocity;
  }
  
  void FixedUpdate () {
    if (meterArrow == null)
    {
      return;
    }
    
    _angle = minAngle;
    if (wheel != null)
    {
      // rpm times circumference times 60 times 0.001 gives km/h when the radius is in metres,
      // scaled by the wheel's world height scale.
      float value = wheel.rpm * wheel.radius * 2 * 3.14f * 60 * 0.001f * wheel.transform.lossyScale.y;
      value = Mathf.Abs(value);
      _angle = value * _valuePerDegree + minAngle;
    }

    if (engine != null)
    {
      float value = Mathf.Abs(engine.CalcRPMValue());
      _angle = value * (maxAngle - minAngle) + minAngle;
    }

    _angle = Mathf.Min(_angle, maxAngle) + Random.Range(-3.0f, 3.0f); //аля сейчас вибрация
    meterArrow.transform.rotation = Quaternion.Lerp(meterArrow.transform.rotation, Quaternion.Euler(0, 0, -_angle), Time.deltaTime * smooth);
  }
}
