/*
 * Holds one garage car's stats and price and turns them into 0-to-1 ratios against shared maxima
 * for the garage sliders. Power falls back to the prefab engine's maxTorque when Power is zero.
 */
using UnityEngine;

public class CarCenter : MonoBehaviour{}
public class GarageCar : MonoBehaviour
{
  public GameObject CarPrefab;
  public string Name;

  public float Damage;
  public float Armor;
  public float Power;
  public float Mass;

  public float Cost;

  public float GarageScale = 1.0f;

  public static float MAX_POWER = 500.0f;
  public static float MAX_DAMAGE = 100.0f;
  public static float MAX_ARMOR = 100.0f;

  public float DamageRatio
  {
    get
    {
      return Damage/MAX_DAMAGE;
    }
  }

  public float ArmorRatio
  {
    get
    {
      return Armor / MAX_ARMOR;
    }
  }

  public float PowerRatio
  {
    get
    {
      return Power / MAX_POWER;
    }
  }

  /// <summary>
  /// Example: with Power 0 and an engine maxTorque of 250, the result is 250 / 500 = 0.5.
  /// </summary>
  public float GetPowerRatio()
  {
    if(Power != 0.0f)
    {
      return Power / MAX_POWER;
    }

    float powerFromEngine = 0.0f;

    if (CarPrefab != null)
    {
      powerFromEngine = CarPrefab.GetComponentInChildren<EngineController>().maxTorque;
    }

    return powerFromEngine / MAX_POWER;
  }
}
