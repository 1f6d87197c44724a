/*
 * Play tests for the AI car brain. Each test loads the Game scene and waits with Play.Seconds. It
 * then moves objects or sends host messages, and checks the brain's animator state, its
 * NavMeshAgent destination and its CarDriver inputs. InState and Sense are the shared helpers,
 * used to read states and to feed targets to the sensor. Together the tests cover waypoint
 * touring, target choice and dropping, the routine for a stuck car, and braking or steering for an
 * obstacle collider.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AiCarTests
{
    /// <summary>
    /// Prefixes the layer name AiBehaviorGeneral to the state name, hashes the full path with
    /// Animator.StringToHash, and compares it with the nameHash of the layer-0 state.
    /// </summary>
    private static bool InState(CarAi ai, string state)
    {
        return ai.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("AiBehaviorGeneral." + state);
    }

    /// <summary>
    /// Hands the target's collider to the sensor child as a trigger entry, through SendMessage as
    /// the host does, then waits 0.04 s so the brain can react before the caller asserts.
    /// </summary>
    private static void Sense(CarAi ai, GameObject target)
    {
        ai.GetComponentInChildren<AIPlayerSensor>().gameObject.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
        Play.Seconds(0.04f);
    }

    [Fact]
    public void AiCarToursWaypointsFromTheNearestAndWraps()
    {
        Play.Load("Game");
        Play.Seconds(0.5f);
        CarAi ai = Play.Find<CarAi>();
        List<Transform> waypoints = ai.Waypoints;
        Transform car = ai.transform.root;
        // Puts the car three quarters of the way from the origin to waypoint 3, then turns it 10
        // degrees to the left of that waypoint. Waypoint 3 is thus to the right, which the test
        // expects to give a positive steer and full throttle.
        car.position = waypoints[3].position * 0.75f;
        car.rotation = Quaternion.LookRotation(waypoints[3].position - car.position) * Quaternion.Euler(0, -10, 0);
        Play.Seconds(0.7f);
        Assert.Equal(waypoints[3].position, ai.NavMeshAgent.destination);
        Assert.True(ai.CarDriver.SteerInput > 0);
        Assert.Equal(1f, ai.CarDriver.ThrottleInput);

        // Sets the car on each waypoint from 3 onward; the expected next destination is the
        // following waypoint, and the modulo wraps the last one back to waypoint 0. For example,
        // with 5 waypoints, standing on waypoint 4 expects waypoint 0.
        for (int i = 3; i < waypoints.Count; i++)
        {
            car.position = waypoints[i].position;
            Play.Seconds(0.04f);
            Assert.Equal(waypoints[(i + 1) % waypoints.Count].position, ai.NavMeshAgent.destination);
        }
    }

    [Fact]
    public void SensorTakesTheTargetWithLowerPriorityAndSkipsDeadOrStrongerOnes()
    {
        Play.Reset(2);
        EngineLoop.Load("Game");
        Play.Seconds(1.2f);
        GameObject player = Play.Find<GameController>().Player;
        CarAi[] ais = Object.FindObjectsOfType<CarAi>();

        // Sensing the player first enters PlayerSmash and heads for the player's current position.
        Sense(ais[0], player);
        Assert.True(InState(ais[0], "PlayerSmash"));
        Assert.Equal(player.transform.position, ais[0].NavMeshAgent.destination);

        // A second AI car becomes a candidate: at priority 2 it is passed over and the destination
        // stays on the player, but at priority 0 it takes over.
        GameObject rival = ais[1].transform.root.gameObject;
        rival.AddComponent<AiTarget>().Priority = 2;
        Sense(ais[0], rival);
        Assert.Equal(player.transform.position, ais[0].NavMeshAgent.destination);
        rival.GetComponent<AiTarget>().Priority = 0;
        Sense(ais[0], rival);
        Assert.Equal(rival.transform.position, ais[0].NavMeshAgent.destination);
        // One near check a second, though the target changed.
        rival.transform.position = ais[0].transform.position;
        // A full second lets that check run; the rival now sits on the AI car, so TargetIsClose is
        // expected to read 1.
        Play.Seconds(1);
        Assert.Equal(1, ais[0].GetComponent<Animator>().GetInteger("TargetIsClose"));

        // The rival, after 85 damage, senses the player, and the test expects it to leave
        // PlayerIsNear off. The player is then the stronger car.
        rival.GetComponent<CarHealth>().ApplyDamage(85);
        Sense(ais[1], player);
        Assert.False(ais[1].GetComponent<Animator>().GetBool("PlayerIsNear"));

        // After 100 damage to the player, a third car's sensor also ignores it. The scene must
        // therefore hold at least three CarAi.
        player.GetComponent<CarHealth>().ApplyDamage(100);
        Sense(ais[2], player);
        Assert.False(ais[2].GetComponent<Animator>().GetBool("PlayerIsNear"));
    }

    [Fact]
    public void TargetIsDroppedWhenFarDeadOrStrongerThanAWeakCar()
    {
        Play.Load("Game");
        Play.Seconds(1.2f);
        GameObject player = Play.Find<GameController>().Player;
        CarAi[] ais = Object.FindObjectsOfType<CarAi>();

        Sense(ais[0], player);
        // Moving the chased player 250 units away is expected to send the brain back to
        // WaypointTour within one short wait.
        player.transform.position += new Vector3(250, 0, 0);
        Play.Seconds(0.04f);
        Assert.True(InState(ais[0], "WaypointTour"));

        player.transform.position -= new Vector3(250, 0, 0);
        Sense(ais[0], player);
        Assert.True(InState(ais[0], "PlayerSmash"));
        // Damage of 85 to the chasing car itself also ends the chase.
        ais[0].transform.root.GetComponent<CarHealth>().ApplyDamage(85);
        Play.Seconds(0.04f);
        Assert.True(InState(ais[0], "WaypointTour"));

        Sense(ais[1], player);
        // A player that has taken 100 damage is dropped by a car already chasing it.
        player.GetComponent<CarHealth>().ApplyDamage(100);
        Play.Seconds(0.04f);
        Assert.True(InState(ais[1], "WaypointTour"));
    }

    [Fact]
    public void StuckAiCarBacksUpWithOppositeSteerThenDrivesOnAndTours()
    {
        Play.Load("Game");
        Play.Seconds(1.1f);
        CarAi ai = Play.Find<CarAi>();
        CarDriver driver = ai.CarDriver;
        // Steps single frames, at most 300, until the brain reaches the Stack state on its own
        // after the scene starts.
        for (int i = 0; i < 300 && !InState(ai, "Stack"); i++)
        {
            EngineLoop.Frame();
        }
        // While backing up, the test expects full brake, no throttle, full steer to one side, the
        // engine in reverse and negative motor torque on the first throttle wheel.
        Play.Seconds(0.1f);
        Assert.Equal(1f, driver.BrakesInput);
        Assert.Equal(0f, driver.ThrottleInput);
        Assert.Equal(1f, Mathf.Abs(driver.SteerInput));
        Assert.True(driver.Engine.Reverse);
        Assert.True(driver.Engine.throttleWheels[0].motorTorque < 0);
        // The backing steer is kept so that the drive-on phase can be checked for the opposite
        // full steer.
        float backSteer = driver.SteerInput;

        // After one StackThrottleTime the brake is released, the throttle is full and the steer is
        // reversed; after a second StackThrottleTime the car is back to touring.
        Play.Seconds(ai.StackThrottleTime);
        Assert.Equal(0f, driver.BrakesInput);
        Assert.Equal(1f, driver.ThrottleInput);
        Assert.Equal(-backSteer, driver.SteerInput);
        Play.Seconds(ai.StackThrottleTime);
        Assert.True(InState(ai, "WaypointTour"));
    }

    [Fact]
    public void ObstacleAheadBrakesSideObstacleSteersAwayAndCarsAreNoObstacles()
    {
        Play.Load("Game");
        Play.Seconds(1.2f);
        CarAi ai = Play.Find<CarAi>();
        Transform car = ai.transform.root;
        // Moving forward at 10 with a sphere of radius 1 six units ahead is expected to brake and
        // cut the throttle.
        car.GetComponent<Rigidbody>().velocity = car.forward * 10;
        GameObject wall = new GameObject("Wall");
        Collider wallCollider = wall.AddComponent<Collider>();
        wallCollider.radius = 1;
        wall.transform.position = car.position + car.forward * 6;
        Play.Seconds(0.04f);
        Assert.True(ai.CarDriver.BrakesInput > 0);
        Assert.Equal(0f, ai.CarDriver.ThrottleInput);

        // The same sphere on the active car layer no longer brakes the car.
        wall.layer = Scenes.ActiveCarLayer;
        Play.Seconds(0.04f);
        Assert.Equal(0f, ai.CarDriver.BrakesInput);

        // The waypoint lies to the left, and so does the obstacle: the car steers right.
        car.rotation = Quaternion.LookRotation(ai.NavMeshAgent.destination - car.position) * Quaternion.Euler(0, 30, 0);
        // Back on layer 0 with radius 0.5, the wall sits 5 units out and 8.5 degrees left of the
        // heading. A straight-ahead ray passes about 0.74 from its center, outside the 0.5 radius.
        wall.layer = 0;
        wallCollider.radius = 0.5f;
        wall.transform.position = car.position + Quaternion.Euler(0, -8.5f, 0) * car.forward * 5;
        Play.Seconds(0.04f);
        Assert.True(ai.CarDriver.SteerInput > 0);
    }
}
