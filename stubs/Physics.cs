// Stand-in for the Unity engine's physics parts (UnityEngine.dll). Nothing is simulated: velocities,
// wheel rpm and the rest are fields that the host or the scripts set, collision and trigger events
// come from the host through GameObject.SendMessage, and Raycast tests colliders as spheres.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;

        public Vector3 position
        {
            get { return transform.position; }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        // The sphere, about the object's position, that stands for the collider's shape.
        public float radius = 0.5f;
    }

    public class WheelCollider : Collider
    {
        public float rpm;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public Collision(Collider collider, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } };
        }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct LayerMask
    {
        // The project's layer names, by layer number; the host fills them in.
        public static string[] Names = new string[32];

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            LayerMask mask;
            mask.value = value;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Names, layerName);
        }
    }

    public static class Physics
    {
        // The nearest enabled collider on layerMask that the ray enters within distance; a ray that
        // starts inside a collider does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 toCenter = collider.transform.position - origin;
                float along = Vector3.Dot(toCenter, dir);
                float offAxis = Vector3.Dot(toCenter, toCenter) - along * along;
                float radius = collider.radius;
                if (toCenter.magnitude <= radius || offAxis > radius * radius)
                {
                    continue;
                }
                float hitDistance = along - (float)Math.Sqrt(radius * radius - offAxis);
                if (hitDistance >= 0 && hitDistance <= distance && (hitInfo.collider == null || hitDistance < hitInfo.distance))
                {
                    hitInfo.collider = collider;
                    hitInfo.distance = hitDistance;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
