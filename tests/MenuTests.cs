/*
 * Checks that menu buttons change scenes and keep the menu state. It also checks that InitLevel
 * reactivates a level and that RootHelper finds the Rigidbody beneath it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void ButtonShowsAnAdLoadsItsSceneAtFrameEndAndKeepsOrSetsMenuState()
    {
        Play.Load("Menu");
        LoadSceneButtonController garageButton = Play.Named<LoadSceneButtonController>("GarageButton");
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured to see the ad call; the finally block restores it even if the
        // click throws.
        Console.SetOut(log);
        try
        {
            garageButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("AdsManager", log.ToString());
        // The button still exists right after the click and is destroyed after the next frame, so
        // the scene changes at frame end.
        Assert.True(garageButton);
        Play.Seconds(0.02f);
        Assert.True(garageButton == null);
        Assert.Equal(Constants.MenuState.MainMenu, MApplication.MenuState);
        Play.Seconds(0.1f);
        Assert.Equal("Hatchback", Play.Find<GarageController>().CarNameText.text);

        Play.Click("BackButton");
        // Back returns to a menu that has PlayButton, with the menu state unchanged.
        Assert.NotNull(Play.Named<LoadSceneButtonController>("PlayButton"));
        Assert.Equal(Constants.MenuState.MainMenu, MApplication.MenuState);
    }

    [Fact]
    public void LevelSwitchesOnAndRootHelperFindsItsRigidbody()
    {
        Play.Load("Game");
        Play.Seconds(0.1f);
        LevelController level = Play.Find<LevelController>();
        Assert.Same(Play.Find<GameController>().Waypoints, level.Waypoints);
        level.gameObject.SetActive(false);
        level.InitLevel();
        Assert.True(level.gameObject.activeSelf);

        GameObject player = Play.Find<GameController>().Player;
        Assert.Same(player.GetComponent<Rigidbody>(), player.GetComponent<RootHelper>().Rigidbody);
        GameObject holder = new GameObject("Holder");
        GameObject child = new GameObject("Child");
        child.transform.parent = holder.transform;
        Rigidbody body = child.AddComponent<Rigidbody>();
        // A RootHelper on a bare parent is expected to find a Rigidbody on its child.
        Assert.Same(body, holder.AddComponent<RootHelper>().Rigidbody);
    }
}
