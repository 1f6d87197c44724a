/*
 * Heals the player's car on trigger contact, plays an optional sound at the pack and removes the
 * pack.
 */
using UnityEngine;

public class HealthPack : MonoBehaviour
{
    public float HealAmount;

    public AudioClip Clip;
    void OnTriggerEnter(Collider other)
    {
        Transform otherParentWithRigidBody = other.transform.ParentWithRigid();
        // Contacts whose rigidbody root is not tagged Player leave the pack in place.
        if (!otherParentWithRigidBody.CompareTag("Player"))
        {
            return;
        }
        CarHealth carHealth = otherParentWithRigidBody.GetComponent<CarHealth>();
        if (carHealth != null)
        {
            carHealth.Heal(HealAmount);
        }
        if (Clip != null)
        {
            SoundManager.PlaySoundAtPosition(Clip, transform.position, SoundManager.SoundType.GameSound);
        }
        Destroy(gameObject);

    }
}
