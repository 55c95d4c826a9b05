using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Models.Purchases;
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
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Xunit;

public class GameTests {
  readonly StringWriter log = new StringWriter();

  public GameTests() {
    Console.SetOut(log);
    Application.platform = RuntimePlatform.Android;
    BatchServer.online = Settings.soundsEnabled.value = true;
    WPresage.answer = WPresage.Answer.Found;
  }

  static MainInit start(MainInit main) {
    Scene.playUntilMenu(main);
    return main;
  }

  static void play(float seconds) {
    for (var t = 0f; t < seconds; t += 0.1f) MonoBehaviour.frame(0.1f);
  }

  static IEnumerable<string> dialogs(MainInit main) {
    return main.dialogParent.Cast<Transform>().Select(t => t.gameObject.GetComponent<ModalDialog>().text);
  }

  static Offer offer(Resource[] resources, params Feature[] features) {
    return new Offer("offer", resources, features, new Dictionary<string, string>());
  }

  [Theory, InlineData(false), InlineData(true)]
  public void mainMenuStartsFromMainInit(bool pony) {
    var main = start(Scene.load(pony));
    var stages = log.ToString().Split('\n').Where(l => l.StartsWith("[Init]")).Select(l => l.Split(' ')[1].Substring(8));
    Assert.Equal(new[] { "Ads", "Ads", "Screens", "Screens", "Purchases", "Purchases", "Rest", "Rest" }, stages);
    var screens = main.screens.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
    Assert.Equal(new[] { main.screens.start }, screens.Where(s => s.activeSelf));
    Assert.Equal(pony, screens.Any(s => s.GetComponent<PonyCustomizeScreen>() != null));
    var music = main.backgroundAudio;
    Assert.Equal(
      ("hills sky", "grass", main.gameData.backgroundAudio, 0.8f, true, true),
      (main.background.sprite.name, main.menuTerrain.TerrainMaterial.name, music.clip, music.volume, music.isPlaying, main.noAds.gameObject.activeSelf)
    );
  }

  class WorldProbe : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
    public static IRxRef<WorldModel> selected;

