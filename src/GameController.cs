/*
 * Runs one round: sets difficulty from the current level, spawns AI cars and citizens, places the
 * player, counts time down and decides win or loss. Awake derives enemy count, enemy damage factor
 * and the score needed for three stars. Start spawns everything, wires the HUD meters to the
 * player's engine and schedules LateEnable. FixedUpdate drives the clock, progress bar and loss
 * check, AddScore collects points from Damager and RagdollController, and EnemyDied ends the round
 * as a win once no enemies are left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySampleAssets.CrossPlatformInput;
using Random = UnityEngine.Random;
public class GameController : MonoBehaviour
{
    public UIGame UiGame;
    public UIGameLocal UiGameLocal;
    public GameObject Player;

    public GameObject AIPrefab;
    public GameObject CitizanPrefab;
    public CameraController FollowCamera;
    public ScoreToMoneyController ScoreToMoneyController;

    public Transform RespawnPoints;

    public Transform Waypoints;

    public Color[] AiCarsColor;
    public Color PlayerColor;

    public int CitizenCount = 20;

    public int MaxEnemyCount = 5;

    private float _totalTimeGiven = 0;
    public float SecondsLeft;

    private int _enemyLeft;

    private CarHealth _playerHealth;

    private int _score;

    public VelocityMeter VelocityMeter;
    public VelocityMeter RpmMeter;
    public GearVisulizer GearVisulizer;

    List<Transform> waypointsList;


    private CameraDistanceOptimizer _optimizer;

    /// <summary>
    /// Components collected while spawning and switched on together by LateEnable one second after
    /// Start.
    /// </summary>
    private List<MonoBehaviour> _lateEnable = new List<MonoBehaviour>(); 

    private int _enemyCount = 2;

    private float _enemyDamageFactor = 0.01f;

    private int _maxScore = 1000;

    private void Awake()
    {
        int level = MApplication.CurrentLevel;
        // Level 2 gives 3 enemies; from level 4 up the default cap of 5 applies.
        _enemyCount = Mathf.Min(level + 1, MaxEnemyCount);
        _enemyLeft = _enemyCount;

        // Above level 3 the factor is divided by the level, so level 5 gives 0.01 / 5 = 0.002.
        _enemyDamageFactor = level > 3 ? _enemyDamageFactor/level : _enemyDamageFactor;

        // Three stars need 1000 points per level, e.g. 3000 at level 3.
        _maxScore *= level;

        _optimizer = GetComponent<CameraDistanceOptimizer>();

    }

    void Start()
    {
        _playerHealth = Player.GetComponent<CarHealth>();

        SoundManager.instance.GameSoundMuted = false;

        _totalTimeGiven = SecondsLeft;

        List<Transform> instPoints = new List<Transform>(RespawnPoints.GetComponentsInChildren<Transform>());
        // GetComponentsInChildren includes the parent itself first, so index 0 is dropped to keep
        // only the child points; the same applies to the waypoints.
        instPoints.RemoveAt(0);

        waypointsList = new List<Transform>(Waypoints.GetComponentsInChildren<Transform>());
        waypointsList.RemoveAt(0);


        for (int i = 0; i < _enemyCount; i++)
        {
            // Each used point is removed so no two AI cars share one, and the loop stops once a
            // single point remains so the player keeps a spawn spot; the player then takes a
            // random leftover point.
            Transform nextPoint = instPoints[Random.Range(0, instPoints.Count)];
            InstantiateAI(nextPoint);
            instPoints.Remove(nextPoint);
            if (instPoints.Count == 1)
            {
                break;
            }
        }
        for (int i = 0; i < CitizenCount; i++)
        {
            // Citizens may share a waypoint; InstantiateCitizen scatters them up to 3 units on x
            // and z.
            Transform nextPoint = waypointsList[Random.Range(0, waypointsList.Count)];
            InstantiateCitizen(nextPoint);
        }
        int index = Random.Range(0, instPoints.Count);
        Player.transform.position = instPoints[index ].position;
        Player.transform.rotation = instPoints[index ].rotation;

        CarVisuals carVisuals = Player.GetComponentInChildren<CarVisuals>();
        if (carVisuals != null)
        {
            carVisuals.BodyColor = PlayerColor;
        }

        EngineController engineController = Player.GetComponentInChildren<EngineController>();
        if (engineController != null)
        {
            if (VelocityMeter != null)
            {
                VelocityMeter.wheel = engineController.throttleWheels[0];
            }

            if (RpmMeter != null)
            {
                RpmMeter.engine = engineController;
            }

            if (GearVisulizer != null)
            {
                GearVisulizer.Engine = engineController;
            }
        }

        Invoke("LateEnable", 1f);
    }

    void LateEnable()
    {
        foreach (MonoBehaviour lateBehaviour in _lateEnable)
        {
            lateBehaviour.enabled = true;
        }
    }

    private void InstantiateAI(Transform resp)
    {
        GameObject carModel = Instantiate(AIPrefab, resp.position, resp.rotation) as GameObject;
        carModel.SetActive(true);
        carModel.transform.GetChild(0).gameObject.SetActive(true);
        CarAi carAi = carModel.GetComponentInChildren<CarAi>();
        if (carAi != null)
        {
            carAi.Waypoints = waypointsList;
            _lateEnable.Add(carAi);
        }

        CarHealth carHealth = carModel.GetComponentInChildren<CarHealth>();
        carHealth.DamageFactor = _enemyDamageFactor;
        _lateEnable.Add(carHealth);

        SetRandomColor(carModel);
    }
 
    private void InstantiateCitizen(Transform resp)
    {
        GameObject citizanModel = Instantiate(CitizanPrefab, resp.position + new Vector3(Random.Range(-3f, 3f) , 0, Random.Range(-3f, 3f) ), resp.rotation) as GameObject;
        citizanModel.SetActive(true);
        if (_optimizer != null)
        {
            _optimizer.AddGameObjectForOptimization(citizanModel);
        }

        HumanAi humanAi = citizanModel.GetComponentInChildren<HumanAi>();
        if (humanAi != null)
        {
            humanAi.Waypoints = new List<Transform>(waypointsList);
            _lateEnable.Add(humanAi);
        }

        RagdollController ragdollController = citizanModel.GetComponentInChildren<RagdollController>();
        if (ragdollController != null)
        {
            // Lets the citizen's RagdollController credit 100 points when the player knocks it
            // over.
            ragdollController.GameController = this;
        }
    }

    private void SetRandomColor(GameObject gameObject)
    {
        CarVisuals carVisuals = gameObject.GetComponentInChildren<CarVisuals>();
        if (carVisuals != null)
        {
            if (AiCarsColor.Length > 0)
            {
                carVisuals.BodyColor = AiCarsColor[Random.Range(0, AiCarsColor.Length)];
            }
        }
     
    }
	
	void FixedUpdate ()
	{
	    SecondsLeft -= Time.deltaTime;
	    if( SecondsLeft > 0)
	    {
	        UiGame.SetTime( Utils.createDateTime( SecondsLeft ) );

        }
        else
	    {
	        // When time runs out the round counts as a win, and returning here skips the progress
	        // and loss checks.
	        UiGame.SetTime( Utils.createDateTime( 0 ) );
            WinRound();

            return;

        }

	    // Progress is score over the three-star target, e.g. 500 of 2000 gives 0.25.
	    UiGame.SetProgress(GetStarsCount()/3f);

        // The IsInvoking check keeps a single pending LooseRound instead of scheduling one every
        // fixed step while HP stays at 0.
        if (_playerHealth.CurrentHp == 0 && !IsInvoking("LooseRound"))
	    {
	        Invoke("LooseRound", 1f);
	    }


    }

    void LooseRound()
    {
        UiGame.Loose();
    }

    private float GetStarsCount()
    {
        return 3f *_score/_maxScore; 

    }

    public void AddScore(int toAdd)
    {
        Debug.Log("AddScore = " + toAdd);
        _score += toAdd;
        UiGame.SetScore(_score);
        UiGameLocal.AddScore(toAdd);
    }

    public void EnemyDied()
    {
        _enemyLeft--;
        if (_enemyLeft == 0)
        {
            // The win is delayed one second after the last enemy dies.
            Invoke("WinRound", 1f);
        }
    }

    private void WinRound()
    {
        // The star count is truncated, so 1.9 stars shows as 1.
        UiGame.Complete(true, (int)GetStarsCount());

        if (ScoreToMoneyController)
        {
            
            // The animation receives the balance before this round's score is added below.
            ScoreToMoneyController.AnimateScore(_score, GameProfile.Money);
        }
        GameProfile.Money += _score;

    }
}
