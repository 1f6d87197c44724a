/*
 * Awake hides every star; SetStars then shows the first N in array order, so 2 shows Stars[0] and
 * Stars[1].
 */
using UnityEngine;

public class WinnerStarsController : MonoBehaviour {
  public GameObject[] Stars;

  void Awake()
  {
    foreach (GameObject star in Stars)
    {
      star.SetActive(false);
    }
  }

  public void SetStars(int starsCount)
  {
    foreach (GameObject star in Stars)
    {
      if (--starsCount < 0)
      {
        break;
      } 

      star.SetActive(true);
    }
  }
}
