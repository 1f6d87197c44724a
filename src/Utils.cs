using System;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Utils
{
    public static bool IsInLayerMask(this GameObject obj, LayerMask layerMask)
    {
        return (layerMask.value & (1 << obj.layer)) != 0;
    }

    /// <summary>
    /// The transform itself or its nearest parent that has a Rigidbody; null when none has.
    /// </summary>
    public static Transform ParentWithRigid(this Transform transform)
    {
        while (transform != null && transform.rigidbody == null)
        {
            transform = transform.parent;
        }
        return transform;
    }

    public static DateTime createDateTime(float seconds)
    {
        return new DateTime(0).AddSeconds(seconds);
    }

    /// <summary>
    /// Gives each part of to the local pose of the part of the same name under from.
    /// </summary>
    public static void CopyTransforms(Transform from, GameObject to)
    {
        Transform[] sourceParts = from.GetComponentsInChildren<Transform>();
        foreach (Transform part in to.GetComponentsInChildren<Transform>(true))
        {
            foreach (Transform sourcePart in sourceParts)
            {
                if (sourcePart.name == part.name)
                {
                    part.localPosition = sourcePart.localPosition;
                    part.localRotation = sourcePart.localRotation;
                    break;
                }
            }
        }
    }

    public static T GetRandomElement<T>(this T[] array)
    {
        return array[Random.Range(0, array.Length)];
    }
}
