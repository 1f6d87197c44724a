/*
 * Drives the player car of a freshly loaded Game scene and checks the wheel colliders, the gear
 * display and the meter needles. Each test first calls StartRound to fill the three fields. It
 * then feeds input through the on-screen pedals, the Input axes or wheel rpm set by hand, and
 * advances the loop with Play.Seconds before it asserts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnitySampleAssets.CrossPlatformInput;
using Xunit;

public class DrivingTests
{
    private GameController _game;
    private EngineController _engine;
    private SphereMove _drive;

    /// <summary>
    /// Runs 0.1 s after loading so the player exists before its components are read; the fields
    /// stay null until this is called.
    /// </summary>
    private void StartRound()
    {
        Play.Load("Game");
        Play.Seconds(0.1f);
        _game = Play.Find<GameController>();
        _engine = _game.Player.GetComponent<EngineController>();
        _drive = _game.Player.GetComponent<SphereMove>();
    }

    private static void Pedal(string name, bool down)
    {
        EventTrigger pedal = Play.Named<EventTrigger>(name);
        if (down)
        {
            pedal.OnPointerDown(new PointerEventData());
        }
        else
        {
            pedal.OnPointerUp(new PointerEventData());
        }
    }

    /// <summary>
    /// Writes one rpm to every wheel the brakes controller lists, so the code under test reads that
    /// wheel speed.
    /// </summary>
    private void SetWheelRpm(float rpm)
    {
        foreach (WheelCollider wheel in _drive.BrakesController.Wheels)
        {
            wheel.rpm = rpm;
        }
    }

    [Fact]
    public void HorizontalAxisSteersTheFrontWheels()
    {
        StartRound();
        SteerWheelController steer = _drive.SteerWheelController;
        Input.Axes["Horizontal"] = 0.5f;
        Play.Seconds(0.04f);
        // Half the axis is expected to give half the maximum angle, to three decimal places.
        Assert.Equal(0.5f * steer.MaxSteerAngle, steer.Wheels[1].steerAngle, 3);
        Input.Axes["Horizontal"] = 0.04f;
        Play.Seconds(0.04f);
        // A small input of 0.04 is expected to leave the wheel straight.
        Assert.Equal(0f, steer.Wheels[1].steerAngle);
    }

    [Fact]
    public void ThrottleDrivesBrakeStopsAndBrakeFromStandstillReverses()
    {
        StartRound();
        WheelCollider wheel = _engine.throttleWheels[1];
        Pedal("ThrottlePedal", true);
        Play.Seconds(0.06f);
        Assert.True(wheel.motorTorque > 0);
        Pedal("ThrottlePedal", false);

        // The wheels get positive rpm first so the brake pedal acts as a brake and not as reverse.
        SetWheelRpm(100);
        Pedal("BrakePedal", true);
        Play.Seconds(0.06f);
        Assert.Equal(_drive.BrakeTorque, wheel.brakeTorque);
        Assert.Equal(0f, wheel.motorTorque);

        // At standstill the held brake is expected to switch to reverse: negative motor torque, no
        // brake torque and "R" on the gear display.
        SetWheelRpm(0);
        Play.Seconds(0.06f);
        Assert.True(_engine.Reverse);
        Assert.True(wheel.motorTorque < 0);
        Assert.Equal(0f, wheel.brakeTorque);
        Assert.Equal("R", _game.GearVisulizer.OutputText.text);

        SetWheelRpm(-100);
        Play.Seconds(0.06f);
        Assert.True(wheel.motorTorque < 0);
    }

    [Fact]
    public void GearsShiftWithRpmAndADeadEngineGivesNoTorque()
    {
        StartRound();
        Play.Seconds(0.04f);
        Assert.Equal("1", _game.GearVisulizer.OutputText.text);
        SetWheelRpm(500);
        Play.Seconds(0.1f);
        Assert.Equal("2", _game.GearVisulizer.OutputText.text);
        Assert.InRange(_engine.CalcRPMValue(), 0f, 1f);
        SetWheelRpm(5000);
        Play.Seconds(0.2f);
        // Gears are shown from 1, so the top gear reads as the number of gear ratios, and the rpm
        // value is expected to cap at 1.
        Assert.Equal(_engine.GearRatios.Length.ToString(), _game.GearVisulizer.OutputText.text);
        Assert.Equal(1f, _engine.CalcRPMValue());
        SetWheelRpm(50);
        Play.Seconds(0.2f);
        Assert.Equal("1", _game.GearVisulizer.OutputText.text);

        _engine.EngineHealth = 0;
        Pedal("ThrottlePedal", true);
        Play.Seconds(0.06f);
        Assert.Equal(0f, _engine.throttleWheels[0].motorTorque);
    }

    [Fact]
    public void PedalsRampTheVerticalAxisAndLettingGoDropsIt()
    {
        StartRound();
        Pedal("ThrottlePedal", true);
        Play.Seconds(0.26f);
        // After about a quarter second of throttle the axis is expected near halfway, and at full
        // after about half a second.
        Assert.InRange(CrossPlatformInputManager.GetAxis("Vertical"), 0.4f, 0.6f);
        Play.Seconds(0.26f);
        Assert.Equal(1f, CrossPlatformInputManager.GetAxis("Vertical"));
        Pedal("BrakePedal", true);
        Play.Seconds(1.02f);
        Assert.Equal(-1f, CrossPlatformInputManager.GetAxis("Vertical"));
        Pedal("BrakePedal", false);
        Pedal("ThrottlePedal", false);
        Play.Seconds(0.02f);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Vertical"));

        // Once VerticalInput is disabled, a value set on the Input axis is expected to reach the
        // cross-platform axis unchanged.
        Input.Axes["Vertical"] = 0.3f;
        Play.Find<VerticalInput>().enabled = false;
        Assert.Equal(0.3f, CrossPlatformInputManager.GetAxis("Vertical"));
    }

    /// <summary>
    /// Angle in degrees of the needle's up vector, from world up toward +x, mapped into 0 to 360:
    /// an up of (1, 0) gives 90, and (-1, 0) gives -90 + 360 = 270.
    /// </summary>
    private static float NeedleAngle(VelocityMeter meter)
    {
        Vector3 up = meter.meterArrow.transform.up;
        return (float)(Math.Atan2(up.x, up.y) * 180 / Math.PI + 360) % 360;
    }

    [Fact]
    public void NeedlesFollowWheelSpeedAndEngineRpm()
    {
        StartRound();
        SetWheelRpm(300);
        Play.Seconds(2);
        WheelCollider wheel = _game.VelocityMeter.wheel;
        // Wheel rpm to km/h: revolutions per minute times circumference 2πr, times 60 for an hour,
        // times 0.001 for kilometres; with radius 0.5, 300 × 3.14 × 60 × 0.001 ≈ 56.5.
        float kmh = 300 * wheel.radius * 2 * 3.14f * 60 * 0.001f;
        VelocityMeter speed = _game.VelocityMeter;
        Assert.InRange(NeedleAngle(speed), kmh * speed.maxAngle / speed.MaxVelocity - 4, kmh * speed.maxAngle / speed.MaxVelocity + 4);
        float rpmAngle = _engine.CalcRPMValue() * _game.RpmMeter.maxAngle;
        Assert.InRange(NeedleAngle(_game.RpmMeter), rpmAngle - 4, rpmAngle + 4);

        SetWheelRpm(5000);
        Play.Seconds(2);
        Assert.InRange(NeedleAngle(speed), speed.maxAngle - 4, speed.maxAngle + 4);
    }
}
