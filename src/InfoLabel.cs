/*
 * Writes a car's health as rounded current over max, such as 73/100.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoLabel : MonoBehaviour
{
    public Text HpText;

    public void UpdateHpStatus(MInfo.HPStatus status)
    {
        HpText.text = Mathf.Round(status.CurrentHp) + "/" + status.MaxHP;
    }
}
