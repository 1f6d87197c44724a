using UnityEngine;

/// <summary>
/// Marks a car's root as something AI cars chase; the lower Priority wins.
/// </summary>
public class AiTarget : MonoBehaviour
{
    public int Priority;
}
