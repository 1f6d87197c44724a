using UnityEngine;

/// <summary>
/// Drives a car from the AI's inputs as SphereMove drives the player's: brakes on a standing or
/// backward-rolling car reverse it.
/// </summary>
public class CarDriver : MonoBehaviour
{
    public EngineController Engine;
    public BrakesController BrakesController;
    public SteerWheelController SteerWheelController;

    public float BrakeTorque = 1500;

    public float ThrottleInput;
    public float BrakesInput;
    public float SteerInput;

    void FixedUpdate()
    {
        SteerWheelController.SteerAngle(SteerInput);
        BrakesController.SetBrakeTorque(0);
        Engine.setReverse(false);
        Engine.setThrottle(ThrottleInput);

        if (BrakesInput > 0)
        {
            if (Engine.throttleWheels[0].rpm <= 0)
            {
                Engine.setReverse(true);
                Engine.setThrottle(BrakesInput);
            }
            else
            {
                BrakesController.SetBrakeTorque(BrakeTorque * BrakesInput);
            }
        }
    }

    public float GetCurrentSpeedKMH()
    {
        return Utils.ParentWithRigid(transform).rigidbody.velocity.magnitude * 3.6f;
    }
}
