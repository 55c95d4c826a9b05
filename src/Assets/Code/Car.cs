/*
 * Component holding only two public fields, a material-changed flag and a speed.
 */
using UnityEngine;

namespace Assets.Code {
public class Car : MonoBehaviour {
  public bool materialChanged;
  public float speed;
}
}
