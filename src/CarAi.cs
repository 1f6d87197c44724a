/*
 * Drives an AI car by writing steering, throttle and brake to CarDriver each physics step,
 * according to the current state of an Animator used as a state machine. FixedUpdate runs one of
 * three behaviours, chosen by the Animator's layer-0 state: a looping waypoint tour, a chase of
 * the current target, or a timed brake-then-throttle manoeuvre for when the car is stuck. The tour
 * and the chase both take raw input from the NavMeshAgent's desired velocity and then correct it
 * with speed-scaled raycasts before applying it. State changes are requested through Animator
 * parameters set by TargetInSensor, CheckTargetDistance and two self-rescheduling Invoke loops,
 * StackChecker and TargetNearChecker.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarAi : MonoBehaviour
{
    public CarDriver CarDriver;
    public NavMeshAgent NavMeshAgent;

    public float CrusingSpeed = 10;
    public List<Transform> Waypoints;
    public float ToWayPointDist = 5;

    /// <summary>
    /// Index into Waypoints. WaypointTour wraps it with a modulo, so the tour loops.
    /// </summary>
    private int _currWaypointIndex;

    /// <summary>
    /// Parameter names must match those in the Animator controller assigned to this object.
    /// </summary>
    private const string PlayerIsNearParam = "PlayerIsNear";
    private const string IsStackedParam = "IsStacked";
    private const string TargetIsCloseParam = "TargetIsClose";

    /// <summary>
    /// When true, OnPlainDriving levels this object to the parent's heading every physics step.
    /// </summary>
    public bool IsOnPlainDriving = true;

    private Animator _stateController;

    private AiTarget _target;
    private CarHealth _targetHealth;
    private Transform _targetTransform;
    /// <summary>
    /// Count of consecutive StackChecker samples in which the car was slow while throttle or brake
    /// was applied. Any other sample resets it, and three in a row trigger the stack state.
    /// </summary>
    private int _successfulStackChecks;
    private int _stackCount;
    /// <summary>
    /// Seconds elapsed in the current Stacked manoeuvre.
    /// </summary>
    private float _stackedTime;
    public bool IsDebug;
    public LayerMask RaycastLayers;

    /// <summary>
    /// Full-path hashes compared with the layer-0 nameHash in IsInState, so they must match the
    /// Animator's state names including the layer prefix.
    /// </summary>
    static int _playerSmashState = Animator.StringToHash("AiBehaviorGeneral.PlayerSmash");
    static int _waypointTourState = Animator.StringToHash("AiBehaviorGeneral.WaypointTour");
    static int _stackState = Animator.StringToHash("AiBehaviorGeneral.Stack");
    static int _lapForSmashState = Animator.StringToHash("AiBehaviorGeneral.LapForSmash");
    /// <summary>
    /// Beyond this distance, CheckTargetDistance drops the chase.
    /// </summary>
    private float _targetLooseDistance = 200;
    private float _lapForSmashDistance = 50;
    /// <summary>
    /// TargetNearChecker counts the target as close when it is within this distance.
    /// </summary>
    private float _smashDistance = 10;
    /// <summary>
    /// Delay in seconds between StackChecker samples.
    /// </summary>
    private float _stackCheckTime = 1f;
    /// <summary>
    /// Length of each of the two phases of Stacked, so the whole manoeuvre lasts about twice this
    /// value.
    /// </summary>
    public float StackThrottleTime = 0.7f;
    /// <summary>
    /// Either +1 or -1, taken from the navigator's steering when the car was found stuck.
    /// </summary>
    private float _stackSteer;
    private CarHealth _carHealth;

    void Awake()
    {
    }

    private void Start()
    {
        // The Animator must sit on this object, and CarHealth on the rigidbody parent. The
        // StackChecker loop starts here.
        _stateController = GetComponent<Animator>();
        _carHealth = Utils.ParentWithRigid(transform).GetComponent<CarHealth>();
        Invoke("StackChecker", _stackCheckTime);
        _currWaypointIndex = GetNearestWaypoint();
    }

    /// <summary>
    /// Linear scan for the closest waypoint. The strict comparison keeps the earlier index on ties,
    /// and it returns 0 when the list is null, empty or starts with null.
    /// </summary>
    private int GetNearestWaypoint()
    {
        if (Waypoints == null || Waypoints.Count == 0 || Waypoints[0] == null)
            return 0;
        
        float minDist = Vector3.Distance(Waypoints[0].position, transform.position);
        int index = 0;
        for (var i = 1; i < Waypoints.Count; i++)
        {
            var wp = Waypoints[i];
            var dist = Vector3.Distance(wp.position, transform.position);
            if (minDist > dist)
            {
                index = i;
                minDist = dist;
            }
        }

        return index;
    }

    private void Update()
    {
        // Runs every frame so the agent stays pinned to the car between physics steps.
        AllocateNavigator();
    }

    void FixedUpdate()
    {
        // Levelling runs first so the raycasts and the navigator use a horizontal heading.
        // CheckTargetDistance may clear the target before dispatch.
        OnPlainDriving();
        CheckTargetDistance();
        
        // In any other state, nothing is applied and CarDriver keeps its last inputs.
        if (IsInState(_waypointTourState))
            WaypointTour();
        else if (IsInState(_playerSmashState))
            PlayerSmash();
        else if (IsInState(_stackState))
            Stacked();
    }

    private void OnPlainDriving()
    {
        if (IsOnPlainDriving)
        {
            // Zeroing y and calling LookRotation with the default up removes pitch and roll but
            // keeps yaw.
            var forw = transform.parent.forward;
            forw = new Vector3(forw.x, 0, forw.z);
            transform.rotation = Quaternion.LookRotation(forw);
        }
    }

    /// <summary>
    /// With StackThrottleTime 0.7, the inputs are brake 1 with steer -_stackSteer for 0 to 0.7 s,
    /// then throttle 1 with steer _stackSteer until 1.4 s. After that it resets everything and
    /// restarts StackChecker, which stopped rescheduling itself when it raised IsStacked.
    /// </summary>
    private void Stacked()
    {
        _stackedTime += Time.deltaTime;
        if (_stackedTime < StackThrottleTime)
        {
            CarDriver.BrakesInput = 1;
            CarDriver.ThrottleInput = 0;
            CarDriver.SteerInput = -_stackSteer;
        }
        else if (_stackedTime > StackThrottleTime && _stackedTime < StackThrottleTime * 2)
        {
            CarDriver.BrakesInput = 0;
            CarDriver.ThrottleInput = 1;
            CarDriver.SteerInput = _stackSteer;
        }
        else if (_stackedTime > StackThrottleTime * 2)
        {
            SetParam(IsStackedParam, false);
            _stackedTime = 0;
            CarDriver.BrakesInput = 0;
            CarDriver.ThrottleInput = 0;
            CarDriver.SteerInput = 0;
            Invoke("StackChecker", _stackCheckTime);
        }
    }

    private void WaypointTour()
    {
        // When the list is empty or the current entry is null, no input is written this step.
        if(Waypoints.Count == 0 || Waypoints[_currWaypointIndex] == null)
            return;
        
        var dist = Vector3.Distance(transform.position, Waypoints[_currWaypointIndex].position);
        if (dist < ToWayPointDist)
        {
            _currWaypointIndex++;
        }

        // Wraps past the last waypoint, e.g. with 4 waypoints, 3+1 becomes 4 % 4 = 0.
        _currWaypointIndex = _currWaypointIndex%Waypoints.Count;

        NavMeshAgent.SetDestination(Waypoints[_currWaypointIndex].position);
        var input = RouteByNavigator();
        // Velocity is multiplied by 3.6 to convert from m/s, so 14 m/s counts as 50.4. A sharp
        // turn above 50 brakes fully instead of accelerating.
        if (Mathf.Abs(input.Steerf) > 0.9f && (GetCarVelocity() * 3.6f) > 50f)
        {
            input.Throttle = 0;
            input.Brake = 1;
        }
        var ctrlInput = SteerRayCast(input);
        ApplyInput(ctrlInput);
    }

    void PlayerSmash()
    {
        // With no target, the agent keeps its previous destination.
        if (_targetTransform != null)
            NavMeshAgent.SetDestination(_targetTransform.position);

        var input = RouteByNavigator();
        if (Mathf.Abs(input.Steerf) > 0.9f && (GetCarVelocity() * 3.6f) > 50f)
        {
            input.Throttle = 0;
            input.Brake = 1;
        }

        var ctrlInput = SteerRayCast(input);
        ApplyInput(ctrlInput);
    }
    
    /// <summary>
    /// Casts seven rays whose reach grows with speed. Those are a front ray, near and far diagonals
    /// on each side, and short 90° side rays. Each hit, except on the ActiveCar layer, adjusts the
    /// navigator's input. A positive angle about transform.up turns the ray to the right.
    /// </summary>
    private ControlInput SteerRayCast(ControlInput prevInput)
    {
        var forw = transform.TransformDirection(Vector3.forward);
        
        var factor = 0.7f;
        
        var distCenter = 2.0f;

        var vel = Utils.ParentWithRigid(transform).rigidbody.velocity;
        var absVelo = vel.magnitude;

        // Below 5, speed is treated as 2, so the sensors keep a minimum length when the car is
        // slow or stopped.
        if (absVelo < 5)
            absVelo = 2f;
        
        // For a speed of 10, the front ray is 14 long. The near rays are at atan(0.15) ≈ 8.5° and
        // about 7.1 long, and the diagonals are at atan(0.3) ≈ 16.7° and about 7.3 long. They end
        // about 1.05 and 2.1 units to the side.
        var wideness = absVelo*factor*2;
        var sensorAngle = Mathf.Rad2Deg*Mathf.Atan(1.5f/absVelo);
        var sensorLength = absVelo/Mathf.Cos(Mathf.Deg2Rad*sensorAngle) * factor;

        var sensorAngleDiag = Mathf.Rad2Deg*Mathf.Atan(3.0f/absVelo);
        var sensorLengthDiag = absVelo/Mathf.Cos(Mathf.Deg2Rad*sensorAngleDiag) * factor;

        if (IsDebug)
        {
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(sensorAngleDiag, transform.up) * forw * sensorLengthDiag, Color.white);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(-sensorAngleDiag, transform.up) * forw * sensorLengthDiag, Color.white);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(sensorAngle, transform.up) * forw * sensorLength, Color.white);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(-sensorAngle, transform.up) * forw * sensorLength, Color.white);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(0, transform.up) * forw * wideness, Color.white);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(90, transform.up) * forw * distCenter, Color.white);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(-90, transform.up) * forw * distCenter, Color.white);
        }

        RaycastHit hit = new RaycastHit();
        bool rightDiagHit = false;

        // The right far diagonal and the right side ray block steering toward the right side. The
        // left pair does the same on the left.
        if (CarRaycast(out hit, sensorAngleDiag, sensorLengthDiag))
        {
            DrawHitRay(sensorAngleDiag, sensorLengthDiag);
            if (!CheckInteractive(hit))
                rightDiagHit = true;
        }

        if (CarRaycast(out hit, 90, distCenter))
        {
            DrawHitRay(90, distCenter);
            if (!CheckInteractive(hit))
                rightDiagHit = true;
        }

        bool leftDiagHit = false;
        if (CarRaycast(out hit, -sensorAngleDiag, sensorLengthDiag))
        {
            DrawHitRay(-sensorAngleDiag, sensorLengthDiag);
            if (!CheckInteractive(hit))
                leftDiagHit = true;
        }

        if (CarRaycast(out hit, -90, distCenter))
        {
            DrawHitRay(-90, distCenter);
            if (!CheckInteractive(hit))
                leftDiagHit = true;
        }

        var sensorRightValue = 0f;
        // A hit on the ray angled left gives positive steer, from 1 at zero distance falling
        // linearly to 0 at full length. The right-angled ray mirrors this with negative steer.
        if (CarRaycast(out hit, -sensorAngle, sensorLength))
        {
            DrawHitRay(-sensorAngle, sensorLength);
            if (!CheckInteractive(hit))
                sensorRightValue = Mathf.Lerp(1f, 0, hit.distance / sensorLength);
        }

        var sensorLeftValue = 0f;
        if (CarRaycast(out hit, sensorAngle, sensorLength))
        {
            DrawHitRay(sensorAngle, sensorLength);

            if (!CheckInteractive(hit))
                sensorLeftValue = Mathf.Lerp(1f, 0, hit.distance / sensorLength);
        }
        // Starts from the navigator's brake, so a brake set by the sharp-turn check also cuts
        // throttle below.
        var brakefFactor = prevInput.Brakef;
        if (CarRaycast(out hit, 0, wideness))
        {
            DrawHitRay(0, wideness);
            
            if (!CheckInteractive(hit))
                brakefFactor = Mathf.Lerp(1, 0, hit.distance / wideness - 0.1f);
        }

        var steer = prevInput.Steer;
        // The left-angled ray's hit wins when both near rays hit. A sensor steer is used only if
        // that side's blockers are clear.
        if (sensorRightValue > 0 && !rightDiagHit)
            steer = sensorRightValue;
        else if (sensorLeftValue > 0 && !leftDiagHit)
            steer = -sensorLeftValue;

        // Also cancels the navigator's own steer toward a blocked side.
        if ((leftDiagHit && steer < 0) || (rightDiagHit && steer > 0))
        {
            steer = 0;
        }

        var throttle = prevInput.Throttle;
        if (brakefFactor > 0)
            throttle = 0;
        // Below 5 km/h, the navigator's throttle and brake are restored so the car can pull away
        // from a close obstacle.
        if (CarDriver.GetCurrentSpeedKMH() < 5)
        {
            throttle = prevInput.Throttle;
            brakefFactor = prevInput.Brakef;
        }
        
        var ctrlInput = new ControlInput()
        {
            Brake = brakefFactor,
            Steer = steer,
            Throttle = throttle
        };

        return ctrlInput;
    }

    private bool CheckInteractive(RaycastHit hit)
    {
        return hit.collider.gameObject.layer == LayerMask.NameToLayer("ActiveCar");
    }

    private bool CarRaycast(out RaycastHit hit, float angle, float distance)
    {
        var forw = transform.TransformDirection(Vector3.forward);
        return Physics.Raycast(transform.position, Quaternion.AngleAxis(angle, transform.up) * forw, out hit, distance, RaycastLayers);
    }

    private void DrawHitRay(float angle, float distance)
    {
        if (IsDebug)
        {
            var forw = transform.TransformDirection(Vector3.forward);
            Debug.DrawRay(transform.position, Quaternion.AngleAxis(angle, transform.up) * forw * distance, Color.red);
        }
    }

    /// <summary>
    /// A null field means ApplyInput leaves CarDriver's current value unchanged. The f-properties
    /// read null as 0.
    /// </summary>
    class ControlInput
    {
        public float? Steer;
        public float? Brake;
        public float? Throttle;

        public float Steerf { get { return Steer.GetValueOrDefault(); } }

        public float Brakef { get { return Brake.GetValueOrDefault(); } }

        public float Throttlef { get { return Throttle.GetValueOrDefault(); } }
    }

    private ControlInput RouteByNavigator()
    {
        var input = new ControlInput();

        // The desired velocity is normalised in the car's local space, and its sideways x
        // component, from -1 to 1, is used as steer.
        var forwInput = transform.InverseTransformDirection(NavMeshAgent.desiredVelocity).normalized.x;

        // avoid u-turning
        if (transform.InverseTransformDirection(NavMeshAgent.desiredVelocity).normalized.z < -0.9f)
        {
            // When the destination is almost straight behind, steer is forced to full lock.
            // Mathf.Sign(0) gives +1.
            forwInput = Mathf.Sign(forwInput);
        }

        // A dead zone below 0.01 leaves steer null.
        if (Mathf.Abs(forwInput) > 0.01f)
        {
            input.Steer = forwInput;
        }

        // Nearly straight gives full throttle below CrusingSpeed, otherwise 0. Turning gives 0.2
        // below CrusingSpeed, and otherwise throttle stays null.
        if (Mathf.Abs(forwInput) < 0.3f )
        {

            if (CarDriver.GetCurrentSpeedKMH() < CrusingSpeed)
            {
                input.Throttle = 1;
            }
            else
            {
                input.Throttle = 0;
            }
        }
        else if (CarDriver.GetCurrentSpeedKMH() < CrusingSpeed)
        {
            input.Throttle = 0.2f;
        }
        return input;
    }

    /// <summary>
    /// Once a second, moves the TargetIsClose integer up or down by one and clamps it to 0–5, so it
    /// reflects recent history. For example, 3 close seconds then 1 far second gives 2. It stops
    /// rescheduling once the target is cleared.
    /// </summary>
    private void TargetNearChecker()
    {
        if (_targetTransform == null)
            return;

        var check = _stateController.GetInteger(TargetIsCloseParam);
        if (Vector3.Distance(_targetTransform.position, transform.position) < _smashDistance)
        {
            ++check;
        }
        else
        {
            --check;
        }

        check = Mathf.Clamp(check, 0, 5);
        _stateController.SetInteger(TargetIsCloseParam, check);
        Log("successfulTargetNearCheck = " + check);
        Invoke("TargetNearChecker", 1);
    }

    /// <summary>
    /// Samples once per _stackCheckTime. Speed under 2 while throttle or brake is applied counts,
    /// and three consecutive counts, about 3 s at the default interval, raise IsStacked. On that
    /// path it does not reschedule, and relies on Stacked to restart it.
    /// </summary>
    private void StackChecker()
    {
        var velocity = GetCarVelocity();
        if (velocity < 2 && (CarDriver.ThrottleInput > 0 || CarDriver.BrakesInput > 0))
        {
            ++_successfulStackChecks;
            Log("Stack warning, count = " + _successfulStackChecks);
        }
        else
        {
            _successfulStackChecks = 0;
        }

        if (_successfulStackChecks == 3)
        {
            SetParam(IsStackedParam, true);
            _stackedTime = 0;
            _successfulStackChecks = 0;

            var input = RouteByNavigator();
            // Defaults to +1 when the navigator gives no steer.
            _stackSteer = input.Steer != null ? Mathf.Sign(input.Steer.Value) : 1;
        }
        else
        {
            Invoke("StackChecker", _stackCheckTime);
        }
    }

    private float GetCarVelocity()
    {
        var rigid = Utils.ParentWithRigid(transform).rigidbody;
        var velocity = rigid.velocity.magnitude;
        return velocity;
    }

    private void AllocateNavigator()
    {
        // Resetting the agent's local position keeps it attached to the car instead of letting it
        // move ahead along its path.
        NavMeshAgent.transform.localPosition = Vector3.zero;
    }

    private void CheckTargetDistance()
    {
        if (_targetTransform == null)
            return;
        // Only while chasing, the target is dropped if it is beyond _targetLooseDistance or below
        // 1 HP. It is also dropped if this car is under 20% health and the target has more HP,
        // e.g. own 15/100 with a target at 40.
        if (IsInState(_playerSmashState)
            && ( (Vector3.Distance(_targetTransform.position, transform.position)) > _targetLooseDistance
                 || _targetHealth && _targetHealth.CurrentHp < 1 
                 || _carHealth && _carHealth.CurrentHp / _carHealth.MaxHp < 0.2 && _targetHealth.CurrentHp > _carHealth.CurrentHp
            )
           )
        {
            Log("Target lost!");
            
            SetParam(PlayerIsNearParam, false);
            _targetTransform = null;
            _target = null;
            _targetHealth = null;
        }
    }

    private bool IsInState(int stateToCheck)
    {
        // Checks layer 0 only.
        var currState = _stateController.GetCurrentAnimatorStateInfo(0);
        return currState.nameHash == stateToCheck;
    }
    
    public void TargetInSensor(AiTarget target)
    {
        Log("Target found! Priority = " + target.Priority);
        
        // A lower Priority value wins. A target that re-enters with the same priority is ignored.
        if (_target == null || target.Priority < _target.Priority)
        {
            // The target needs a CarHealth on the same object with HP above 0.
            var health = target.GetComponent<CarHealth>();
            if (health && health.CurrentHp > 0)
            {
                // Same low-health rule as CheckTargetDistance, so a weakened car will not pick a
                // stronger target.
                if (_carHealth && _carHealth.CurrentHp / _carHealth.MaxHp < 0.2 && health.CurrentHp > _carHealth.CurrentHp)
                {
                    return;
                }

                _target = target;
                _targetTransform = target.transform;
                _targetHealth = health;
                SetParam(PlayerIsNearParam, true);
                // Avoids starting a second TargetNearChecker loop.
                if (!IsInvoking("TargetNearChecker"))
                    TargetNearChecker();
                return;
            }
        }
        
        Log("Ignore target");
    }

    private void Log(string message)
    {
        if (IsDebug)
            Debug.Log("AiCar: " + message);
    }

    private void ApplyInput(ControlInput input)
    {
        if (input.Throttle != null)
            CarDriver.ThrottleInput = input.Throttle.Value;
        if (input.Brake != null)
            CarDriver.BrakesInput = input.Brake.Value;
        if (input.Steer != null)
            CarDriver.SteerInput = input.Steer.Value;
    }

    private void SetParam(string param, bool value)
    {
        _stateController.SetBool(param, value);
    }
}
