using UnityEngine;

public class SteerWheelController : MonoBehaviour
{
    public WheelCollider[] Wheels;
    public float MaxSteerAngle = 30;

    /// <summary>
    /// Turns the steering wheels by value (-1..1) of MaxSteerAngle.
    /// </summary>
    public void SteerAngle(float value)
    {
        foreach (WheelCollider wheel in Wheels)
        {
            wheel.steerAngle = Mathf.Clamp(value, -1f, 1f) * MaxSteerAngle;
        }
    }
}
