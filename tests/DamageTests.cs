/*
 * Play tests for car damage: collisions on a car, Damager trigger entries, HealthPack pickups, and
 * the follow camera's shake. StartRound loads the Game scene and stores the controller, the player
 * car and the root object of an AI car, and every test starts with it. Hit sends a collision at
 * the car's position, with relative velocity equal to the speed along -z and a +z normal, so tests
 * pass only a speed.
 */
using UnityEngine;
using Xunit;

public class DamageTests
{
    private GameController _game;
    private GameObject _player;
    private GameObject _enemy;

    private void StartRound()
    {
        Play.Load("Game");
        Play.Seconds(1.2f);
        _game = Play.Find<GameController>();
        _player = _game.Player;
        _enemy = Play.Find<CarAi>().transform.root.gameObject;
    }

    private void Hit(GameObject car, Collider other, float speed)
    {
        car.SendMessage("OnCollisionEnter", new Collision(other, new Vector3(0, 0, -speed), car.transform.position, Vector3.forward));
    }

    [Fact]
    public void HardCollisionDamagesByImpactAndMassesWithSoundAndLabel()
    {
        StartRound();
        CarHealth health = _player.GetComponent<CarHealth>();
        float mass = _player.GetComponent<Rigidbody>().mass;
        float otherMass = _enemy.GetComponent<Rigidbody>().mass;

        Hit(_player, _enemy.GetComponent<Collider>(), 20);
        // The expected hp takes 400, the square of the speed 20 given to Hit, times the other
        // car's share of the total mass and times DamageFactor. The label shows that hp rounded
        // over 100, and EngineHealth holds it as a fraction.
        float hp = 100 - 400 * otherMass / (otherMass + mass) * health.DamageFactor;
        Assert.Equal(hp, health.CurrentHp, 3);
        Assert.Equal(Mathf.Round(hp) + "/100", _player.GetComponentInChildren<InfoLabel>().HpText.text);
        Assert.Equal(hp / 100, _player.GetComponent<EngineController>().EngineHealth, 3);
        // Exactly one collision clip plays, taken from CollisionAudioClips, at the player's
        // position.
        AudioSource sound = Assert.Single(Play.OneShots());
        Assert.Contains(sound.clip, health.CollisionAudioClips);
        Assert.Equal(_player.transform.position, sound.transform.position);
    }

    [Fact]
    public void SoftCollisionOnlySoundsAndCitizenOrRoadCollisionsAreIgnored()
    {
        StartRound();
        CarHealth health = _player.GetComponent<CarHealth>();
        // Speed 8 costs no hp but plays one sound. A Road-tagged collider and a citizen at speed
        // 30 then add neither damage nor sound, so the sound count stays at one.
        Hit(_player, _enemy.GetComponent<Collider>(), 8);
        Assert.Equal(100f, health.CurrentHp);
        Assert.Single(Play.OneShots());

        GameObject road = new GameObject("Road");
        road.tag = "Road";
        Hit(_player, road.AddComponent<Collider>(), 30);
        Hit(_player, Play.Find<HumanAi>().GetComponent<Collider>(), 30);
        Assert.Equal(100f, health.CurrentHp);
        Assert.Single(Play.OneShots());
    }

    [Fact]
    public void BrokenAiCarLosesItsBrainAndEngine()
    {
        StartRound();
        GameObject brain = _enemy.GetComponentInChildren<CarAi>().gameObject;
        EngineController engine = _enemy.GetComponent<EngineController>();
        // After 100 damage, the AI brain's object is off, and the engine gives no torque even with
        // the throttle set.
        _enemy.GetComponent<CarHealth>().ApplyDamage(100);
        Assert.False(brain.activeSelf);
        engine.setThrottle(1);
        Play.Seconds(0.04f);
        Assert.Equal(0f, engine.throttleWheels[0].motorTorque);
    }

    [Fact]
    public void PlayersDamagerRamsAiCarByClosingSpeedAndScoresTenfold()
    {
        StartRound();
        Damager damager = _player.GetComponentInChildren<Damager>();
        CarHealth enemyHealth = _enemy.GetComponent<CarHealth>();
        float mass = _player.GetComponent<Rigidbody>().mass;
        float otherMass = _enemy.GetComponent<Rigidbody>().mass;
        // The closing speed is 11 along the line from the damager to the enemy. The expected
        // damage takes 121, its square, times the player's share of the mass; the score is ten
        // times that damage truncated to an int.
        _player.GetComponent<Rigidbody>().velocity = (_enemy.transform.position - damager.transform.position).normalized * 11;

        damager.gameObject.SendMessage("OnTriggerEnter", _enemy.GetComponent<Collider>());
        float damage = 121 * mass / (otherMass + mass) * damager.DamageFactor;
        Assert.Equal(100 - damage, enemyHealth.CurrentHp, 3);
        Assert.Equal(((int)(damage * 10)).ToString(), _game.UiGame.ScoreText.text);
    }

