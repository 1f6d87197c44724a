/*
 * Turns a trigger contact with another car into damage on that car's CarHealth. The hit is dropped
 * for citizens, for layers outside DetectLayers, or when either side lacks a rigidbody root or the
 * other lacks CarHealth. Otherwise damage grows with the square of the closing speed and with this
 * car's share of the total mass, and the GameController, if set, is credited with score.
 */
using UnityEngine;

public class Damager : MonoBehaviour
{
    public bool IsDebug = false;
    public LayerMask DetectLayers;
    /// <summary>
    /// This cap is applied only when no GameController is assigned.
    /// </summary>
    public static int MAX_DAMAGE = 45;

    public GameController GameController;

    public float DamageFactor = 1f;
    
    void OnTriggerEnter(Collider other)
    {
        Log("Damager collided with = " + other.gameObject);
        if (other.gameObject.CompareTag("Citizen"))
        {
            return;
        }

        if (!other.gameObject.IsInLayerMask(DetectLayers))
        {
            return;
        }

        Transform otherParentWithRigidBody = other.transform.ParentWithRigid();
        if (otherParentWithRigidBody == null)
        {
            return;
        }

        CarHealth otherCarHealth = otherParentWithRigidBody.GetComponentInChildren<CarHealth>();
        if (otherCarHealth == null)
        {
            return;
        }

        Rigidbody otherRigidbody = otherParentWithRigidBody.rigidbody;
        if (otherRigidbody == null)
        {
            return;
        }

        Rigidbody myRigidBody = transform.ParentWithRigid().rigidbody;
        if (myRigidBody == null)
        {
            return;
        }



        Vector3 otherVelocity = otherRigidbody.velocity;
        float otherMass = otherRigidbody.mass;

        Vector3 myVelocity = myRigidBody.velocity;
        float myMass = myRigidBody.mass;

        float damage = 0;

        Vector3 relDirection = (transform.position - otherRigidbody.position).normalized;
        // Only the relative velocity along the line between the two centres counts, taken as a
        // magnitude so the direction of approach does not matter.
        float relSpeed = Mathf.Abs(Vector3.Dot(relDirection, (myVelocity - otherVelocity)));


        if (relSpeed > 2)
        {
            // For example relSpeed 10, equal masses and DamageFactor 0.5 give 100 × 0.5 × 0.5 = 25
            // damage and 250 score.
            damage = Mathf.Pow(relSpeed, 2)*myMass/(otherMass + myMass)*DamageFactor;

            Log("damage = " + damage);
            
            if (damage > 1 && otherCarHealth.CurrentHp > 0)
            {
                if (!GameController)
                {

                    damage = Mathf.Min(damage, MAX_DAMAGE);
                }
                otherCarHealth.ApplyDamage(damage);
                if (GameController)
                {
                    GameController.AddScore((int)(damage*10));
                }

            }
        }
    }

    private void Log(string message)
    {
        if (IsDebug)
        {
            Debug.Log(GetInstanceID() + ":Damager: " + message);
        }
    }

}
