/*
 * Forwards AiTarget objects found on the root of colliders entering this trigger on DetectLayers
 * to the linked CarAi.
 */
using UnityEngine;

public class AIPlayerSensor : MonoBehaviour
{
    public CarAi CarAi;
    public LayerMask DetectLayers;

    private void OnTriggerEnter(Collider other)
    {
        if (!Utils.IsInLayerMask(other.gameObject, DetectLayers))
            return;

        var target = other.transform.root.GetComponent<AiTarget>();

        if (target && CarAi)
        {
            CarAi.TargetInSensor(target);
        }
    }
}
