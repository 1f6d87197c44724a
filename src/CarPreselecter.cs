/*
 * Replaces the placeholder model under Car with a garage car prefab and tunes the car from that
 * entry. Awake spawns a copy of the GarageCars holder, picks the saved player choice or, for AI, a
 * random entry, and swaps in the prefab; Start then reads the same entry for camera distance, mass
 * and damage factors.
 */
using UnityEngine;

public class CarPreselecter : MonoBehaviour
{
    public GameObject Car;
    public GameObject GarageCars;

    public CameraController CameraController;

    public bool IsAiCar = false;

    private GarageCar _car;


    private void Awake()        //нужно вытащить тип машинки, выбранный игроком и превратиться в нее.
    {
        GarageCars = Instantiate(GarageCars) as GameObject;

        GarageCar[] carsPrefab = GarageCars.GetComponentsInChildren<GarageCar>();
        if (IsAiCar)
        {
            // The int Range excludes its top, so level 2 with five cars gives index 0 or 1.
            int carIndex = Random.Range(0, Mathf.Min(MApplication.CurrentLevel, carsPrefab.Length));
            Debug.Log("CarIndex = " + carIndex + " " + MApplication.CurrentLevel + "/" + carsPrefab.Length);
            _car = carsPrefab[carIndex];
        }
        else
        {
            _car = carsPrefab[GameProfile.SelectedCar];
        }
        Transform origin = Car.transform.GetChild(0);
        GameObject newCarModel = Instantiate(_car.CarPrefab, origin.position, origin.rotation)as GameObject;
        newCarModel.transform.parent = Car.transform;

        Destroy(origin.gameObject);
        newCarModel.SetActive(true);
    }

    private void Start()
    {
        if (CameraController != null)
        {
            CameraController.distance *= 1f/_car.GarageScale;
        }

        Transform myCar = Utils.ParentWithRigid(Car.transform);
        myCar.rigidbody.mass = _car.Mass;
        Damager damager = myCar.gameObject.GetComponentInChildren<Damager>();
        if (damager != null)
        {
            damager.DamageFactor = _car.Damage*0.01f*(IsAiCar ? 0.5f : 1f);
        }
        CarHealth carHealth = myCar.GetComponentInChildren<CarHealth>();
        if (carHealth != null)
        {
            // Armor is doubled for the player: Armor 4 gives 0.125 for the player and 0.25 for AI.
            carHealth.DamageFactor = 1f / (_car.Armor * (IsAiCar ? 1 : 2));
        }
    }
}
