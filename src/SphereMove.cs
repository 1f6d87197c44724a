/*
 * Drives a car from input each physics step: the Horizontal axis steers, and the ThrottleDown and
 * BreakDown flags choose between forward throttle, reverse throttle and brakes by the sign of
 * ControlWheel's rpm. Throttle and brake torque are cleared at the start of every step, so neither
 * carries over unless a held flag sets it again.
 */
using UnityEngine;
using System;
using UnitySampleAssets.CrossPlatformInput;

public class SphereMove : MonoBehaviour
{
    void Start()
    {
        Debug.Log("Curr level = " + MApplication.CurrentLevel);
        _center = transform.position;
    }



    public SteerWheelController SteerWheelController;

    public BrakesController BrakesController;

    public EngineController Engine;

    public WheelCollider ControlWheel;

    public bool MoveUp { get; set; }
    public bool MoveDown { get; set; }

    public bool ThrottleDown { get; set; }
    public bool BreakDown { get; set; }

    public float BrakeTorque = 0;


    private Vector3 _center;
    private float _angle;
    private Vector3 _dir;

    private float _a = 5f;
    private float _b = 3f;

    public float Smooth = 1f;

    public float Speed = 1f;

    void FixedUpdate()
    {

        float horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        float vertical = CrossPlatformInputManager.GetAxis("Vertical");

        // A dead zone of 0.05 centres the wheel for small stick values.
        if (Math.Abs(horizontal) > 0.05)
        {
            SteerWheelController.SteerAngle(horizontal);
        }
        else
        {
            SteerWheelController.SteerAngle(0);
        }

        Engine.setThrottle(0);

        BrakesController.SetBrakeTorque(0);

        int inverse = 1;

        string status = "Status: ";

        if (BreakDown)
        {
            status += "BrakesDown ";
            // At or below zero rpm, that is stopped or rolling back, the brake key becomes reverse
            // throttle.
            if (ControlWheel.rpm * inverse <= 0)
            {
                status += "ReverseThrottleON ";
                Engine.setReverse(true);
                Engine.setThrottle(1);
            }
            else
            {
                status += "BrakesON ";
                BrakesController.SetBrakeTorque(BrakeTorque);
            }
        }
        else
        {
            status += "BrakesUp ";
            if (ControlWheel.rpm * inverse <= 0)
            {
                status += "ReverseThrottleOFF ";
                Engine.setThrottle(0);
            }
            else
            {
                status += "BrakesOFF ";
                BrakesController.SetBrakeTorque(0);
            }
        }



        if (ThrottleDown)
        {
            status += "ThrottleDown ";
            // The throttle block runs after the brake block, so with both held at rpm 0 forward
            // wins: reverse is switched off and throttle stays 1.
            if (ControlWheel.rpm * inverse >= 0)
            {
                status += "ForwardThrottleON ";
                Engine.setReverse(false);
                // With both held while rolling forward, brake torque and full forward throttle
                // apply together.
                Engine.setThrottle(1);
            }
            else
            {
                // While rolling backwards, the throttle key brakes instead of driving.
                status += "BrakesON ";
                BrakesController.SetBrakeTorque(BrakeTorque);
            }
        }
        else
        {
            status += "ThrottleUp ";
            if (ControlWheel.rpm * inverse > 0)
            {
                status += "ForwardThrottleOFF ";
                Engine.setThrottle(0);
            }
            else
            {
                status += "BrakesOFF ";
                BrakesController.SetBrakeTorque(0);
            }
        }
    }

    void Throttle()
    {
    }
    void Brake()
    {
        BrakesController.SetBrakeTorque(BrakeTorque);

    }
}
