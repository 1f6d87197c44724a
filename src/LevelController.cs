/*
 * Activates its own GameObject when InitLevel is called.
 */
using UnityEngine;

public class LevelController : MonoBehaviour
{
    public Transform Waypoints;

    public void InitLevel()
    {
        gameObject.SetActive(true);
    }
	void Start () {
	
	}
	
	void Update () {
	    
	}
}
