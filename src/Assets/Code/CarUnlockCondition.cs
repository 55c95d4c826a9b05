/*
 * Unity component that only stores an inspector-set star count.
 */
using UnityEngine;

namespace Assets.Code {
public class CarUnlockCondition : MonoBehaviour {
  public int starCount;
}
}
