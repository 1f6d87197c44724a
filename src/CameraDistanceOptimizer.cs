using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the objects given to it off beyond Distance from the main camera, and on within it.
/// </summary>
public class CameraDistanceOptimizer : MonoBehaviour
{
    public float Distance = 80;

    private List<GameObject> _objects = new List<GameObject>();

    public void AddGameObjectForOptimization(GameObject go)
    {
        _objects.Add(go);
    }

    void Update()
    {
        Vector3 cameraPosition = Camera.main.transform.position;
        for (int i = _objects.Count - 1; i >= 0; i--)
        {
            if (_objects[i] == null)
            {
                _objects.RemoveAt(i);
                continue;
            }
            _objects[i].SetActive(Vector3.Distance(cameraPosition, _objects[i].transform.position) < Distance);
        }
    }
}
