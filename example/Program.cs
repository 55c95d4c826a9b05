// The host: plays Unity for the flavor named on the command line and prints the menu.
using System;
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

// Set before the scene is built; the first test expects Android to leave batchOpt as None, while
// the promo-code test switches to LinuxPlayer and gets a Batch wrapper.
Application.platform = RuntimePlatform.Android;
// With no arguments FirstOrDefault gives null, which is not "pony", so the advanced flavor loads;
// only the exact argument pony picks the pony data.
var main = Scene.playUntilMenu(Scene.load(args.FirstOrDefault() == "pony"));
var music = main.backgroundAudio;
// Lazy, and lists only children that are active themselves.
var screens = main.screens.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name);
Console.WriteLine($"active screen: {string.Join(", ", screens)}\nbackground: {main.background.sprite.name}");
Console.WriteLine($"terrain material: {main.menuTerrain.TerrainMaterial.name}\nmusic: {music.clip.name} at volume {music.volume}, playing: {music.isPlaying}\nno-ads button shown: {main.noAds.gameObject.activeSelf}");

// The scene Unity would load.
public static class Scene {
  public static MainInit load(bool pony) {
    var gameData = pony
      ? new DataForGameTypePony { ponyScreenPrefab = new GameObject("pony customize screen").AddComponent<PonyCustomizeScreen>() }
      : (DataForGameType) new DataForGameTypeAdvanced();
    // The first world uses a sprite background, the left side of the Either, and the second a
    // prefab, the right side, so both branches get used; the tests expect the menu to open on the
    // first.
    gameData.worlds = new[] {
      world("Green Hills", new Either<Sprite, GameObject>(new Sprite { name = "hills sky" }), "grass"),
      world("Night City", new Either<Sprite, GameObject>(new GameObject("night sky prefab")), "asphalt")
    };
    gameData.backgroundAudio = new AudioClip { name = "menu theme" };
    gameData.backgroundAudioVolume = 0.8f;

    var main = new GameObject("main").AddComponent<MainInit>();
    main.gameData = gameData;
    main.screens = new GameObject("screens").AddComponent<ScreensBinding>();
    main.screens.start = child<Transform>(main.screens.transform, "start screen").gameObject;
    child<Transform>(main.screens.transform, "worlds screen");
    var menu = new GameObject("menu").transform;
    main.background = child<SpriteRenderer>(menu, "background");
    main.menuTerrain = child<Ferr2DT_PathTerrain>(menu, "terrain");
    main.backgroundAudio = child<AudioSource>(menu, "music");
    main.noAds = child<UIClickForwarder>(menu, "no ads");
    main.dialogParent = new GameObject("dialogs").transform;
    return main;
  }

  /// <summary>
  /// Steps 0.1-second frames until the terrain gets a material, for at most 100 frames; main is
  /// returned either way, so a timeout shows only as a null material.
  /// </summary>
  public static MainInit playUntilMenu(MainInit main) {
    for (var i = 0; i < 100 && main.menuTerrain.TerrainMaterial == null; i++) MonoBehaviour.frame(0.1f);
    return main;
  }

  static WorldBinding world(string name, Either<Sprite, GameObject> background, string terrain) {
    return new WorldBinding {
      name = name, prefix = name.ToLower(), backgroundEither = RxRef.a(background), terrain = new Material { name = terrain }
    };
  }

  /// <summary>
  /// Every GameObject already has a Transform, so child&lt;Transform&gt; returns that one through
  /// GetComponent instead of adding a second.
  /// </summary>
  static T child<T>(Transform parent, string name) where T : Component, new() {
    var go = new GameObject(name);
    go.transform.SetParent(parent, false);
    return go.GetComponent<T>() ?? go.AddComponent<T>();
  }
}
