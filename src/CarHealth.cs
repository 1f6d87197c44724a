/*
 * Tracks a car's hit points, turns physics collisions into damage, and reports HP to an info label
 * and the engine. OnCollisionEnter measures impact speed along the first contact normal. Above 3
 * it plays a sound and shakes the camera, and above 10 it deals damage scaled by the other body's
 * share of the combined mass. ApplyDamage and Heal keep HP in range and push the HP ratio to
 * EngineController. When HP first falls below 1, BreakTheCar zeroes engine health and, for an AI
 * car, disables its CarAi object and notifies the GameController.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CarHealth : MonoBehaviour
{
    /// <summary>
    /// Set to MaxHp in Start. Heal keeps it between 0 and MaxHp, and ApplyDamage keeps it at or
    /// above 0.
    /// </summary>
    private float _currentHp;
    private EngineController _engine;
    private CarAi _carAi;
    private GameController _gameController;
    public InfoLabel InfoLabel;
    public bool IsDebug;

    public AudioClip[] CollisionAudioClips;
    public float MaxHp = 100;
    public float DamageFactor = 1f;
    public CameraController CameraController;

    void Awake()
    {
    }

    void Start()
    {
        _gameController = FindObjectOfType<GameController>();
        _currentHp = MaxHp;
        _engine = GetComponentInChildren<EngineController>();
        _carAi = GetComponentInChildren<CarAi>();
        if(InfoLabel == null)
            InfoLabel = GetComponentInChildren<InfoLabel>();

        InvokeInfoListener();
    }

    /// <summary>
    /// Enemy death is reported only when a CarAi child was found.
    /// </summary>
    private void BreakTheCar()
    {
        Debug.Log("Break the car");
        if (_engine != null)
        {
            _engine.EngineHealth = 0;
        }

        if (_carAi != null)
        {
            _carAi.gameObject.SetActive(false);
            if (_gameController)
            {
                _gameController.EnemyDied();
            }
        }
    }

    private void InvokeInfoListener()
    {
        if (InfoLabel != null)
            InfoLabel.UpdateHpStatus(new MInfo.HPStatus()
            {
                CurrentHp = _currentHp,
                MaxHP = MaxHp
            });
    }

    private T GetRandomElement<T>(T[] t)
    {
        // The integer Range excludes its maximum, so any index from 0 to Length-1 can be picked.
        // The caller checks Length first.
        return t[Random.Range(0, t.Length)];
    }

    void OnCollisionEnter(Collision collision)
    {
        // Contacts tagged Citizen or Road cause no sound, shake or damage.
        if (collision.gameObject.CompareTag("Citizen") || collision.gameObject.CompareTag("Road"))
            return;
        
        var dmg = 0f;
        // Only the component of relative velocity along the contact normal counts, so glancing
        // scrapes score low.
        var vel = Mathf.Abs(Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity));
        Log("OnCollision V = " + vel);
        if (vel > 3.0f && CollisionAudioClips.Length > 0)
            SoundManager.PlaySoundAtPosition(GetRandomElement(CollisionAudioClips), collision.contacts[0].point, SoundManager.SoundType.GameSound, vel/20);
        
        if (CameraController != null && vel > 3.0f)
            CameraController.Shake(0.1f, vel/20);
        

        if (vel > 10.0f)
        {
            Rigidbody contactRigid = null;
            var rigid = Utils.ParentWithRigid(collision.gameObject.transform);
            if (rigid != null)
            {
                contactRigid = rigid.rigidbody;
            }

            var mass = Utils.ParentWithRigid(transform).rigidbody.mass;
            var mass2 = mass;
            if (contactRigid != null)
            {
                mass2 = contactRigid.mass;
                Log("Damaged with mass = " + mass2);
            }
            else
            {
                Log("Damaged with static collider: " + collision.gameObject);
            }

            // Damage is v² times the other mass's share. For example, v = 20 and equal masses give
            // 400 × 0.5 = 200 × DamageFactor. A static collider uses this car's own mass for both,
            // so it also takes half.
            dmg = Mathf.Pow(vel, 2)*mass2/(mass2 + mass)*DamageFactor;

            // Damage of 1 or less is ignored.
            if (dmg > 1f)
            {
                ApplyDamage(dmg);
            }
        }
    }

    public float CurrentHp
    {
        get { return _currentHp; }
    }

    public void Heal(float healAmount)
    {
        Log("Heal for " + healAmount);
        _currentHp += healAmount;
        // Healing cannot push HP above MaxHp.
        _currentHp = Mathf.Clamp(_currentHp, 0f, MaxHp);

        InvokeInfoListener();

        if (_engine != null)
        {
            _engine.EngineHealth = _currentHp/MaxHp;
        }
    }

    public void ApplyDamage(float damage)
    {
        Log("Got damage = " + damage);
        // BreakTheCar runs only on the hit that takes HP from at least 1 to below 1.
        var wasBroken = _currentHp < 1f;

        _currentHp -= damage;
        _currentHp = Mathf.Max(_currentHp, 0f);

        if (_currentHp < 1f && !wasBroken)
        {
            BreakTheCar();
        }

        InvokeInfoListener();

        // At 0 HP, engine health is left at the 0 that BreakTheCar set.
        if (_currentHp > 0f && _engine != null)
        {
            _engine.EngineHealth = _currentHp/MaxHp;
        }
    }

    private void Log(string message)
    {
        if (IsDebug)
            Debug.Log(GetInstanceID() + ":CarHealth: " + message);
    }
}
