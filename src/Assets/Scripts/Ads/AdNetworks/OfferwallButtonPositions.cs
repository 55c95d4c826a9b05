/*
 * An empty MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class OfferwallButtonPositions : MonoBehaviour {}
}
