/*
 * An empty MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace Assets.Code.Screens {
  public class RateUs : MonoBehaviour {}
}