    [Fact]
    public void DamagerCapsAiDamageAndLeavesCitizensOtherLayersAndWrecksAlone()
    {
        StartRound();
        Damager enemyDamager = _enemy.GetComponentInChildren<Damager>();
        // A closing speed of 100 would exceed the cap, so the player is expected to lose exactly
        // MAX_DAMAGE.
        _enemy.GetComponent<Rigidbody>().velocity = (_player.transform.position - enemyDamager.transform.position).normalized * 100;
        enemyDamager.gameObject.SendMessage("OnTriggerEnter", _player.GetComponent<Collider>());
        Assert.Equal(100f - Damager.MAX_DAMAGE, _player.GetComponent<CarHealth>().CurrentHp, 3);

        GameObject damager = _player.GetComponentInChildren<Damager>().gameObject;
        CarHealth enemyHealth = _enemy.GetComponent<CarHealth>();
        _player.GetComponent<Rigidbody>().velocity = (_enemy.transform.position - damager.transform.position).normalized * 10;
        // Three entries that should score nothing: a citizen, the enemy on layer 0, and the enemy
        // after it is wrecked. Its hp ends at 0 from ApplyDamage alone, and the score stays at 0.
        damager.SendMessage("OnTriggerEnter", Play.Find<HumanAi>().GetComponent<Collider>());
        _enemy.layer = 0;
        damager.SendMessage("OnTriggerEnter", _enemy.GetComponent<Collider>());
        _enemy.layer = Scenes.ActiveCarLayer;
        enemyHealth.ApplyDamage(100);
        damager.SendMessage("OnTriggerEnter", _enemy.GetComponent<Collider>());
        Assert.Equal(0f, enemyHealth.CurrentHp);
        Assert.Equal("0", _game.UiGame.ScoreText.text);
    }

    [Fact]
    public void HealthPackHealsPlayerPlaysItsClipAndGoesButAiCarsLeaveIt()
    {
        StartRound();
        HealthPack pack = Play.Find<HealthPack>();
        Vector3 facing = pack.transform.forward;
        // The pack's facing must change over 0.1 s.
        Play.Seconds(0.1f);
        Assert.NotEqual(facing, pack.transform.forward);

        // An AI car's collider entering the trigger leaves the pack in place.
        pack.gameObject.SendMessage("OnTriggerEnter", _enemy.GetComponent<Collider>());
        Play.Seconds(0.02f);
        Assert.True(pack);

        CarHealth health = _player.GetComponent<CarHealth>();
        health.ApplyDamage(50);
        // The player's wheel collider counts as the player: it heals by HealAmount, plays the
        // pack's clip once, and the pack is gone after a short wait.
        pack.gameObject.SendMessage("OnTriggerEnter", _player.GetComponentInChildren<WheelCollider>());
        Assert.Equal(50 + pack.HealAmount, health.CurrentHp);
        Assert.Same(pack.Clip, Assert.Single(Play.OneShots()).clip);
        Play.Seconds(0.02f);
        Assert.True(pack == null);
    }

    [Fact]
    public void FollowCameraKeepsBehindThePlayerAndShakesOnAHardHit()
    {
        StartRound();
        CameraController follow = Camera.main.GetComponent<CameraController>();
        Transform player = follow.Target;
        player.position += new Vector3(5, 0, 3);
        Play.Seconds(0.02f);
        // The camera should sit distance behind the target and Height above it, within 0.001. A
        // speed-20 hit moves it off that spot, and 0.2 s later it has settled back.
        Vector3 behind = player.position - player.forward * follow.distance + Vector3.up * follow.Height;
        Assert.True(Vector3.Distance(behind, follow.transform.position) < 0.001f);

        Hit(_player, _enemy.GetComponent<Collider>(), 20);
        Play.Seconds(0.02f);
        Assert.True(Vector3.Distance(behind, follow.transform.position) > 0.001f);
        Play.Seconds(0.2f);
        Assert.True(Vector3.Distance(behind, follow.transform.position) < 0.001f);
    }
}
