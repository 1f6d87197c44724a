/*
 * Fills Rigidbody, unless already set, with this object's own body and falls back to a child's
 * body.
 */
using UnityEngine;
[RequireComponent(typeof(Rigidbody))]
public class RootHelper : MonoBehaviour
{
    public Rigidbody Rigidbody;

    void Awake()
    {
        if (Rigidbody == null)
        {
            Rigidbody = GetComponent<Rigidbody>();
        }
        if (Rigidbody == null)
        {
            Rigidbody = GetComponentInChildren<Rigidbody>();
        }
    }


}
