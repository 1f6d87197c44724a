/*
 * Checks a Game round from spawn to its end: where cars and citizens appear, when their AI wakes,
 * and how the clock, broken enemies and a broken player end the round. It also checks how score is
 * paid and shown. Each test loads through Play, which resets shared state, then advances the loop
 * in steps that land just before and just after each timed event.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameRoundTests
{
    /// <summary>
    /// GetComponentsInChildren also returns the parent itself, so it is skipped and only
    /// descendants' world positions are kept.
    /// </summary>
    private static List<Vector3> ChildPositions(Transform parent)
    {
        List<Vector3> positions = new List<Vector3>();
        foreach (Transform child in parent.GetComponentsInChildren<Transform>())
        {
            if (child != parent)
            {
                positions.Add(child.position);
            }
        }
        return positions;
    }

    [Fact]
    public void RoundSpawnsEnemiesCitizensAndPlayerAndWakesBrainsASecondLater()
    {
        Play.Load("Game");
        GameController game = Play.Find<GameController>();
        Play.Seconds(0.9f);

        CarAi[] enemies = Object.FindObjectsOfType<CarAi>();
        HumanAi[] citizens = Object.FindObjectsOfType<HumanAi>();
        List<Vector3> respawns = ChildPositions(game.RespawnPoints);
        List<Vector3> waypoints = ChildPositions(game.Waypoints);
        List<Vector3> taken = new List<Vector3>();
        // Each enemy must stand on a respawn point no other enemy holds and get a copy of every
        // waypoint. It must wear one of the AI colours and still be disabled at 0.9 s.
        Assert.Equal(2, enemies.Length);
        foreach (CarAi enemy in enemies)
        {
            Transform car = enemy.transform.root;
            Assert.Contains(car.position, respawns);
            Assert.DoesNotContain(car.position, taken);
            taken.Add(car.position);
            Assert.Equal(waypoints.Count, enemy.Waypoints.Count);
            Assert.Contains(car.GetComponent<CarVisuals>().Body.GetComponentInChildren<Renderer>().material.color, game.AiCarsColor);
            Assert.False(enemy.enabled);
        }
        Assert.Equal(game.CitizenCount, citizens.Length);
        foreach (HumanAi citizen in citizens)
        {
            // Citizens only need to be within 4.25 units of some waypoint, not on it.
            Assert.Contains(waypoints, delegate (Vector3 point) { return Vector3.Distance(point, citizen.transform.position) < 4.25f; });
            Assert.False(citizen.enabled);
        }

        Transform player = game.Player.transform;
        Assert.Contains(player.position, respawns);
        Assert.DoesNotContain(player.position, taken);
        Assert.Equal(game.PlayerColor, game.Player.GetComponent<CarVisuals>().Body.GetComponentInChildren<Renderer>().material.color);
        EngineController engine = game.Player.GetComponent<EngineController>();
        // The meters and gear display are expected to be wired to the player's engine and its
        // first throttle wheel.
        Assert.Same(engine.throttleWheels[0], game.VelocityMeter.wheel);
        Assert.Same(engine, game.RpmMeter.engine);
        Assert.Same(engine, game.GearVisulizer.Engine);

        Play.Seconds(0.2f);
        Assert.All(enemies, delegate (CarAi enemy) { Assert.True(enemy.enabled); });
        Assert.All(citizens, delegate (HumanAi citizen) { Assert.True(citizen.enabled); });

        // The level raises the count up to MaxEnemyCount.
        Play.Reset(4);
        // EngineLoop.Load is called directly because Play.Load would set the level back to 1.
        EngineLoop.Load("Game");
        Play.Seconds(0.1f);
        Assert.Equal(5, Object.FindObjectsOfType<CarAi>().Length);
    }

    [Fact]
    public void ClockRunningOutWinsPaysOnceAndPauses()
    {
        Play.Load("Game");
        GameController game = Play.Find<GameController>();
        game.SecondsLeft = 3;
        Play.Seconds(1.1f);
        Assert.Equal("00:01", game.UiGame.TimeText.text);

        game.AddScore(500);
        Play.Seconds(0.1f);
        Assert.Equal(0.5f, game.UiGame.ProgressSlider.value, 3);

        // When the clock runs out the round is won: the complete panel is up, time scale is 0, one
        // star is lit and the score is paid into the profile.
        Play.Seconds(2);
        Assert.Equal("00:00", game.UiGame.TimeText.text);
        Assert.True(game.UiGame.CompletePanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(game.UiGame.WinnerStars.Stars[0].activeSelf);
        Assert.False(game.UiGame.WinnerStars.Stars[1].activeSelf);
        Assert.Equal(500, GameProfile.Money);

        // The money counter reads $0 at 1.6 s and $500 by 3 s, while the profile stays at 500, so
        // counting up on screen adds nothing more.
        Play.Seconds(1.6f);
        Assert.Equal("$0", game.ScoreToMoneyController.MoneyText.text);
        Play.Seconds(1.4f);
        Assert.Equal("$500", game.ScoreToMoneyController.MoneyText.text);
        Assert.Equal("0", game.ScoreToMoneyController.ScoreText.text);
        Assert.Equal(500, GameProfile.Money);
    }

    [Fact]
    public void BreakingEveryEnemyWinsASecondLater()
    {
        Play.Load("Game");
        GameController game = Play.Find<GameController>();
        Play.Seconds(1.2f);

        CarAi[] enemies = Object.FindObjectsOfType<CarAi>();
        CarHealth first = enemies[0].transform.root.GetComponent<CarHealth>();
        first.ApplyDamage(100);
        // A wreck that is hit again does not count twice.
        first.ApplyDamage(100);
        // With two enemies, a wreck counted twice would already have won by this point.
        Play.Seconds(1.1f);
        Assert.False(game.UiGame.CompletePanel.activeSelf);

        enemies[1].transform.root.GetComponent<CarHealth>().ApplyDamage(100);
        // The win is expected one second after the last enemy breaks, absent at 0.9 s and shown by
        // 1.1 s, with most of the clock left.
        Play.Seconds(0.9f);
        Assert.False(game.UiGame.CompletePanel.activeSelf);
        Play.Seconds(0.2f);
        Assert.True(game.UiGame.CompletePanel.activeSelf);
        Assert.True(game.SecondsLeft > 50);
    }

    [Fact]
    public void PlayerAtZeroHpLosesASecondLater()
    {
        Play.Load("Game");
        GameController game = Play.Find<GameController>();
        Play.Seconds(0.1f);

        // 150 damage takes the player to zero; the lose panel and a paused game are expected
        // between 0.9 and 1.1 s later.
        game.Player.GetComponent<CarHealth>().ApplyDamage(150);
        Play.Seconds(0.9f);
        Assert.False(game.UiGame.LoosePanel.activeSelf);
        Play.Seconds(0.2f);
        Assert.True(game.UiGame.LoosePanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void ScorePopupAddsUpRisesAndClears()
    {
        Play.Load("Game");
        GameController game = Play.Find<GameController>();
        RectTransform label = game.UiGameLocal.AddScoreLabel;
        float startY = label.localPosition.y;
        Play.Seconds(0.1f);

        game.AddScore(40);
        Play.Seconds(0.5f);
        // A second gain while the popup shows adds to it, so 40 and 60 read as "+100" and the
        // label rises more than 50 units.
        game.AddScore(60);
        Play.Seconds(1.5f);
        Assert.Equal("100", game.UiGame.ScoreText.text);
        Assert.Equal("+100", game.UiGameLocal.AddScoreText.text);
        Assert.True(label.localPosition.y > startY + 50);

        // Once the popup runs out its text is empty and the label is back at its starting height.
        Play.Seconds(1.6f);
        Assert.Equal("", game.UiGameLocal.AddScoreText.text);
        Assert.Equal(startY, label.localPosition.y);
    }
}