    public static void start(MainInit m, ModelsInitPart models) {
      var ads = new DelayedInitSubsystem<LORVARELAds>(new Promise<LORVARELAds>());
      m.StartCoroutine(init(
        new StageReporting<InitStageName>(), m.gameData, m.background, m.menuTerrain, m.backgroundAudio, models,
        () => new AdsInitPart(new AdsInitPartArgs(null, null, ads, null, null, null, null, F.none<GreedyGameLORVARELManager>())),
        (world, adsPart) => new ScreensInitPartAdvanced(new ScreensInitPartArgs(
          null, GameFlavor.Advanced, models.wModels, null, m.screens, null, null, selected = world, adsPart, null, null,
          null, F.none<BatchOps>(), null, null, null, null, null, null, false, false, null, null
        ), null, null),
        screens => new PurchasesInitPart(new PurchasesInitPartArgs(
          models.cModels, models.wModels, null, RxRef.a(false), null, null, null, screens, m.noAds, null, null, null
        ))
      ));
    }
  }

  [Fact]
  public void menuFollowsSelectedWorldAndMusicSetting() {
    var main = Scene.load(false);
    main.gameObject.SetActive(false);
    var worlds = main.gameData.worlds.Select(w => new WorldModel(w)).ToImmutableArray();
    WorldProbe.start(main, new ModelsInitPart(worlds, ImmutableArray<PurchaseContentModel>.Empty, null, null));
    play(1);
    WorldProbe.selected.value = worlds[1];
    var copy = main.background.transform.parent.Cast<Transform>().Single(t => t.gameObject.name == "night sky prefab");
    Assert.Equal((null, "asphalt"), (main.background.sprite, main.menuTerrain.TerrainMaterial.name));
    WorldProbe.selected.value = worlds[0];
    Assert.Equal((null, "hills sky"), (copy.parent, main.background.sprite.name));
    Settings.musicEnabled.value = false;
    Assert.False(main.backgroundAudio.isPlaying);
    Settings.musicEnabled.value = true;
    Assert.True(main.backgroundAudio.isPlaying);
  }

  [Fact]
  public void redeemedCodesUnlockWorldsAndEverything() {
    Application.platform = RuntimePlatform.LinuxPlayer;
    BatchServer.offers["TIMED"] = offer(new[] { new Resource("green_hills", 10048), new Resource("night_city", 2030010112), new Resource("nowhere", 777) });
    BatchServer.offers["PRO"] = offer(new[] { new Resource("night_city", 777) }, new Feature("PRO_VERSION"));
    BatchServer.offers["PRO"].AdditionalParameters["reward_message"] = "All unlocked!";
    var main = start(Scene.load(false));
    var worlds = main.models.wModels;
    foreach (var batch in main.batchOpt) batch.redeemCode("TIMED");
    Assert.InRange(worlds[0].unlockedUntil, DateTime.Now.AddHours(47.9), DateTime.Now.AddHours(48));
    Assert.Equal((new DateTime(2030, 1, 1, 12, 0, 0), false, true), (worlds[1].unlockedUntil, worlds[1].unlockedPermanently, main.noAds.gameObject.activeSelf));
    foreach (var batch in main.batchOpt) batch.redeemCode("PRO");
    Assert.Equal((false, true, false), (worlds[0].unlockedPermanently, worlds[1].unlockedPermanently, main.noAds.gameObject.activeSelf));
    Assert.Equal(new[] { "Code redeemed <color=\"green\">successfully!</color>", "All unlocked!" }, dialogs(main));
    Assert.Contains("AE_BatchRedeem code=PRO, failure=None", log.ToString());
  }

  [Fact]
  public void failedRedeemsShowTheirReason() {
    Application.platform = RuntimePlatform.LinuxPlayer;
    BatchServer.offers["ONCE"] = offer(new Resource[0]);
    var main = start(Scene.load(false));
    foreach (var batch in main.batchOpt) {
      batch.redeemCode("UNKNOWN");
      batch.redeemCode("ONCE");
      batch.redeemCode("ONCE");
      BatchServer.online = false;
      batch.redeemCode("ONCE");
      batch.batch.Unlock.Restore();
    }
    Assert.Equal(new[] {
      "<color=\"red\">Error</color> redeeming code:\nThe code you entered is invalid.",
      "Code redeemed <color=\"green\">successfully!</color>", "Restore <color=\"green\">successful!</color>",
      "<color=\"red\">Error</color> redeeming code:\nError connecting to the internet.", "Restore failed."
    }, dialogs(main));
  }

  [Fact]
  public void batchOnAndroidNeedsItsKey() {
    var main = start(Scene.load(false));
    Assert.Equal(("None", true), (main.batchOpt.ToString(), main.screens.start.activeSelf));
    GeneratedBuildInfo.batchAndroidKey = GeneratedBuildInfo.batchGCMSenderId = "sender";
    BatchServer.automaticOffers.Add(offer(new[] { new Resource("green_hills", 777) }));
    main = start(Scene.load(false));
    GeneratedBuildInfo.batchAndroidKey = GeneratedBuildInfo.batchGCMSenderId = "";
    BatchServer.automaticOffers.Clear();
    foreach (var batch in main.batchOpt) Assert.Equal("sender", batch.batch.Push.GCMSenderID);
    Assert.True(main.models.wModels[0].unlockedPermanently);
  }

  [Fact]
  public void interstitialIsFoundAtMenuStart() {
    var eulas = WPresage.eulasShown;
    var main = start(Scene.load(false));
    play(20);
    Assert.Equal((true, eulas), (WPresage.initialized, WPresage.eulasShown));
    var text = log.ToString();
    Assert.InRange(text.IndexOf("network=OGury, kind=Requested"), 0, text.IndexOf("network=OGury, kind=Success"));
    var shown = false;
    new LORVARELAds(main.lorvarelConfig, new LORVARELAnalytics()).showInterstitial().onComplete(r => shown = r);
    play(0.1f);
    Assert.True(shown);
  }

  [Fact]
  public void interstitialNotFoundOrTimedOut() {
    var cfg = new LORVARELConfig(new OGuryCfg(false, new Duration(2)));
    bool? notFound = null, timedOut = null, otherPlatform = null;
    WPresage.answer = WPresage.Answer.NotFound;
    new LORVARELAds(cfg, new LORVARELAnalytics()).showInterstitial().onComplete(r => notFound = r);
    play(0.1f);
    Assert.Equal(false, notFound);
    Assert.Contains("kind=Fail", log.ToString());
    WPresage.answer = WPresage.Answer.None;
    new LORVARELAds(cfg, new LORVARELAnalytics()).showInterstitial().onComplete(r => timedOut = r);
    play(1.8f);
    Assert.Null(timedOut);
    play(0.5f);
    Assert.Equal(false, timedOut);
    Assert.Contains("AE_LORVARELAds_OGuryFetchExpired maxWait=2s", log.ToString());
    Application.platform = RuntimePlatform.IPhonePlayer;
    WPresage.initialized = false;
    new LORVARELAds(cfg, new LORVARELAnalytics()).showInterstitial().onComplete(r => otherPlatform = r);
    Assert.Equal((false, false), (WPresage.initialized, otherPlatform));
  }

  [Fact]
  public void eulaAtInitAndDebugConsole() {
    LORVARELGame.adNetworkLogging.value = true;
    WPresage.eulasShown = 0;
    var main = Scene.load(false);
    main.lorvarelConfig = new LORVARELConfig(new OGuryCfg(true, new Duration(5)));
    start(main);
    play(0.7f);
    Assert.Equal(1, WPresage.eulasShown);
    play(19);
    Assert.Equal(10, WPresage.eulasShown);
    DConsole.instance.show();
    DConsole.instance.entries["OGury/Show EULA"]();
    DConsole.instance.entries["OGury/Show Interstitial"]();
    play(0.1f);
    LORVARELGame.adNetworkLogging.value = false;
    Assert.Equal((11, 2), (WPresage.eulasShown, log.ToString().Split("[OGury] onAdFound").Length - 1));
  }

  [Fact]
  public void carEngineGetsSickAndHeals() {
    var go = new GameObject("car");
    var car = go.AddComponent<Car>();
    var audio = go.AddComponent<AudioSource>();
    var carAudio = go.AddComponent<CarAudioWithSick>();
    carAudio.car = car;
    carAudio.audio = audio;
    carAudio.audioClip = new AudioClip();
    carAudio.volume = 0.5f;
    carAudio.sickAudio = new AudioClip();
    var gotSick = carAudio.gotSickSound = new SoundInfo { clip = new AudioClip(), source = go.AddComponent<AudioSource>() };
    var heal = carAudio.healSound = new SoundInfo { clip = new AudioClip(), source = go.AddComponent<AudioSource>() };
    car.speed = 50;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((carAudio.audioClip, 0.5f, 1.5f, true), (audio.clip, audio.volume, audio.pitch, audio.isPlaying));
    car.materialChanged = true;
    MonoBehaviour.frame(0.1f);
    gotSick.source.Stop();
    MonoBehaviour.frame(0.1f);
    Assert.Equal((carAudio.sickAudio, 1f, 1f, false), (audio.clip, audio.volume, audio.pitch, gotSick.source.isPlaying));
    car.materialChanged = false;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((carAudio.audioClip, 0.5f, 1.5f, true), (audio.clip, audio.volume, audio.pitch, heal.source.isPlaying));
    Settings.soundsEnabled.value = false;
    audio.Stop();
    car.materialChanged = true;
    MonoBehaviour.frame(0.1f);
    Assert.Equal((carAudio.sickAudio, false, false), (audio.clip, audio.isPlaying, gotSick.source.isPlaying));
    go.AddComponent<CarAdvancedStats>();
    go.AddComponent<CarUnlockCondition>();
  }
}
