/*
 * Starts the Pony flavor of the game by forwarding its dependencies to the generic MainController
 * init and supplying three factory lambdas for the ads, screens and purchases parts. The lambda
 * signatures fix an order: the screens factory takes the already built ads part, and the purchases
 * factory takes the screens part. Models from modelsInitPart (world models, preferences, purchase
 * content and the ever-purchased flag) and the unlockedAll value are shared among several parts.
 * The ads and config subsystems are passed sometimes as the subsystem and sometimes only as its
 * future, depending on what each part takes.
 */
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using System.Collections;

#pragma warning disable 649

namespace Assets.Code.Init {

  /// <summary>
  /// Binds the generic main controller to the Pony-specific screens and purchases init parts,
  /// reusing the common AdsInitPart.
  /// </summary>
  public class MainControllerPony : MainController<AdsInitPart, ScreensInitPartPony, PurchasesInitPartPony> {
    /// <summary>
    /// Returns the generic controller's init enumerator directly, so the caller drives the startup,
    /// and stage progress goes out through stageReporting.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      DataForGameTypePony gameData,
      ScreensBinding screens,
      ITLPIAB iab,
      RateUs rateUs,
      RectTransform additionalButtonsPanel,
      SpriteRenderer background,
      UIClickForwarder noAds,
      OfferwallButtonPositions offerwall,
      Ferr2DT_PathTerrain menuTerrain,
      AudioSource backgroundAudio,
      IRxVal<bool>  unlockedAll,
      ModelsInitPart modelsInitPart,
      LORVARELAnalytics analytics,
      IDelayedInitSubsystem<LORVARELAds> ads,
      Option<BatchOps> batchOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon,
      PonyGameConfig gameConfig,
      DialogFactory dialogFactory,
      Future<Unit> noAdsDisabled,
      Future<Texture2D> mainLogoTextureReplacement,
      Option<Assets.Code.Ads.GreedyGame.GreedyGameLORVARELManager> greedyGameManager,
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoConfig,
      Assets.Code.Utils.Audio coinCollectSound,
      Subject<ScreenEvent> eventStream
    ) =>
      MainController<AdsInitPart, ScreensInitPartPony, PurchasesInitPartPony>.init(
        stageReporting: stageReporting,
        gameData: gameData,
        background: background,
        menuTerrain: menuTerrain,
        backgroundAudio: backgroundAudio,
        modelsInitPart: modelsInitPart,
        createAdsPart: () => new AdsInitPart(new AdsInitPartArgs(
          offerwall: offerwall,
          noAds: noAds,
          ads: ads,
          analytics: analytics,
          iab: iab,
          lorvarelConfig: lorvarelConfig.future,
          gameConfigCommon: gameConfigCommon,
          greedyGameManager: greedyGameManager
        )),
        createScreensPart: (
          IRxRef<WorldModel> selectedWorld, AdsInitPart adsPart
        ) => {
          // Built inside the screens factory, so the customize screen gets a clone of the prefab
          // only when the screens part is created. It shares unlockedAll with the purchases part
          // and receives the ads subsystem's future rather than the subsystem itself.
          var ponyInit = new PonyCustomizeScreen.Init(
            gameData.ponyScreenPrefab.clone(), unlockedAll, ads.future, iab, analytics
          );
          
          // enableRandomElements and enableNoAdsCross are fixed here for the Pony flavor rather
          // than read from config. ponyInit is passed beside the shared arguments, not inside
          // them.
          return new ScreensInitPartPony(new ScreensInitPartArgs(
            gameData: gameData,
            flavor: GameFlavor.Pony,
            wModels: modelsInitPart.wModels,
            gamePrefs: modelsInitPart.gamePrefs,
            screensBinding: screens,
            rateUs: rateUs,
            additionalButtonsPanel: additionalButtonsPanel,
            selectedWorld: selectedWorld,
            adsPart: adsPart,
            menuTerrain: menuTerrain,
            analytics: analytics,
            iab: iab,
            batchOpt: batchOpt,
            lorvarelConfig: lorvarelConfig,
            gameConfigCommon: gameConfigCommon,
            gameConfig: gameConfig,
            dialogFactory: dialogFactory,
            mainLogoTextureReplacement: mainLogoTextureReplacement,
            lorvarelXPromoConfig: lorvarelXPromoConfig,
            enableRandomElements: true,
            enableNoAdsCross: false,
            coinCollectSound: coinCollectSound,
            eventStream: eventStream
          ), ponyInit);  
        },
        createPurchasesPart: screensPart => new PurchasesInitPartPony(new PurchasesInitPartArgs(
          purchaseContentModels: modelsInitPart.cModels,
          worldModels: modelsInitPart.wModels,
          somethingEverPurchased: modelsInitPart.somethingEverPurchased,
          unlockedAll: unlockedAll,
          ads: ads.future,
          gameIAPs: gameData.gameIAPs, 
          iab: iab, 
          screensPart: screensPart,
          noAds: noAds,
          analytics: analytics,
          dialogFactory: dialogFactory,
          noAdsDisabled: noAdsDisabled
        ), screensPart)
      );
  }
}
