/*
 * Holds the screens root with its start screen, and a controller that deactivates the previous
 * screen when it shows another.
 */
using UnityEngine;

namespace Assets.Code.Screens {
  public class ScreensBinding : MonoBehaviour {
    public GameObject start;
  }

  public class ScreenController {
    GameObject current;

    public void changeScreen(GameObject screen) {
      current?.SetActive(false);
      screen.SetActive(true);
      current = screen;
    }
  }
}
