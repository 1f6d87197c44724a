/*
 * Puts the same brake torque on every wheel in Wheels.
 */
using UnityEngine;

public class BrakesController : MonoBehaviour
{
    public WheelCollider[] Wheels;

    public void SetBrakeTorque(float torque)
    {
        foreach (WheelCollider wheel in Wheels)
        {
            wheel.brakeTorque = torque;
        }
    }
}
