/*
 * Loads each of the three scenes, runs it for five seconds and expects scripts still in the world.
 */
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Theory]
    [InlineData("Menu")]
    [InlineData("Garage")]
    [InlineData("Game")]
    public void SceneLoadsAndRunsFrames(string scene)
    {
        Play.Load(scene);
        Play.Seconds(5);
        Assert.NotEmpty(Object.FindObjectsOfType<MonoBehaviour>());
    }
}
