/*
 * Drives the game end to end through simulated Unity frames: scenes come from Scene in the example
 * host, the Batch and WPresage stubs are steered through their static fields, and Console output
 * is captured so the log can be searched. xUnit builds a new GameTests for each test, so the
 * constructor resets the output redirect, the platform, Batch connectivity, sounds and the ad
 * answer before every one. Other static state, such as the BatchServer offer and acquired tables
 * and the DConsole entries, carries over between tests. Time moves only when MonoBehaviour.frame
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Sounds;
using Batch;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Xunit;

/// <summary>
/// Deriving from MainController gives the tests its init coroutine, which
/// menuFollowsSelectedWorldAndMusicSetting runs by hand with its own parts.
/// </summary>
public class GameTests : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
  readonly StringWriter log = new StringWriter();

  public GameTests() {
    Console.SetOut(log);
    Application.platform = RuntimePlatform.Android;
    // One chained assignment turns sounds back on and puts the Batch stub online, undoing what
    // carEngineGetsSickAndHeals and the promo-code test leave behind.
    BatchServer.online = Settings.soundsEnabled.value = true;
    WPresage.answer = WPresage.Answer.Found;
  }

  /// <summary>
  /// Runs 0.1-second frames while the summed time stays below seconds; play(0.1f) runs exactly one
  /// frame.
  /// </summary>
  static void play(float seconds) {
    for (var t = 0f; t < seconds; t += 0.1f) MonoBehaviour.frame(0.1f);
  }

  /// <summary>
  /// Does nothing when batchOpt is None. The result holds the text of every dialog under
  /// dialogParent, earlier ones included, and is lazy, so the dialogs are read when it is
  /// enumerated.
  /// </summary>
  static IEnumerable<string> redeem(MainInit main, params string[] codes) {
    foreach (var batch in main.batchOpt) foreach (var code in codes) batch.redeemCode(code);
    return main.dialogParent.Cast<Transform>().Select(t => t.gameObject.GetComponent<ModalDialog>().text);
  }

  static Offer offer(params Resource[] resources) {
    return new Offer("offer", resources, new Feature[0], new Dictionary<string, string>());
  }

  [Theory, InlineData(false), InlineData(true)]
  public void mainMenuStartsFromMainInit(bool pony) {
    var main = Scene.playUntilMenu(Scene.load(pony));
    // Keeps lines starting with [Init], takes their second space-separated word and drops its
    // first 8 characters; each stage must appear twice, in the order Ads, Screens, Purchases,
    // Rest.
    var stages = log.ToString().Split('\n').Where(l => l.StartsWith("[Init]")).Select(l => l.Split(' ')[1].Substring(8));
    Assert.Equal(new[] { "Ads", "Ads", "Screens", "Screens", "Purchases", "Purchases", "Rest", "Rest" }, stages);
    var screens = main.screens.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
    Assert.Equal(new[] { main.screens.start }, screens.Where(s => s.activeSelf));
    Assert.Equal(pony, screens.Any(s => s.GetComponent<PonyCustomizeScreen>() != null));
    var music = main.backgroundAudio;
    // batchOpt prints None because the constructor set the platform to Android.
    Assert.Equal(
      ("hills sky", "grass", main.gameData.backgroundAudio, 0.8f, true, true, "None"),
      (main.background.sprite.name, main.menuTerrain.TerrainMaterial.name, music.clip, music.volume, music.isPlaying,
        main.noAds.gameObject.activeSelf, main.batchOpt.ToString())
    );
  }

  [Fact]
  public void menuFollowsSelectedWorldAndMusicSetting() {
    var m = Scene.load(false);
    m.gameObject.SetActive(false);
    var worlds = m.gameData.worlds.Select(w => new WorldModel(w)).ToImmutableArray();
    var models = new ModelsInitPart(worlds, default, null, null);
    // Filled only when init calls the screens factory below, which assigns it inside the argument
    // list; until then selected.value would throw.
    IRxRef<WorldModel> selected = null;
    m.StartCoroutine(init(
      new StageReporting<InitStageName>(), m.gameData, m.background, m.menuTerrain, m.backgroundAudio, models,
      () => new AdsInitPart(new AdsInitPartArgs(null, null, new DelayedInitSubsystem<LORVARELAds>(new Promise<LORVARELAds>()), null, null, null, null, default)),
      (world, adsPart) => new ScreensInitPartAdvanced(new ScreensInitPartArgs(
        null, GameFlavor.Advanced, worlds, null, m.screens, null, null, selected = world, adsPart, null, null, null, default,
        null, null, null, null, null, null, false, false, null, null
      ), null, null),
      screens => new PurchasesInitPart(new PurchasesInitPartArgs(
        models.cModels, worlds, null, RxRef.a(false), null, null, null, screens, m.noAds, null, null, null
      ))
    ));
    play(1);
    // The second world's background is a prefab, so the sprite is cleared and a copy of the prefab
    // appears beside the background; Single fails on none or more than one copy.
    selected.value = worlds[1];
    var copy = m.background.transform.parent.Cast<Transform>().Single(t => t.gameObject.name == "night sky prefab");
    Assert.Equal((null, "asphalt"), (m.background.sprite, m.menuTerrain.TerrainMaterial.name));
    selected.value = worlds[0];
    Assert.Equal((null, "hills sky"), (copy.parent, m.background.sprite.name));
    // musicEnabled is static and is set back to true so later tests start with music on.
    Settings.musicEnabled.value = false;
    Assert.False(m.backgroundAudio.isPlaying);
    Settings.musicEnabled.value = true;
    Assert.True(m.backgroundAudio.isPlaying);
  }

  [Fact]
  public void promoCodesUnlockWorldsOrShowTheirFailure() {
    // On this platform batchOpt holds a Batch wrapper, unlike Android in the first test.
    Application.platform = RuntimePlatform.LinuxPlayer;
    // nowhere names neither world, yet TIMED still redeems successfully.
    BatchServer.offers["TIMED"] = offer(new Resource("green_hills", 10048), new Resource("night_city", 2030010112), new Resource("nowhere", 777));
    BatchServer.offers["PRO"] = new Offer("pro", new[] { new Resource("night_city", 777) }, new[] { new Feature("PRO_VERSION") },
      new Dictionary<string, string> { ["reward_message"] = "All unlocked!" });
    var main = Scene.playUntilMenu(Scene.load(false));
    var worlds = main.models.wModels;
    redeem(main, "TIMED");
    Assert.InRange(worlds[0].unlockedUntil, DateTime.Now.AddHours(47.9), DateTime.Now.AddHours(48));
    Assert.Equal((new DateTime(2030, 1, 1, 12, 0, 0), false, true), (worlds[1].unlockedUntil, worlds[1].unlockedPermanently, main.noAds.gameObject.activeSelf));
    // UNKNOWN is not in the offer table, and the second PRO hits the stub's already-acquired
    // check.
    redeem(main, "PRO", "UNKNOWN", "PRO");
    Assert.Equal((false, true, false), (worlds[0].unlockedPermanently, worlds[1].unlockedPermanently, main.noAds.gameObject.activeSelf));
    Assert.Contains("AE_BatchRedeem code=PRO, failure=None", log.ToString());
    BatchServer.online = false;
    foreach (var batch in main.batchOpt) batch.batch.Unlock.Restore();
    // One dialog per event, oldest first: PRO shows its reward_message instead of the default
    // text, the repeated PRO yields the restore-success dialog, the offline Restore adds Restore
    // failed, and this offline redeem adds the network error.
    Assert.Equal(new[] {
      "Code redeemed <color=\"green\">successfully!</color>", "All unlocked!",
      "<color=\"red\">Error</color> redeeming code:\nThe code you entered is invalid.", "Restore <color=\"green\">successful!</color>",
      "Restore failed.", "<color=\"red\">Error</color> redeeming code:\nError connecting to the internet."
    }, redeem(main, "PRO"));
  }

  [Fact]
  public void interstitialNotFoundOrTimedOut() {
    bool? notFound = null, timedOut = null;
    // The stub calls OnAdNotFound on the next frame, so one frame settles the result as false.
    WPresage.answer = WPresage.Answer.NotFound;
    var ads = new LORVARELAds(new LORVARELConfig(new OGuryCfg(false, new Duration(2))), new LORVARELAnalytics());
    ads.showInterstitial().onComplete(r => notFound = r);
    play(0.1f);
    Assert.Equal(false, notFound);
    Assert.Contains("kind=Fail", log.ToString());
    // With None the stub never calls back, so only the 2-second Duration in the config ends the
    // request: still pending after 1.8 seconds of frames, false after 0.5 more.
    WPresage.answer = WPresage.Answer.None;
    ads.showInterstitial().onComplete(r => timedOut = r);
    play(1.8f);
    Assert.Null(timedOut);
    play(0.5f);
    Assert.Equal(false, timedOut);
    Assert.Contains("AE_LORVARELAds_OGuryFetchExpired", log.ToString());
  }

  [Fact]
  public void interstitialFoundAtStartWithEulaAndDebugConsole() {
    // Static flags: network logging is on for the [OGury] lines checked below and off again at the
    // end, and the EULA counter restarts from zero.
    LORVARELGame.adNetworkLogging.value = true;
    WPresage.eulasShown = 0;
    var main = Scene.load(false);
    main.lorvarelConfig = new LORVARELConfig(new OGuryCfg(true, new Duration(5)));
    Scene.playUntilMenu(main);
    var text = log.ToString();
    // InRange from zero also fails when the Requested line is missing, since IndexOf then gives
    // -1.
    Assert.InRange(text.IndexOf("network=OGury, kind=Requested"), 0, text.IndexOf("network=OGury, kind=Success"));
    Assert.True(WPresage.initialized);
    play(20);
    DConsole.instance.show();
    // Keys are the registrar name and label joined by a slash; a missing one throws
    // KeyNotFoundException.
    DConsole.instance.entries["OGury/Show EULA"]();
    DConsole.instance.entries["OGury/Show Interstitial"]();
    var shown = false;
    new LORVARELAds(main.lorvarelConfig, new LORVARELAnalytics()).showInterstitial().onComplete(r => shown = r);
    play(0.1f);
    LORVARELGame.adNetworkLogging.value = false;
    text = log.ToString();
    // Splitting on the marker and subtracting one counts its occurrences; Expired at index -1
    // means no fetch timed out.
    Assert.Equal((11, 3, true, -1), (WPresage.eulasShown, text.Split("[OGury] onAdFound").Length - 1, shown, text.IndexOf("Expired")));
  }

  [Fact]
  public void carEngineGetsSickAndHeals() {
    var go = new GameObject("car");
    var carAudio = go.AddComponent<CarAudioWithSick>();
    var car = carAudio.car = go.AddComponent<Car>();
    var audio = carAudio.audio = go.AddComponent<AudioSource>();
    var engine = carAudio.audioClip = new AudioClip();
    var sick = carAudio.sickAudio = new AudioClip();
    carAudio.volume = 0.5f;
    var gotSick = (carAudio.gotSickSound = new SoundInfo { clip = sick, source = go.AddComponent<AudioSource>() }).source;
    var heal = (carAudio.healSound = new SoundInfo { clip = engine, source = go.AddComponent<AudioSource>() }).source;
    car.speed = 50;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((engine, 0.5f, 1.5f, true), (audio.clip, audio.volume, audio.pitch, audio.isPlaying));
    car.materialChanged = true;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((sick, 1f, 1f, true), (audio.clip, audio.volume, audio.pitch, gotSick.isPlaying));
    // The sick sound is stopped and a frame passes before healing, so the final check shows it
    // stays stopped while the heal source plays.
    gotSick.Stop();
    MonoBehaviour.frame(0.1f);
    car.materialChanged = false;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((engine, 0.5f, 1.5f, true, false), (audio.clip, audio.volume, audio.pitch, heal.isPlaying, gotSick.isPlaying));
    // With sounds off the clip still switches to sick, but neither source plays; audio is stopped
    // first so isPlaying cannot be left over from earlier.
    Settings.soundsEnabled.value = false;
    audio.Stop();
    car.materialChanged = true;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((sick, false, false), (audio.clip, audio.isPlaying, gotSick.isPlaying));
    // No assertion follows: these two only have to be added without throwing.
    go.AddComponent<CarAdvancedStats>();
    go.AddComponent<CarUnlockCondition>();
  }
}
