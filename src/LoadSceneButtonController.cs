/*
 * Click shows a fullscreen ad, blocks for 500 ms, loads the scene whose name is the enum value,
 * then stores the menu state unless it is None.
 */
using UnityEngine;

public class LoadSceneButtonController : MonoBehaviour {

  public Constants.Scenes SceneToLoad;
  public Constants.MenuState MenuState;

  public void Click() {
    AdsManager.ShowFullscreenAd();
    System.Threading.Thread.Sleep(500);
    Application.LoadLevel(SceneToLoad.ToString());

    if (MenuState != Constants.MenuState.None) {
      MApplication.MenuState = MenuState;
    }
  }
}
