/*
 * Each LateUpdate places the camera behind and above Target along Target's forward axis and aims
 * it at Target. Shake starts a countdown that adds up to _shakeAmount of random offset per axis.
 */
using UnityEngine;

/// <summary>
/// Follows Target from distance behind it and Height above it, looking at it.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Transform Target;
    public float distance = 8;
    public float Height = 3;

    private float _shakeTimeLeft;
    private float _shakeAmount;

    public void Shake(float duration, float amount)
    {
        _shakeTimeLeft = duration;
        _shakeAmount = amount;
    }

    void LateUpdate()
    {
        Vector3 position = Target.position - Target.forward * distance + Vector3.up * Height;
        // The aim is taken from the unshaken position, so shaking moves the camera without turning
        // it.
        transform.rotation = Quaternion.LookRotation(Target.position - position);

        if (_shakeTimeLeft > 0)
        {
            _shakeTimeLeft -= Time.deltaTime;
            position += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * _shakeAmount;
        }
        transform.position = position;
    }
}
