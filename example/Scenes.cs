// The host's scenes: Menu, Garage and Game built in code, as the engine's scene files would hold
// them, with the prefab assets and layers they use. Models are blank placeholders.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the Menu, Garage and Game scenes in code. Register must run before EngineLoop.Load,
/// because it fills EngineLoop.Scenes with these builders under their names. The private helpers
/// put objects together from parents, local positions and components.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Trigger puts trigger objects on this layer. CarAi's RaycastLayers of 257 leaves out bit 2,
    /// so rays aimed at those layers miss these triggers.
    /// </summary>
    public const int IgnoreRaycastLayer = 2;
    /// <summary>
    /// Car roots and wheels use this layer. Damager and AIPlayerSensor look for it with
    /// DetectLayers 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int ActiveCarLayer = 8;

    public static void Register()
    {
        // LayerMask.Names is indexed by layer number, so the names are written at 0, 2 and 8.
        LayerMask.Names[0] = "Default";
        LayerMask.Names[IgnoreRaycastLayer] = "Ignore Raycast";
        LayerMask.Names[ActiveCarLayer] = "ActiveCar";
        // The keys are spelled the same as the Constants.Scenes members Menu, Garage and Game.
        EngineLoop.Scenes["Menu"] = Menu;
        EngineLoop.Scenes["Garage"] = Garage;
        EngineLoop.Scenes["Game"] = Game;
    }

    /// <summary>
    /// Play loads Game with MenuState None. The garage button loads Garage with MenuState MainMenu.
    /// </summary>
    public static void Menu()
    {
        MainCamera();
        Transform canvas = Canvas();
        SceneButton("PlayButton", canvas, Constants.Scenes.Game, Constants.MenuState.None);
        SceneButton("GarageButton", canvas, Constants.Scenes.Garage, Constants.MenuState.MainMenu);
    }

    public static void Garage()
    {
        MainCamera();
        Transform canvas = Canvas();
        // A null parent makes the GarageController a root object.
        GarageController garage = Child("GarageController", null).AddComponent<GarageController>();
        garage.DamageSlider = Child("DamageSlider", canvas).AddComponent<Slider>();
        garage.ArmorSlider = Child("ArmorSlider", canvas).AddComponent<Slider>();
        garage.PowerSlider = Child("PowerSlider", canvas).AddComponent<Slider>();
        garage.CarNameText = Label("CarName", canvas, "");
        garage.CostText = Label("Cost", canvas, "");
        // CarStand is a root object with a Placeholder child. The platform rotation below turns it
        // at RotationSpeed 10.
        garage.CarGameObject = Child("CarStand", null);
        Child("Placeholder", garage.CarGameObject.transform);
        garage.SelectedCarObject = Child("SelectedBadge", canvas);
        garage.BuyButtonLock = Child("BuyLock", canvas).AddComponent<Image>();
        garage.GarageCars = GarageCars();

        // MoneyController and its Text sit on the same Balance object.
        MoneyController money = Child("Balance", canvas).AddComponent<MoneyController>();
        money.BalanceOutputText = money.gameObject.AddComponent<Text>();

        PlatformRotationController platform = Child("PlatformRotation", canvas).AddComponent<PlatformRotationController>();
        platform.Platform = garage.CarGameObject;
        platform.RotationSpeed = 10;

        ClickButton("NextButton", canvas, garage.NextCar);
        ClickButton("PrevButton", canvas, garage.PrevCar);
        // BuyCurrentCar is added first, then money.UpdateText, so a click on Buy also rewrites the
        // balance text.
        garage.BuyButton = ClickButton("BuyButton", canvas, garage.BuyCurrentCar);
        garage.BuyButton.onClick.AddListener(money.UpdateText);
        SceneButton("BackButton", canvas, Constants.Scenes.Menu, Constants.MenuState.None);
    }

    /// <summary>
    /// GarageCars is built first because both the AI car prefab and the player's CarPreselecter
    /// refer to it. The follow camera comes before the cars, since Car hands it to CarHealth and
    /// CarPreselecter.
    /// </summary>
    public static void Game()
    {
        GameObject garageCars = GarageCars();
        CameraController followCamera = MainCamera().AddComponent<CameraController>();
        Child("SoundManager", null).AddComponent<SoundManager>();
        // 8 waypoints at radius 40 and 6 respawn points at radius 20, all on circles around the
        // origin.
        Transform waypoints = Points("Waypoints", 8, 40);
        Transform respawnPoints = Points("RespawnPoints", 6, 20);
        Child("Arena", null).AddComponent<LevelController>().Waypoints = waypoints;

        // The health pack sits 10 ahead of the origin, tagged Bonus, with a trigger of radius 1 on
        // the Ignore Raycast layer. It heals 30 and spins at speed 2.
        GameObject healthPack = Child("HealthPack", null, new Vector3(0, 0, 10));
        healthPack.tag = "Bonus";
        Trigger(healthPack, 1);
        HealthPack pack = healthPack.AddComponent<HealthPack>();
        pack.HealAmount = 30;
        pack.Clip = Clip("heal");
        healthPack.AddComponent<Rotator>().RotationSpeed = 2;

        GameController game = Child("GameController", null).AddComponent<GameController>();
        game.gameObject.AddComponent<CameraDistanceOptimizer>();
        game.RespawnPoints = respawnPoints;
        game.Waypoints = waypoints;
        game.AiCarsColor = new Color[] { new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.9f), new Color(0.1f, 0.7f, 0.2f) };
        game.PlayerColor = new Color(1f, 0.85f, 0f);
        game.CitizenCount = 6;
        game.MaxEnemyCount = 5;
        game.SecondsLeft = 60;
        game.FollowCamera = followCamera;
        // A null GameController sends Car down its AI path, so the prefab is an inactive AI car.
        // EngineLoop.Asset keeps it as a prefab asset.
        game.AIPrefab = EngineLoop.Asset(Car("AiCar", garageCars, null, null));
        game.CitizanPrefab = EngineLoop.Asset(Citizen());
        // Passing the GameController makes this the player's car: tagged Player, with SphereMove
        // and an AiTarget.
        game.Player = Car("Player", garageCars, game, followCamera);
        followCamera.Target = game.Player.transform;

        Transform canvas = Canvas();
        UIGame ui = canvas.gameObject.AddComponent<UIGame>();
        ui.TimeText = Label("Time", canvas, "");
        ui.ScoreText = Label("Score", canvas, "0");
        ui.ProgressSlider = Child("Progress", canvas).AddComponent<Slider>();
        // Both end panels are built and then switched off. UIGame.Loose and UIGame.Complete switch
        // them back on.
        ui.LoosePanel = Child("LoosePanel", canvas);
        Label("LooseTitle", ui.LoosePanel.transform, "Wrecked");
        ui.LoosePanel.SetActive(false);
        ui.CompletePanel = Child("CompletePanel", canvas);
        ui.WinnerStars = ui.CompletePanel.AddComponent<WinnerStarsController>();
        ui.WinnerStars.Stars = new GameObject[] { Child("Star1", ui.CompletePanel.transform), Child("Star2", ui.CompletePanel.transform), Child("Star3", ui.CompletePanel.transform) };
        ScoreToMoneyController scoreToMoney = ui.CompletePanel.AddComponent<ScoreToMoneyController>();
        scoreToMoney.ScoreText = Label("RoundScore", ui.CompletePanel.transform, "");
        scoreToMoney.MoneyText = Label("Money", ui.CompletePanel.transform, "");
        scoreToMoney.AddScoreVisibleTime = 1;
        ui.CompletePanel.SetActive(false);
        game.UiGame = ui;
        game.ScoreToMoneyController = scoreToMoney;

        // This object is made with a RectTransform because its transform is cast to RectTransform
        // below. Its local position of 50 up the canvas puts the popup above the centre.
        GameObject addScoreLabel = new GameObject("AddScoreLabel", typeof(RectTransform));
        addScoreLabel.transform.parent = canvas;
        addScoreLabel.transform.localPosition = new Vector3(0, 50, 0);
        addScoreLabel.AddComponent<AudioSource>().clip = Clip("dzink");
        game.UiGameLocal = Child("ScorePopup", canvas).AddComponent<UIGameLocal>();
        game.UiGameLocal.AddScoreLabel = (RectTransform)addScoreLabel.transform;
        game.UiGameLocal.AddScoreText = addScoreLabel.AddComponent<Text>();

        // The speed meter tops out at 200. The rpm meter's 1 matches the 0..1 fraction
        // EngineController.CalcRPMValue returns.
        game.VelocityMeter = Meter("SpeedMeter", canvas, 200);
        game.RpmMeter = Meter("RpmMeter", canvas, 1);
        game.GearVisulizer = Child("Gear", canvas).AddComponent<GearVisulizer>();
        game.GearVisulizer.OutputText = game.GearVisulizer.gameObject.AddComponent<Text>();
        game.GearVisulizer.ReverseColor = Color.red;
        game.GearVisulizer.FrontColor = Color.white;

        // Only the player branch of Car adds SphereMove, so this lookup depends on game.Player
        // having been built with the GameController.
        SphereMove drive = game.Player.GetComponent<SphereMove>();
        VerticalInput vertical = Child("Pedals", canvas).AddComponent<VerticalInput>();
        EventTrigger throttle = Child("ThrottlePedal", canvas).AddComponent<EventTrigger>();
        // Each pedal event sets the same flag on SphereMove and VerticalInput, and the matching
        // release clears both, so the car and the pedal display stay in step.
        throttle.PointerDown.AddListener(delegate { drive.ThrottleDown = true; vertical.ThrottleDown = true; });
        throttle.PointerUp.AddListener(delegate { drive.ThrottleDown = false; vertical.ThrottleDown = false; });
        EventTrigger brake = Child("BrakePedal", canvas).AddComponent<EventTrigger>();
        brake.PointerDown.AddListener(delegate { drive.BreakDown = true; vertical.BreakDown = true; });
        brake.PointerUp.AddListener(delegate { drive.BreakDown = false; vertical.BreakDown = false; });
    }

    // Three cars; the Pickup has Power 0, so its model carries the engine the garage reads.
    public static GameObject GarageCars()
    {
        GameObject cars = new GameObject("GarageCars");
        // Arguments are damage, armor, power, mass, cost and garage scale. The Pickup's power of 0
        // is what gives its model an EngineController.
        AddGarageCar(cars.transform, "Hatchback", 30, 40, 200, 900, 0, 1f);
        AddGarageCar(cars.transform, "Pickup", 60, 60, 0, 1600, 1500, 0.8f);
        AddGarageCar(cars.transform, "Truck", 90, 90, 450, 3000, 5000, 0.6f);
        // The whole GarageCars tree becomes one asset, shared by the garage and both car kinds.
        return EngineLoop.Asset(cars);
    }

    /// <summary>
    /// Each car is a GarageCar child of cars, holding its stats and a model asset. The model gets a
    /// renderer and a CarCenter marker at (0, 0.5, 0.3).
    /// </summary>
    private static void AddGarageCar(Transform cars, string name, float damage, float armor, float power, float mass, float cost, float garageScale)
    {
        GameObject model = new GameObject(name + "Model");
        model.AddComponent<Renderer>();
        Child("Center", model.transform, new Vector3(0, 0.5f, 0.3f)).AddComponent<CarCenter>();
        // Only a power of exactly 0 adds the engine. Its empty throttleWheels makes GetEngineRPM
        // return 0 and leaves no wheel to drive.
        if (power == 0)
        {
            EngineController engine = model.AddComponent<EngineController>();
            engine.throttleWheels = new WheelCollider[0];
            engine.maxTorque = 350;
        }
        GarageCar car = Child(name, cars).AddComponent<GarageCar>();
        car.CarPrefab = EngineLoop.Asset(model);
        car.Name = name;
        car.Damage = damage;
        car.Armor = armor;
        car.Power = power;
        car.Mass = mass;
        car.Cost = cost;
        car.GarageScale = garageScale;
    }

    // A car root on the ActiveCar layer with four wheels, engine, brakes, steering, health and a
    // Damager on the front. The player's is driven by SphereMove; an AI car's first child, inactive,
    // holds its brain, and the whole AI car is inactive until GameController spawns it.
    private static GameObject Car(string name, GameObject garageCars, GameController game, CameraController followCamera)
    {
        // A null game marks an AI car. Its Damager then gets no GameController.
        bool isAi = game == null;
        GameObject car = new GameObject(name);
        car.layer = ActiveCarLayer;
        Transform root = car.transform;
        // The brain is created before Body and the wheels, so it becomes the car's first child.
        GameObject brain = isAi ? Child("Ai", root) : null;
        GameObject body = Child("Body", root);
        Child("Placeholder", body.transform).AddComponent<Renderer>();
        // Order is front-left, front-right, rear-left, rear-right. Side -1/1 sets x and ahead ±1.4
        // sets z. Indices 2 and 3 drive, 0 and 1 steer, and all four brake.
        WheelCollider[] wheels = { Wheel("WheelFL", root, -1, 1.4f), Wheel("WheelFR", root, 1, 1.4f), Wheel("WheelRL", root, -1, -1.4f), Wheel("WheelRR", root, 1, -1.4f) };

        car.AddComponent<Rigidbody>().mass = 1000;
        car.AddComponent<Collider>().radius = 2;
        car.AddComponent<RootHelper>();
        EngineController engine = car.AddComponent<EngineController>();
        engine.throttleWheels = new WheelCollider[] { wheels[2], wheels[3] };
        BrakesController brakes = car.AddComponent<BrakesController>();
        brakes.Wheels = wheels;
        SteerWheelController steer = car.AddComponent<SteerWheelController>();
        steer.Wheels = new WheelCollider[] { wheels[0], wheels[1] };
        car.AddComponent<CarVisuals>().Body = body;

        CarHealth health = car.AddComponent<CarHealth>();
        health.CollisionAudioClips = new AudioClip[] { Clip("crash1"), Clip("crash2") };
        health.CameraController = followCamera;
        // CarHealth runs only on the player's car. AI cars keep it switched off.
        health.enabled = !isAi;
        GameObject hpLabel = Child("HpLabel", root, new Vector3(0, 2.5f, 0));
        hpLabel.AddComponent<InfoLabel>().HpText = hpLabel.AddComponent<Text>();

        CarPreselecter preselecter = car.AddComponent<CarPreselecter>();
        preselecter.Car = body;
        preselecter.GarageCars = garageCars;
        preselecter.CameraController = followCamera;
        preselecter.IsAiCar = isAi;

        // The Damager is a radius-1 trigger 2 units ahead of the car root, reacting only to the
        // ActiveCar layer.
        GameObject front = Child("Damager", root, new Vector3(0, 0, 2));
        Trigger(front, 1);
        Damager damager = front.AddComponent<Damager>();
        damager.DetectLayers = 1 << ActiveCarLayer;
        damager.GameController = game;

        if (!isAi)
        {
            car.tag = "Player";
            car.AddComponent<AiTarget>().Priority = 1;
            SphereMove move = car.AddComponent<SphereMove>();
            move.Engine = engine;
            move.BrakesController = brakes;
            move.SteerWheelController = steer;
            // The rear-left wheel, one of the two throttle wheels, is the player's control wheel.
            // BrakeTorque 1500 equals CarDriver's default.
            move.ControlWheel = wheels[2];
            move.BrakeTorque = 1500;
            return car;
        }

        CarDriver driver = brain.AddComponent<CarDriver>();
        driver.Engine = engine;
        driver.BrakesController = brakes;
        driver.SteerWheelController = steer;
        // Each call builds a fresh controller whose states start at WaypointTour.
        brain.AddComponent<Animator>().runtimeAnimatorController = AiBehaviorGeneral();
        CarAi ai = brain.AddComponent<CarAi>();
        // CarAi starts switched off, and both the brain and the car are deactivated below, so
        // nothing runs until the prefab is spawned and switched on.
        ai.enabled = false;
        ai.CarDriver = driver;
        ai.NavMeshAgent = Child("Navigator", brain.transform).AddComponent<NavMeshAgent>();
        // 1 | 1 << 8 = 257 covers the Default and ActiveCar layers.
        ai.RaycastLayers = 1 | 1 << ActiveCarLayer;
        GameObject sensor = Child("Sensor", brain.transform);
        sensor.tag = "Sensor";
        // The sensor is a radius-30 trigger on Ignore Raycast, tagged Sensor, reporting ActiveCar
        // objects to CarAi.
        Trigger(sensor, 30);
        AIPlayerSensor playerSensor = sensor.AddComponent<AIPlayerSensor>();
        playerSensor.CarAi = ai;
        playerSensor.DetectLayers = 1 << ActiveCarLayer;
        brain.SetActive(false);
        car.SetActive(false);
        return car;
    }

    private static WheelCollider Wheel(string name, Transform car, float side, float ahead)
    {
        // side gives x and ahead gives z in the car's local space. Each wheel is on the ActiveCar
        // layer with radius 0.4.
        GameObject wheel = Child(name, car, new Vector3(side, 0, ahead));
        wheel.layer = ActiveCarLayer;
        WheelCollider collider = wheel.AddComponent<WheelCollider>();
        collider.radius = 0.4f;
        return collider;
    }

    private static RuntimeAnimatorController AiBehaviorGeneral()
    {
        // Animator.Step takes the first matching transition in the order added. From WaypointTour
        // with both IsStacked and PlayerIsNear true, Stack wins. A state's hash is StringToHash of
        // "AiBehaviorGeneral." plus the state name.
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.name = "AiBehaviorGeneral";
        controller.Layer = "AiBehaviorGeneral";
        controller.DefaultState = "WaypointTour";
        controller.AddTransition("WaypointTour", "Stack", "IsStacked", true);
        controller.AddTransition("PlayerSmash", "Stack", "IsStacked", true);
        controller.AddTransition("WaypointTour", "PlayerSmash", "PlayerIsNear", true);
        controller.AddTransition("PlayerSmash", "WaypointTour", "PlayerIsNear", false);
        controller.AddTransition("Stack", "WaypointTour", "IsStacked", false);
        return controller;
    }

    // Inactive until spawned; its brain waits for GameController to switch it on.
    private static GameObject Citizen()
    {
        GameObject citizen = new GameObject("Citizen");
        citizen.tag = "Citizen";
        GameObject model = Child("Model", citizen.transform);
        Renderer skin = model.AddComponent<Renderer>();
        Bones(model.transform);
        GameObject shadow = Child("Shadow", citizen.transform);
        Child("Navigator", citizen.transform).AddComponent<NavMeshAgent>();
        citizen.AddComponent<Rigidbody>().mass = 70;
        // The first collider is the solid body. The second is a radius-2 trigger.
        citizen.AddComponent<Collider>();
        Collider stopTrigger = citizen.AddComponent<Collider>();
        stopTrigger.isTrigger = true;
        stopTrigger.radius = 2;
        Animator animator = citizen.AddComponent<Animator>();

        GameObject ragdoll = new GameObject("Ragdoll");
        // The ragdoll uses the same Bones names as the animated model, so parts can be matched by
        // name, as Utils.CopyTransforms does.
        Bones(ragdoll.transform);
        foreach (Transform bone in ragdoll.GetComponentsInChildren<Transform>())
        {
            // The Rigidbodies go on before the ragdoll is deactivated, because
            // GetComponentsInChildren without includeInactive skips inactive objects.
            bone.gameObject.AddComponent<Rigidbody>();
        }
        ragdoll.SetActive(false);
        RagdollController ragdollController = citizen.AddComponent<RagdollController>();
        ragdollController.RagdollModel = EngineLoop.Asset(ragdoll);
        ragdollController.AnimatedModel = model;
        ragdollController.SmashClips = new AudioClip[] { Clip("smash") };
        ragdollController.CrackClips = new AudioClip[] { Clip("crack") };

        // The view check watches the skin renderer and can switch off the animator and the shadow
        // object.
        MainCameraViewOptimization view = citizen.AddComponent<MainCameraViewOptimization>();
        view.CheckRenderer = skin;
        view.AnimatorToDisable = animator;
        view.GameObjectToDisable = new GameObject[] { shadow };

        HumanAi human = citizen.AddComponent<HumanAi>();
        human.Animator = animator;
        // HumanAi starts switched off and the citizen inactive.
        human.enabled = false;
        citizen.SetActive(false);
        return citizen;
    }

    private static void Bones(Transform model)
    {
        // "Hips" matches HumanBodyBones.Hips.ToString(), so Animator.GetBoneTransform finds this
        // part. Spine sits 0.3 above it.
        GameObject hips = Child("Hips", model, new Vector3(0, 1, 0));
        Child("Spine", hips.transform, new Vector3(0, 0.3f, 0));
    }

    // Points on a circle about the origin, each facing the centre.
    private static Transform Points(string name, int count, float radius)
    {
        Transform points = new GameObject(name).transform;
        for (int i = 0; i < count; i++)
        {
            // For count 8 and radius 40, point 2 has yaw 90°, so it sits at about (40, 0, 0). The
            // extra 180° turn makes it face back toward the origin.
            Quaternion facing = Quaternion.Euler(0, i * 360f / count, 0);
            // Points are named after the group plus the index, such as Waypoints2.
            Child(name + i, points, facing * Vector3.forward * radius).transform.rotation = facing * Quaternion.Euler(0, 180, 0);
        }
        return points;
    }

    private static VelocityMeter Meter(string name, Transform canvas, float maxVelocity)
    {
        // The needle is a child of the meter. It sweeps up to 240° with smoothing 5.
        VelocityMeter meter = Child(name, canvas).AddComponent<VelocityMeter>();
        meter.meterArrow = Child("Needle", meter.transform);
        meter.maxAngle = 240;
        meter.MaxVelocity = maxVelocity;
        meter.smooth = 5;
        return meter;
    }

    private static GameObject MainCamera()
    {
        GameObject camera = new GameObject("Main Camera");
        // The MainCamera tag is what Camera.main looks for, together with the camera being
        // enabled.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().farClipPlane = 100;
        return camera;
    }

    private static Transform Canvas()
    {
        // Canvas roots carry a RectTransform, and UI children are parented under them.
        return new GameObject("Canvas", typeof(RectTransform)).transform;
    }

    private static GameObject Child(string name, Transform parent)
    {
        return Child(name, parent, Vector3.zero);
    }

    private static GameObject Child(string name, Transform parent, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        // The local position is set after parenting, so it is relative to the parent. With a null
        // parent it is a world position.
        child.transform.parent = parent;
        child.transform.localPosition = localPosition;
        return child;
    }

    private static Text Label(string name, Transform parent, string text)
    {
        Text label = Child(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button ClickButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Child(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    private static void SceneButton(string name, Transform parent, Constants.Scenes scene, Constants.MenuState menuState)
    {
        GameObject button = Child(name, parent);
        LoadSceneButtonController controller = button.AddComponent<LoadSceneButtonController>();
        controller.SceneToLoad = scene;
        controller.MenuState = menuState;
        // The button's click is forwarded to LoadSceneButtonController.Click, which holds the
        // target scene and menu state.
        button.AddComponent<Button>().onClick.AddListener(controller.Click);
    }

    private static void Trigger(GameObject go, float radius)
    {
        // Trigger objects go on Ignore Raycast, with a trigger collider of the given radius.
        go.layer = IgnoreRaycastLayer;
        Collider trigger = go.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.radius = radius;
    }

    private static AudioClip Clip(string name)
    {
        // An empty clip, identified only by its name.
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }
}
