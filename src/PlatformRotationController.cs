/*
 * Spins a platform all the time and lets a drag turn it directly. The drag direction also sets
 * which way the idle spin continues.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlatformRotationController : MonoBehaviour, IDragHandler{
  public GameObject Platform;
  public float Smooth = 1.0f;
  public float RotationSpeed = 1.0f;

  void Update()
  {
    Platform.transform.rotation = Quaternion.Lerp(Platform.transform.rotation, Platform.transform.rotation * Quaternion.Euler(0, RotationSpeed, 0),
                                                  Time.deltaTime);
  }

  public void OnDrag(PointerEventData data)
  {
    Platform.transform.rotation = Quaternion.RotateTowards(Platform.transform.rotation, Platform.transform.rotation * Quaternion.Euler(0, 180, 0),
                                                           Smooth * data.delta.x);
    // Keeps the speed's size but gives it the sign opposite to the horizontal drag, so dragging
    // right (positive delta) makes the idle spin negative.
    RotationSpeed = Mathf.Abs(RotationSpeed) * -Mathf.Sign(data.delta.x);
  }
}
