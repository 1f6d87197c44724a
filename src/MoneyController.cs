/*
 * Shows the profile's money as a grouped dollar amount at start and whenever UpdateText is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyController : MonoBehaviour {

  public Text BalanceOutputText;

  void Start () {
    UpdateText();
  }

  public void UpdateText()
  {
    BalanceOutputText.text = "$" + GameProfile.Money.ToString("N0");
  }
}
