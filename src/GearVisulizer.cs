/*
 * Shows the engine's gear each physics step: R in the reverse colour, otherwise the zero-based
 * CurrentGear plus one in the forward colour, so gear 0 reads as 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearVisulizer : MonoBehaviour {
  public EngineController Engine;
  public Text OutputText;

  public Color ReverseColor;
  public Color FrontColor;


  // Use this for initialization
  void Start () {
    
  }
  
  void FixedUpdate () {
    if (Engine != null)
    {
      if (Engine.Reverse)
      {
        OutputText.text = "R";
        OutputText.color = ReverseColor;
      }
      else
      {
        OutputText.text = (Engine.CurrentGear + 1).ToString();
        OutputText.color = FrontColor;
      }
    }
  }
}
