/*
 * Covers the garage and what it hands to a round. That means browsing cars with wrap-around,
 * buying or selecting them against GameProfile money, and keeping the profile across a separate
 * process. It also covers applying the chosen car's stats in Game and the turning display
 * platform. Clicks go through Play.Click, which runs a short frame after each one.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class GarageTests
{
    [Fact]
    public void GarageBrowsesWithWrapAndBuysOrSelectsCars()
    {
        Play.Load("Garage");
        Play.Seconds(0.1f);
        GarageController garage = Play.Find<GarageController>();
        // The starting car is already selected, so there is no buy button and the cost shows "-".
        Assert.True(garage.SelectedCarObject.activeSelf);
        Assert.False(garage.BuyButton.gameObject.activeSelf);
        Assert.Equal("-", garage.CostText.text);

        Play.Click("NextButton");
        Assert.Equal("Pickup", garage.CarNameText.text);
        Assert.Equal("$1,500", garage.CostText.text);
        Assert.Equal(0.6f, garage.ArmorSlider.value, 3);
        Assert.Equal(0.7f, garage.PowerSlider.value, 3);
        Assert.True(garage.BuyButtonLock.enabled);
        // Without enough money, buying is expected to leave the car unselected.
        Play.Click("BuyButton");
        Assert.False(garage.SelectedCarObject.activeSelf);

        GameProfile.Money = 2000;
        Play.Click("BuyButton");
        Assert.True(garage.SelectedCarObject.activeSelf);
        // 2000 − 1500 leaves $500, and index 1, the Pickup, is selected.
        Assert.Equal("$500", Play.Named<UnityEngine.UI.Text>("Balance").text);
        Assert.Equal(1, GameProfile.SelectedCar);

        // From index 1, two steps back wrap past 0 to the last car, the Truck; one step forward
        // then wraps to index 0.
        Play.Click("PrevButton");
        Play.Click("PrevButton");
        Assert.Equal("Truck", garage.CarNameText.text);
        Play.Click("NextButton");
        // Index 0 is selected without charge, so money stays at 500.
        Play.Click("BuyButton");
        Assert.Equal(0, GameProfile.SelectedCar);
        Assert.Equal(500, GameProfile.Money);
    }

    [Fact]
    public void MoneySelectionAndBoughtCarsSurviveARestart()
    {
        Play.Load("Garage");
        Play.Seconds(0.1f);
        GameProfile.Money = 6000;
        Play.Click("NextButton");
        Play.Click("BuyButton");

        // Runs this test assembly again as its own process with a scene name and run time, and
        // points it at the same persistent data path through the environment. What it prints is
        // then read back.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Scenes).Assembly.Location + "\" Garage 0.1");
        start.RedirectStandardOutput = true;
        start.Environment["PERSISTENT_DATA_PATH"] = Application.persistentDataPath;
        Process restart = Process.Start(start);
        string printed = restart.StandardOutput.ReadToEnd();
        restart.WaitForExit();
        Assert.Contains("CarName: Pickup" + Environment.NewLine + "Cost: -", printed);
        // 6000 less the 1500 Pickup leaves $4,500, and the bought Pickup shows cost "-".
        Assert.Contains("Balance: $4,500", printed);
    }

    private static GarageCar Car(string name)
    {
        // Returns the GarageCar with that Name, or null if none matches.
        return Array.Find(UnityEngine.Object.FindObjectsOfType<GarageCar>(), delegate (GarageCar car) { return car.Name == name; });
    }

    [Fact]
    public void GameCarsWearTheirGarageCarWithItsMassDamageArmourAndScale()
    {
        Play.Reset(2);
        GameProfile.SelectedCar = 2;
        EngineLoop.Load("Game");
        Play.Seconds(0.1f);
        GameObject player = Play.Find<GameController>().Player;
        GarageCar truck = Car("Truck");
        Assert.Equal(truck.CarPrefab.name + "(Clone)", player.GetComponent<CarPreselecter>().Car.transform.GetChild(0).name);
        Assert.Equal(truck.Mass, player.GetComponent<Rigidbody>().mass);
        // The player deals damage at Damage × 0.01 and takes it at 1 / (Armor × 2), while AI cars
        // use Damage × 0.005 and 1 / Armor. That gives the player twice the damage dealt and half
        // the damage taken.
        Assert.Equal(truck.Damage * 0.01f, player.GetComponentInChildren<Damager>().DamageFactor, 4);
        Assert.Equal(1f / (truck.Armor * 2), player.GetComponent<CarHealth>().DamageFactor, 4);
        // Camera distance is expected to shrink as GarageScale grows, their product being 8.
        Assert.Equal(8f, Camera.main.GetComponent<CameraController>().distance * truck.GarageScale, 3);

        foreach (CarAi ai in UnityEngine.Object.FindObjectsOfType<CarAi>())
        {
            Transform car = ai.transform.root;
            string model = car.GetComponent<CarPreselecter>().Car.transform.GetChild(0).name;
            // AI cars are expected to be either a Hatchback or a Pickup; the model name picks
            // which GarageCar to compare against.
            GarageCar garageCar = Car(model == "HatchbackModel(Clone)" ? "Hatchback" : "Pickup");
            Assert.Equal(garageCar.CarPrefab.name + "(Clone)", model);
            Assert.Equal(garageCar.Mass, car.GetComponent<Rigidbody>().mass);
            Assert.Equal(garageCar.Damage * 0.005f, car.GetComponentInChildren<Damager>().DamageFactor, 4);
            Assert.Equal(1f / garageCar.Armor, car.GetComponent<CarHealth>().DamageFactor, 4);
        }
    }

    [Fact]
    public void PlatformSpinsByItselfAndADragTurnsItAndFlipsTheSpin()
    {
        Play.Load("Garage");
        PlatformRotationController platform = Play.Find<PlatformRotationController>();
        Transform stand = platform.Platform.transform;
        Play.Seconds(1);
        float spun = Yaw(stand);
        Assert.True(spun > 5);

        PointerEventData drag = new PointerEventData();
        drag.delta = new Vector2(30, 0);
        platform.OnDrag(drag);
        // A drag of 30 along x turns the platform 30 degrees at once and reverses its spin.
        Assert.Equal(spun + 30, Yaw(stand), 1);
        Assert.True(platform.RotationSpeed < 0);
        Play.Seconds(1);
        Assert.True(Yaw(stand) < spun + 25);
    }

    private static float Yaw(Transform transform)
    {
        // Heading in degrees from the forward vector's x and z, in the range -180 to 180.
        return (float)(Math.Atan2(transform.forward.x, transform.forward.z) * 180 / Math.PI);
    }
}
