using UnityEngine;

public class CarVisuals : MonoBehaviour
{
    public GameObject Body;

    private Color _bodyColor;

    /// <summary>
    /// Paints every renderer under Body, whichever model it holds now.
    /// </summary>
    public Color BodyColor
    {
        get { return _bodyColor; }
        set
        {
            _bodyColor = value;
            foreach (Renderer bodyRenderer in Body.GetComponentsInChildren<Renderer>())
            {
                bodyRenderer.material.color = value;
            }
        }
    }
}
