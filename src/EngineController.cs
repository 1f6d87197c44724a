using UnityEngine;

/// <summary>
/// Puts the motor torque on the throttle wheels and shifts gears with the engine's rpm, which it
/// takes from the fastest throttle wheel through the gear and final drive ratios.
/// </summary>
public class EngineController : MonoBehaviour
{
    public WheelCollider[] throttleWheels;
    public float maxTorque = 300;

    public float[] GearRatios = { 3.6f, 2.1f, 1.4f, 1.0f, 0.8f };
    public float FinalDriveRatio = 3.4f;
    public float MaxRPM = 6500;
    public float ShiftUpRPM = 5500;
    public float ShiftDownRPM = 2500;

    /// <summary>
    /// Scales the torque: 1 is a sound engine, 0 a dead one.
    /// </summary>
    public float EngineHealth = 1f;

    private float _throttle;

    public bool Reverse { get; private set; }

    /// <summary>
    /// Zero-based.
    /// </summary>
    public int CurrentGear { get; private set; }

    public void setThrottle(float throttle)
    {
        _throttle = throttle;
    }

    public void setReverse(bool reverse)
    {
        Reverse = reverse;
    }

    private float GetEngineRPM()
    {
        float wheelRpm = 0;
        foreach (WheelCollider wheel in throttleWheels)
        {
            wheelRpm = Mathf.Max(wheelRpm, Mathf.Abs(wheel.rpm));
        }
        return wheelRpm * GearRatios[CurrentGear] * FinalDriveRatio;
    }

    /// <summary>
    /// The engine's rpm as a fraction of MaxRPM, 0..1.
    /// </summary>
    public float CalcRPMValue()
    {
        return Mathf.Clamp(GetEngineRPM() / MaxRPM, 0f, 1f);
    }

    void FixedUpdate()
    {
        float rpm = GetEngineRPM();
        if (Reverse)
        {
            CurrentGear = 0;
        }
        else if (rpm > ShiftUpRPM && CurrentGear < GearRatios.Length - 1)
        {
            CurrentGear++;
        }
        else if (rpm < ShiftDownRPM && CurrentGear > 0)
        {
            CurrentGear--;
        }

        float torque = maxTorque * _throttle * EngineHealth * (Reverse ? -1 : 1);
        foreach (WheelCollider wheel in throttleWheels)
        {
            wheel.motorTorque = torque;
        }
    }
}
