/*
 * Runs the car selection screen: Awake spawns the car set and rebuilds a short saved ownership
 * list, and each browse or purchase goes through DrawCarStats, which redraws stats, price, buy
 * lock and a fresh model. GameProfile.BoughtCars holds boxed booleans indexed like the child
 * GarageCar array, so both orders must match.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageController : MonoBehaviour
{
  public Slider DamageSlider;
  public Slider ArmorSlider;
  public Slider PowerSlider;
  public Text CostText;

  public Text CarNameText;

  public GameObject CarGameObject;
  public GameObject SelectedCarObject;
  public Image BuyButtonLock;

  public Button BuyButton;

  public GameObject GarageCars;
  private GarageCar[] _garageCars;

  private int _currentCarIndex = 0;

  void Awake()
  {
    // Swaps the prefab reference for a live copy whose children supply the GarageCar list.
    GarageCars = (GameObject)Instantiate(GarageCars);
    _garageCars = GarageCars.GetComponentsInChildren<GarageCar>();
    _currentCarIndex = GameProfile.SelectedCar;

    var BoughtCars = GameProfile.BoughtCars;

    // A shorter saved list is rebuilt with only the first car owned; e.g. 2 flags for 4 cars
    // become [true, false, false, false].
    if (BoughtCars.Count < _garageCars.Length)
    {
      BoughtCars = new System.Collections.Generic.List<object>();

      foreach (GarageCar garageCar in _garageCars)
      {
        BoughtCars.Add(false);
      }

      BoughtCars[0] = true;
      GameProfile.BoughtCars = BoughtCars;
    }
  }

	void Start ()
	{
	  DrawCarStats(_currentCarIndex);
	}

  void DrawCarStats(int carIndex)
  {
    SelectedCarObject.SetActive(carIndex == GameProfile.SelectedCar);
    BuyButton.gameObject.SetActive(carIndex != GameProfile.SelectedCar);

    GarageCar garageCar = _garageCars[carIndex];

    ArmorSlider.value = garageCar.ArmorRatio;
    DamageSlider.value = garageCar.DamageRatio;
    PowerSlider.value = garageCar.GetPowerRatio();

    CarNameText.text = garageCar.Name;

    var boughtCars = GameProfile.BoughtCars;
    var curCost = 0;
    if ((bool)boughtCars[_currentCarIndex])
    {
      CostText.text = "-";
    }
    else
    {
      CostText.text = "$" + garageCar.Cost.ToString("N0");
      curCost = (int)garageCar.Cost;
    }

    // An owned car counts as costing 0 here, so the lock shows only for unowned cars the player
    // cannot afford.
    if (GameProfile.Money < curCost)
    {
      BuyButtonLock.enabled = true;
    }
    else
    {
      BuyButtonLock.enabled = false;
    }

    // If CarGameObject has only this child, each redraw uses the previous model as the anchor and
    // then destroys it, so one car stays shown.
    Transform resetTransform = CarGameObject.transform.GetChild(0);
    resetTransform.localPosition = Vector3.zero;

    GameObject instantiatedCarPrefab = (GameObject)Instantiate(garageCar.CarPrefab, resetTransform.position, resetTransform.rotation);
    instantiatedCarPrefab.transform.parent = CarGameObject.transform;
    instantiatedCarPrefab.transform.localScale *= garageCar.GarageScale;
    instantiatedCarPrefab.SetActive(true);

    CarCenter carCenter = instantiatedCarPrefab.GetComponentInChildren<CarCenter>();
    if (carCenter != null)
    {
      // Moves the model back by its CarCenter offset, rotated and scaled like the model, so that
      // centre lands on the anchor.
      instantiatedCarPrefab.transform.position = instantiatedCarPrefab.transform.position - (instantiatedCarPrefab.transform.rotation * carCenter.transform.localPosition)*garageCar.GarageScale;      
    }

    Destroy(resetTransform.gameObject);
  }

  void Update () {

	}

  public void NextCar()
  {
    _currentCarIndex++;
    _currentCarIndex = _currentCarIndex%_garageCars.Length;
    
    DrawCarStats(_currentCarIndex);
  }

  public void PrevCar()
  {
    _currentCarIndex--;
    if (_currentCarIndex < 0)
    {
      _currentCarIndex = _garageCars.Length - 1;
    }

    DrawCarStats(_currentCarIndex);
  }

  public void BuyCurrentCar()
  {
    GarageCar garageCar = _garageCars[_currentCarIndex];

    var boughtCars = GameProfile.BoughtCars;
    // An owned car passes whatever the balance, so buying it again only reselects it.
    if (garageCar.Cost <= GameProfile.Money || (bool)boughtCars[_currentCarIndex])
    {
      if (!(bool)boughtCars[_currentCarIndex])
      {
        GameProfile.Money -= (int)garageCar.Cost;
      }

      boughtCars[_currentCarIndex] = true;
      GameProfile.BoughtCars = boughtCars;
      GameProfile.SelectedCar = _currentCarIndex;

      DrawCarStats(_currentCarIndex);
    }
  }
}
