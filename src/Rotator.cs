/*
 * Spins RotationSpeed degrees per frame about its local up axis.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float RotationSpeed = 1;

    void Update()
    {
        transform.rotation = transform.rotation*Quaternion.AngleAxis(RotationSpeed, Vector3.up);
    }
}
