/*
 * Walks a citizen between random waypoints, using the NavMeshAgent only to steer while the
 * Animator's MoveSpeed drives the motion. Update turns the agent's desired velocity into turn and
 * speed values, smooths them and rotates the rigidbody root, and trigger contacts pause walking.
 * Vector3.zero in _currentWaypoint means no target yet, and Update idles until one is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class HumanAi : MonoBehaviour
{

    public Animator Animator;

    private NavMeshAgent _agent;

    public List<Transform> Waypoints;


    public bool IsDebug;

    public float Distance = 5f;

    public float Smooth = 1f;

    private bool _stopFlag;
    private float _turnFromTrigger = 0;

    float _currSpeed;
    float _currTurn;

    Transform _baseTransform;

    float _turn;
    float _speed;

    Vector3 _currentWaypoint = Vector3.zero;


    void Start()
    {
        _agent = GetComponentInChildren<NavMeshAgent>();
        _baseTransform = transform.ParentWithRigid();
        Invoke("InitDestination", 1f);
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so InitDestination also fetches the agent when it is still
        // null.
        if (_currentWaypoint.Equals(Vector3.zero))
        {
            InitDestination();
        }
        else
        {
            _agent.SetDestination(_currentWaypoint);
        }
    }

    private void InitDestination()
    {
        _currentWaypoint = GetNextWaypoint();
        if (_agent == null)
        {
            _agent = GetComponentInChildren<NavMeshAgent>();
        }
        _agent.SetDestination(_currentWaypoint);

    }

    void Update()
    {
        if (_currentWaypoint.Equals(Vector3.zero))
        {
            return;
        }
        // Within Distance units a new random waypoint is picked, which can be the same one again.
        if (Vector3.Distance(transform.position, _currentWaypoint) < Distance)
        {
            Log("Reached destination");
            _currentWaypoint = GetNextWaypoint();
            _agent.SetDestination(_currentWaypoint);
        }




        _turn = transform.InverseTransformDirection(_agent.desiredVelocity).normalized.x;
        _speed = transform.InverseTransformDirection(_agent.desiredVelocity).normalized.z;
        // A target behind the citizen (forward component below -0.1) becomes a full turn in place
        // with no forward speed.
        if (_speed < -0.1f)
        {
            _turn = Mathf.Sign(_turn);
            _speed = 0;
        }

        _speed = _stopFlag ? 0 : _speed;

        if (_currTurn != _turn)
            _currTurn = Mathf.Lerp(_currTurn, _turn, Time.deltaTime * Smooth);
        if (_currSpeed != _speed)
            _currSpeed = Mathf.Lerp(_currSpeed, _speed, Time.deltaTime * Smooth);

        _baseTransform.rotation = _baseTransform.rotation*Quaternion.AngleAxis(_currTurn, Vector3.up);
        Animator.SetFloat("MoveSpeed", _currSpeed);
        // Pins the agent back to its parent's origin each frame so it does not drift from the
        // body.
        _agent.gameObject.transform.localPosition = Vector3.zero;
    }

  

    private void Log(string message)
    {
        if (IsDebug)
        {
            Debug.Log(GetInstanceID() + ":Damager: " + message);
        }
    }


    void StopFalse()
    {
        _stopFlag = false;
    }

    private Vector3 GetNextWaypoint()
    {
        if (Waypoints.Count == 0)
        {
            return Vector3.zero;
        }
        int nextWaypoint = Random.Range(0, Waypoints.Count);
        Log("Next waypoint is = " + nextWaypoint);
        return Waypoints[nextWaypoint].position;
    }

    void OnTriggerExit(Collider other)
    {
        _stopFlag = false;
        _turnFromTrigger = 0;
    }
    void OnTriggerStay(Collider other)
    {
        // Any other overlapping collider halts walking until OnTriggerExit clears the flag.
        if (other.CompareTag("Sensor") || other.CompareTag("Bonus"))
        {
            return;
        }
        _stopFlag = true;
        _turnFromTrigger = 0.2f;
    }


}
