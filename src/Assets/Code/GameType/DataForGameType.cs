/*
 * Holds the assets for one game type: background music and its volume, in-app purchase ids, and
 * the world bindings that become world models at startup.
 */
using Assets.Code.Models;
using UnityEngine;

namespace Assets.Code.GameType {
  public enum GameFlavor { Advanced, Pony }

  public class DataForGameType : ScriptableObject {
    public AudioClip backgroundAudio;
    public float backgroundAudioVolume = 1;
    public string[] gameIAPs;
    public WorldBinding[] worlds;
  }
}
