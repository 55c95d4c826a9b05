/*
 * Pairs a world's asset data with a runtime WorldModel. The asset data is a prefix, a reactive
 * background that is either a sprite or an object, a terrain material and an audio mixer group.
 * The WorldModel records a permanent unlock or a timed unlock.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Models {
  public class WorldBinding : ScriptableObject {
    public string prefix;
    public IRxVal<Either<Sprite, GameObject>> backgroundEither;
    public Material terrain;
    public AudioMixerGroup backgroundAudioGroup;
  }

  public class WorldModel {
    public readonly WorldBinding binding;
    public bool unlockedPermanently { get; private set; }
    public DateTime unlockedUntil { get; private set; }

    public WorldModel(WorldBinding binding) { this.binding = binding; }

    public void unlockPermanently() { unlockedPermanently = true; }
    /// <summary>
    /// Overwrites any earlier time instead of extending it. Until this is called, unlockedUntil is
    /// DateTime.MinValue.
    /// </summary>
    public void unlockTimed(DateTime until) { unlockedUntil = until; }
  }
}
