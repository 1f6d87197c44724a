/*
 * Saves work on off-screen objects each physics step: listed objects follow CheckRenderer's
 * visibility, and the animator runs only within 1.2 times the main camera's far clip distance (120
 * units for a far plane of 100) and never while the RagdollController is ragdolled.
 */
using UnityEngine;

public class MainCameraViewOptimization : MonoBehaviour
{
    public Renderer CheckRenderer;
    public bool isRender;

    public Animator AnimatorToDisable;
    public GameObject[] GameObjectToDisable;

    private RagdollController _ragdollController;

    void Start()
    {
        _ragdollController = GetComponent<RagdollController>();
    }

    void FixedUpdate()
    {
        isRender = CheckRenderer.isVisible;
        foreach (GameObject go in GameObjectToDisable)
        {
            go.SetActive(CheckRenderer.isVisible);
        }

        if (AnimatorToDisable != null)
        {
            AnimatorToDisable.enabled = Vector3.Distance(Camera.main.transform.position, transform.position) < Camera.main.farClipPlane*1.2f;
            if (_ragdollController != null && _ragdollController.IsRagdoll)
            {
                AnimatorToDisable.enabled = false;
            }
        }
    }
}
