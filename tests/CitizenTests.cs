/*
 * Play tests for the walking citizen: its waypoint walk, stops for cars in its trigger, ragdolling
 * on hard hits, a key-driven kinematic toggle, and the switch-offs for visibility and distance.
 * StartRound loads the scene and stores the controller and a HumanAi in fields that every helper
 * reads, so each test calls it first. WalkFor returns the animator's MoveSpeed after a wait.
 * FaceDestination puts the citizen 10 units from its destination with a chosen turn, and Hit sends
 * a host-style collision.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CitizenTests
{
    private GameController _game;
    private HumanAi _citizen;

    private void StartRound()
    {
        Play.Load("Game");
        Play.Seconds(2.2f);
        _game = Play.Find<GameController>();
        // Raises the camera-distance cut-off, which the last test lowers to 80 and then finds
        // deactivates a citizen 90 units away.
        _game.GetComponent<CameraDistanceOptimizer>().Distance = 1000;
        _citizen = Play.Find<HumanAi>();
    }

    private float WalkFor(float seconds)
    {
        Play.Seconds(seconds);
        return _citizen.Animator.GetFloat("MoveSpeed");
    }

    /// <summary>
    /// The turn is a yaw away from facing the destination: 0 faces it head-on, and -60 faces 60
    /// degrees to its left.
    /// </summary>
    private void FaceDestination(float turn)
    {
        Vector3 destination = _citizen.GetComponentInChildren<NavMeshAgent>().destination;
        _citizen.transform.position = destination + new Vector3(10, 0, 0);
        _citizen.transform.rotation = Quaternion.LookRotation(destination - _citizen.transform.position) * Quaternion.Euler(0, turn, 0);
    }

    [Fact]
    public void CitizenWalksTowardItsWaypointTurnsToItAndTakesAnotherOnArrival()
    {
        StartRound();
        NavMeshAgent agent = _citizen.GetComponentInChildren<NavMeshAgent>();
        // The first destination must be one of the citizen's own waypoints; Equals compares the
        // positions exactly.
        Assert.Contains(_citizen.Waypoints, delegate (Transform point) { return point.position.Equals(agent.destination); });
        FaceDestination(0);
        Assert.True(WalkFor(1) > 0.5f);

        // Turned 60 degrees off, the citizen should within a second bring the cosine between its
        // forward and the destination above 0.6, which is under about 53 degrees.
        FaceDestination(-60);
        Play.Seconds(1);
        Vector3 toDestination = (agent.destination - _citizen.transform.position).normalized;
        Assert.True(Vector3.Dot(_citizen.transform.forward, toDestination) > 0.6f);

        // Picks whichever of waypoints 0 and 1 is not the current destination, makes it the only
        // waypoint, and stands the citizen on the destination. Arrival is expected to pick that
        // waypoint next, which needs at least two waypoints.
        Transform next = _citizen.Waypoints[0].position.Equals(agent.destination) ? _citizen.Waypoints[1] : _citizen.Waypoints[0];
        _citizen.Waypoints = new List<Transform> { next };
        _citizen.transform.position = agent.destination;
        Play.Seconds(0.04f);
        Assert.Equal(next.position, agent.destination);
    }

    [Fact]
    public void CitizenStopsWhileACarStandsInItsTriggerButNotForSensors()
    {
        StartRound();
        FaceDestination(0);
        float walking = WalkFor(1);
        // A sensor collider staying in the trigger does not stop the walk: MoveSpeed is still
        // higher half a second later.
        _citizen.gameObject.SendMessage("OnTriggerStay", Play.Find<CarAi>().GetComponentInChildren<AIPlayerSensor>().GetComponent<Collider>());
        Assert.True(WalkFor(0.5f) > walking);

        // The player's collider does stop it: MoveSpeed falls below the walking value, and rises
        // again after OnTriggerExit.
        _citizen.gameObject.SendMessage("OnTriggerStay", _game.Player.GetComponent<Collider>());
        float stopping = WalkFor(1);
        Assert.True(stopping < walking);
        _citizen.gameObject.SendMessage("OnTriggerExit", _game.Player.GetComponent<Collider>());
        Assert.True(WalkFor(0.5f) > stopping);
    }

    private void Hit(RagdollController citizen, GameObject by, Vector3 velocity)
    {
        // The collision carries by's collider and the given relative velocity, with its contact at
        // the citizen's position and its normal along the velocity.
        citizen.gameObject.SendMessage("OnCollisionEnter", new Collision(by.GetComponent<Collider>(), velocity, citizen.transform.position, velocity.normalized));
    }

    [Fact]
    public void HardHitRagdollsTheCitizenScoresAndRemovesIt()
    {
        StartRound();
        RagdollController citizen = _citizen.GetComponent<RagdollController>();
        Transform hips = citizen.AnimatedModel.transform.GetChild(0);
        // Tilting the hips 30 degrees lets the test check that the spawned ragdoll copies the
        // animated pose.
        hips.localRotation = Quaternion.Euler(30, 0, 0);
        Hit(citizen, _game.Player, new Vector3(10, 0, 0));

        // The ragdoll is found by its clone name and must be parented to the citizen. The test
        // then expects the model hidden, the animator and view optimization off, a score of 100
        // and two one-shot sounds.
        Transform ragdoll = System.Array.Find(citizen.GetComponentsInChildren<Transform>(), delegate (Transform part) { return part.name == "Ragdoll(Clone)"; });
        Assert.Same(citizen.transform, ragdoll.parent);
        Assert.Equal(hips.localRotation, ragdoll.GetChild(0).localRotation);
        Assert.False(citizen.AnimatedModel.activeSelf);
        Assert.False(citizen.GetComponent<Animator>().enabled);
        Assert.False(citizen.GetComponent<MainCameraViewOptimization>().enabled);
        Assert.Equal("100", _game.UiGame.ScoreText.text);
        Assert.Equal(2, Play.OneShots().Length);

        // HideRagDollTime plus 0.1 s is expected to remove the citizen, so the reference compares
        // equal to null.
        Play.Seconds(citizen.HideRagDollTime + 0.1f);
        Assert.True(citizen == null);
    }

    [Fact]
    public void SoftHitsCitizensAndSensorsLeaveTheCitizenButAHitAlongItsForwardCountsSevenfold()
    {
        StartRound();
        RagdollController citizen = _citizen.GetComponent<RagdollController>();
        // With identity rotation, forward is +z, so the (0,0,2) hit runs along the citizen's
        // forward and the x hits are sideways.
        citizen.transform.rotation = Quaternion.identity;
        Hit(citizen, _game.Player, new Vector3(5, 0, 0));
        Hit(citizen, Object.FindObjectsOfType<HumanAi>()[1].gameObject, new Vector3(30, 0, 0));
        Hit(citizen, Play.Find<AIPlayerSensor>().gameObject, new Vector3(30, 0, 0));
        Assert.False(citizen.IsRagdoll);

        // Speed 2 along forward ragdolls where a sideways 5 did not; counted sevenfold it becomes
        // 14.
        Hit(citizen, _game.Player, new Vector3(0, 0, 2));
        Assert.True(citizen.IsRagdoll);
    }

    [Fact]
    public void KinematicTestToggleRagdollsOnEAndReturnsToAnimationOnR()
    {
        StartRound();
        _citizen.gameObject.AddComponent<RagdolKinematicTest>();
        Animator animator = _citizen.GetComponent<Animator>();
        // E is expected to turn the animator off and make every rigidbody non-kinematic; R turns
        // the animator back on with run set and all bodies kinematic.
        Input.KeysDown.Add(KeyCode.E);
        Play.Seconds(0.02f);
        Assert.False(animator.enabled);
        Assert.All(_citizen.GetComponentsInChildren<Rigidbody>(), delegate (Rigidbody body) { Assert.False(body.isKinematic); });

        Input.KeysDown.Add(KeyCode.R);
        Play.Seconds(0.02f);
        Assert.True(animator.enabled);
        Assert.True(animator.GetBool("run"));
        Assert.All(_citizen.GetComponentsInChildren<Rigidbody>(), delegate (Rigidbody body) { Assert.True(body.isKinematic); });
    }

    [Fact]
    public void UnseenOrFarCitizensAreSwitchedOff()
    {
        StartRound();
        MainCameraViewOptimization view = _citizen.GetComponent<MainCameraViewOptimization>();
        // Visibility is set directly on the checked renderer: hidden deactivates the first
        // GameObjectToDisable entry, and visible brings it back.
        view.CheckRenderer.isVisible = false;
        Play.Seconds(0.04f);
        Assert.False(view.GameObjectToDisable[0].activeSelf);
        view.CheckRenderer.isVisible = true;
        Play.Seconds(0.04f);
        Assert.True(view.GameObjectToDisable[0].activeSelf);

        Transform camera = Camera.main.transform;
        // At 1.25 times farClipPlane from the camera the animator is off, and at 1.15 it is on
        // again, so the cut-off lies between the two.
        view.transform.position = camera.position + new Vector3(1.25f * Camera.main.farClipPlane, 0, 0);
        Play.Seconds(0.04f);
        Assert.False(view.AnimatorToDisable.enabled);
        view.transform.position = camera.position + new Vector3(1.15f * Camera.main.farClipPlane, 0, 0);
        Play.Seconds(0.04f);
        Assert.True(view.AnimatorToDisable.enabled);

        CameraDistanceOptimizer optimizer = _game.GetComponent<CameraDistanceOptimizer>();
        // With Distance at 80, 90 units away deactivates the citizen's own object, and 50 units
        // away reactivates it.
        optimizer.Distance = 80;
        view.transform.position = camera.position + new Vector3(90, 0, 0);
        Play.Seconds(0.04f);
        Assert.False(view.gameObject.activeSelf);
        view.transform.position = camera.position + new Vector3(50, 0, 0);
        Play.Seconds(0.04f);
        Assert.True(view.gameObject.activeSelf);
    }
}
