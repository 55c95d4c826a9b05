// Replacement for com.beltelor.LORVARELLib: UI components.
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components {
  public class UIClickForwarder : MonoBehaviour {}
}
