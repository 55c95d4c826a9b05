/*
 * Sets up the main menu as a coroutine that builds the ads, screens and purchases parts in that
 * order, then connects the menu visuals and audio. Each stage is bracketed by start and finish
 * reports and yields once before its work runs. The screens part receives the ads part and a
 * reactive selected-world ref, and the purchases part receives the screens part. Background,
 * terrain and audio subscriptions follow that selected world, music playback follows a setting,
 * and the start screen opens last.
 */
using System.Collections;
using Assets.Code.Ads;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Models.Purchases;
using Assets.Code.Utils;
using Assets.Code.Configuration;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Preferences;
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Init {
  public class MainController {
    /*
     * Not allowed to hold any state in these controllers!
     */
  }

  /// <summary>
  /// We need this class because reusable assets can't refer to concrete types.
  /// </summary>
  public class MainController<
    AdsPart, ScreensPart, PurchasesPart
  > : MainController where AdsPart : AdsInitPart
                     where ScreensPart : ScreensInitPart
                     where PurchasesPart : PurchasesInitPart {

    /// <summary>
    /// Gets the ads part built in the previous stage, so screens can only be created after ads.
    /// </summary>
    public delegate
      ScreensPart CreateScreensPart(IRxRef<WorldModel> selectedWorld, AdsPart ads);
    public delegate
      PurchasesPart CreatePurchasesPart(ScreensPart screensPart);

    /// <summary>
    /// Parts come in as factories rather than instances so each one is constructed inside its own
    /// reported stage, after that stage's yield.
    /// </summary>
    protected static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      DataForGameType gameData,
      SpriteRenderer background,
      Ferr2DT_PathTerrain menuTerrain,
      AudioSource backgroundAudio,
      ModelsInitPart modelsInitPart,
      Fn<AdsPart> createAdsPart,
      CreateScreensPart createScreensPart,
      CreatePurchasesPart createPurchasesPart
    ) {
      // The selected world starts as the first world model, and every menu visual subscription
      // below follows this ref.
      var selectedWorld = RxRef.a(modelsInitPart.wModels[0]);

      stageReporting.start(InitStageName.MainInitAds);
      // Yields one frame between reporting a stage start and doing its work.
      yield return null;
      var ads = createAdsPart();
      ads.init();
      stageReporting.finish(InitStageName.MainInitAds);

      stageReporting.start(InitStageName.MainInitScreens);
      yield return null;
      // Depends on the ads part from the stage above, which fixes the ads-then-screens order.
      var screensPart = createScreensPart(selectedWorld, ads);
      screensPart.init();
      stageReporting.finish(InitStageName.MainInitScreens);

      stageReporting.start(InitStageName.MainInitPurchases);
      yield return null;
      // Takes the screens part, so purchases must come after screens.
      createPurchasesPart(screensPart).init();
      stageReporting.finish(InitStageName.MainInitPurchases);

      stageReporting.start(InitStageName.MainInitRest);
      yield return null;

      {
        // Holds the background object currently instantiated from a prefab, so it can be destroyed
        // when the selected world changes.
        var backgroundInst = F.none<GameObject>();
        // On each world change the old instance is destroyed and the sprite cleared before the new
        // background is applied. For example, switching from a world with a prefab background to
        // one with a sprite destroys the prefab instance and then sets the sprite.
        selectedWorld.subscribe(w => {
          foreach (var inst in backgroundInst)
            UnityEngine.Object.Destroy(inst);
          backgroundInst = F.none<GameObject>();

          background.sprite = null;
          w.binding.backgroundEither.value.voidFold(
            sprite => background.sprite = sprite,
            go => {
              var newInst = UnityEngine.Object.Instantiate(go);
              // With worldPositionStays false the new object keeps its local transform values
              // under the background's parent instead of keeping its world position.
              newInst.transform.SetParent(background.transform.parent, worldPositionStays: false);
              backgroundInst = F.some(newInst);
            }
          );
        });
      }

      selectedWorld.subscribe(w => menuTerrain.TerrainMaterial = w.binding.terrain);

      selectedWorld.subscribe(w => {
        backgroundAudio.outputAudioMixerGroup = w.binding.backgroundAudioGroup;
        // The mixer group always follows the world, but the clip and volume are set only when the
        // game data provides a clip; otherwise the current clip is kept.
        if (gameData.backgroundAudio != null) {
          backgroundAudio.clip = gameData.backgroundAudio;
          backgroundAudio.volume = gameData.backgroundAudioVolume;
        }
      });
      // Starts or stops the background music whenever the music setting changes.
      Settings.musicEnabled.subscribe(on => {
        if (on) backgroundAudio.Play();
        else backgroundAudio.Stop();
      });
      // Opens the start screen only after all parts are initialised and every subscription is in
      // place.
      screensPart.sc.changeScreen(screensPart.screens.start);
      stageReporting.finish(InitStageName.MainInitRest);
    }
  }

  /// <summary>
  /// Binds the generic controller to the concrete advanced screens part and forwards the advanced
  /// dependencies.
  /// </summary>
  public class MainControllerAdvanced : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      DataForGameTypeAdvanced gameData,

      ScreensBinding screens,
      ITLPIAB iab, RateUs rateUs, RectTransform additionalButtonsPanel,
      SpriteRenderer background, UIClickForwarder noAds, OfferwallButtonPositions offerwall,
      Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio,
      IRxVal<bool> unlockedAll,

      ModelsInitPart modelsInitPart,
      LORVARELAnalytics analytics, IDelayedInitSubsystem<LORVARELAds> ads,
      Option<BatchOps> batchOpt, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon, AdvancedGameConfig gameConfig,
      DialogFactory dialogFactory, Future<Unit> noAdsDisabled,
      Future<Texture2D> mainLogoTextureReplacement,
      Option<GreedyGameLORVARELManager> greedyGameManager,
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoConfig, Audio coinCollectSound,
      Subject<ScreenEvent> eventStream
    ) {
      // The three lambdas capture this method's arguments and run later, one per stage, inside the
      // shared init sequence.
      return init(
        stageReporting,
        gameData,
        background, menuTerrain, backgroundAudio,
        modelsInitPart,
        () => new AdsInitPart(new AdsInitPartArgs(
          offerwall, noAds,
          ads, analytics, iab,
          lorvarelConfig.future, gameConfigCommon, greedyGameManager
        )),
        (selectedWorld, adsPart) => new ScreensInitPartAdvanced(new ScreensInitPartArgs(
          gameData, GameFlavor.Advanced, modelsInitPart.wModels, modelsInitPart.gamePrefs, screens,
          rateUs, additionalButtonsPanel,
          selectedWorld, adsPart,
          menuTerrain, analytics, iab,
          batchOpt, lorvarelConfig, gameConfigCommon, gameConfig,
          dialogFactory,
          mainLogoTextureReplacement, lorvarelXPromoConfig,
          false, false,
          coinCollectSound, eventStream
        ), gameData, gameConfig),
        screensPart => new PurchasesInitPart(new PurchasesInitPartArgs(
          modelsInitPart.cModels, modelsInitPart.wModels,
          modelsInitPart.somethingEverPurchased, unlockedAll,
          ads.future, gameData.gameIAPs, iab, screensPart,
          noAds, analytics, dialogFactory, noAdsDisabled
        ))
      );
    }
  }
}
