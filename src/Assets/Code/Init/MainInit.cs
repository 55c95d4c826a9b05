/*
 * Starts the game from Unity's Start call. It builds one world model per world binding in the game
 * data, wraps the config and the ad system as delayed-init subsystems whose futures are completed
 * with values already at hand, and creates Batch operations when a Batch config exists. It then
 * starts the pony or the advanced main controller as a coroutine, chosen by the runtime type of
 * the game data, and passes both controllers the same shared objects. Each init-part class takes a
 * wide argument list but keeps only what its init step uses. The ads part shows an interstitial
 * once ads are ready, the screens part hides every screen, and the purchases part sets the no-ads
 * button's visibility from the unlock state.
 */
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Models.Purchases;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Preferences;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  public class MainInit : MonoBehaviour {
    public DataForGameType gameData;
    public ScreensBinding screens;
    public RateUs rateUs;
    public RectTransform additionalButtonsPanel;
    public SpriteRenderer background;
    public UIClickForwarder noAds;
    public OfferwallButtonPositions offerwall;
    public Ferr2DT_PathTerrain menuTerrain;
    public AudioSource backgroundAudio;
    public Audio coinCollectSound;
    public Transform dialogParent;
    /// <summary>
    /// Default used unless the inspector sets one: OGury without EULA at init. Start passes this
    /// one object both to the config subsystem and to the LORVARELAds constructor.
    /// </summary>
    public LORVARELConfig lorvarelConfig = new LORVARELConfig(new OGuryCfg(false, new Duration(5)));
    /// <summary>
    /// Set only in Start, so anything that reads models or batchOpt before Start runs sees the
    /// field defaults.
    /// </summary>
    public ModelsInitPart models;
    public Option<BatchOps> batchOpt;

    void Start() {
      var analytics = new LORVARELAnalytics();
      // One WorldModel per world binding, in the asset's order. There are no purchase content
      // models, the preferences are fresh, and somethingEverPurchased starts false.
      models = new ModelsInitPart(
        gameData.worlds.Select(w => new WorldModel(w)).ToImmutableArray(),
        ImmutableArray<PurchaseContentModel>.Empty, new GamePrefs(), RxRef.a(false)
      );
      // A ref separate from somethingEverPurchased. It goes to Batch setup as its unlock-all ref
      // and also to the main controller, so both share the same unlock state.
      var unlockedAll = RxRef.a(false);
      var dialogFactory = new DialogFactory(dialogParent);
      var config = initialized(lorvarelConfig);
      // Constructing LORVARELAds runs the ad network factories here, before the controller
      // coroutine starts.
      var ads = initialized(new LORVARELAds(lorvarelConfig, analytics));
      // BatchOps is built only when a Batch config is present, and its constructor starts the
      // Batch plugin at once.
      batchOpt = BatchGameSupport.instance.createBatchCfg(models.wModels, unlockedAll, analytics, dialogFactory)
        .map(cfg => new BatchOps(cfg));
      var stageReporting = new StageReporting<InitStageName>();
      var iab = new UnpaidIAB();
      // Nothing in Start completes this promise.
      var xPromoConfig = new DelayedInitSubsystem<TLPXPromoConfig>(new Promise<TLPXPromoConfig>());

      // A non-null result picks the pony controller. Otherwise gameData must be advanced data,
      // because any other type fails the cast below with InvalidCastException.
      var ponyData = gameData as DataForGameTypePony;
      // The chosen controller's init returns the enumerator that StartCoroutine drives. The two
      // branches differ only in the data type and the game config object.
      StartCoroutine(ponyData != null
        ? MainControllerPony.init(
          stageReporting, ponyData, screens, iab, rateUs, additionalButtonsPanel, background, noAds, offerwall,
          menuTerrain, backgroundAudio, unlockedAll, models, analytics, ads, batchOpt, config, new GameConfigCommon(),
          new PonyGameConfig(), dialogFactory, new Promise<Unit>(), new Promise<Texture2D>(),
          F.none<GreedyGameLORVARELManager>(), xPromoConfig, coinCollectSound, new Subject<ScreenEvent>()
        )
        : MainControllerAdvanced.init(
          stageReporting, (DataForGameTypeAdvanced) gameData, screens, iab, rateUs, additionalButtonsPanel, background,
          noAds, offerwall, menuTerrain, backgroundAudio, unlockedAll, models, analytics, ads, batchOpt, config,
          new GameConfigCommon(), new AdvancedGameConfig(), dialogFactory, new Promise<Unit>(), new Promise<Texture2D>(),
          F.none<GreedyGameLORVARELManager>(), xPromoConfig, coinCollectSound, new Subject<ScreenEvent>()
        )
      );
    }

    /// <summary>
    /// Wraps a value that is already at hand as a delayed-init subsystem. The future's only step
    /// completes its promise with that value, so code written against delayed subsystems can be
    /// given ready ones.
    /// </summary>
    static IDelayedInitSubsystem<A> initialized<A>(A value) {
      return new DelayedInitSubsystem<A>(Future<A>.async((promise, _) => promise.tryComplete(value)));
    }
  }

  /// <summary>
  /// Groups the model data built in Start so that init parts can receive it as one object.
  /// </summary>
  public class ModelsInitPart {
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly ImmutableArray<PurchaseContentModel> cModels;
    public readonly GamePrefs gamePrefs;
    public readonly IRxVal<bool> somethingEverPurchased;

    public ModelsInitPart(
      ImmutableArray<WorldModel> wModels, ImmutableArray<PurchaseContentModel> cModels, GamePrefs gamePrefs,
      IRxVal<bool> somethingEverPurchased
    ) {
      this.wModels = wModels;
      this.cModels = cModels;
      this.gamePrefs = gamePrefs;
      this.somethingEverPurchased = somethingEverPurchased;
    }
  }

  public class AdsInitPartArgs {
    public readonly IDelayedInitSubsystem<LORVARELAds> ads;

    public AdsInitPartArgs(
      OfferwallButtonPositions offerwall, UIClickForwarder noAds, IDelayedInitSubsystem<LORVARELAds> ads,
      LORVARELAnalytics analytics, ITLPIAB iab, Future<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon, Option<GreedyGameLORVARELManager> greedyGameManager
    ) {
      this.ads = ads;
    }
  }

  public class AdsInitPart {
    readonly AdsInitPartArgs args;

    public AdsInitPart(AdsInitPartArgs args) { this.args = args; }

    /// <summary>
    /// Waits for the ads subsystem's future, then asks the ad chain to show one interstitial.
    /// </summary>
    public void init() { args.ads.future.onComplete(ads => ads.showInterstitial()); }
  }

  public class ScreensInitPartArgs {
    public readonly ScreensBinding screensBinding;

    public ScreensInitPartArgs(
      DataForGameType gameData, GameFlavor flavor, ImmutableArray<WorldModel> wModels, GamePrefs gamePrefs,
      ScreensBinding screensBinding, RateUs rateUs, RectTransform additionalButtonsPanel,
      IRxRef<WorldModel> selectedWorld, AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain,
      LORVARELAnalytics analytics, ITLPIAB iab, Option<BatchOps> batchOpt,
      IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon,
      AdvancedGameConfig gameConfig, DialogFactory dialogFactory, Future<Texture2D> mainLogoTextureReplacement,
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoConfig, bool enableRandomElements, bool enableNoAdsCross,
      Audio coinCollectSound, Subject<ScreenEvent> eventStream
    ) {
      this.screensBinding = screensBinding;
    }
  }

  public class ScreensInitPart {
    public readonly ScreensBinding screens;
    /// <summary>
    /// Tracks the shown screen; each ScreensInitPart has its own controller.
    /// </summary>
    public readonly ScreenController sc = new ScreenController();

    public ScreensInitPart(ScreensInitPartArgs args) { screens = args.screensBinding; }

    /// <summary>
    /// Virtual so that a subclass can add screens under the root before they are all hidden.
    /// </summary>
    public virtual void init() {
      // Deactivates every direct child of the screens root, including the start screen. This step
      // activates none of them again.
      foreach (Transform screen in screens.transform) screen.gameObject.SetActive(false);
    }
  }

  public class ScreensInitPartAdvanced : ScreensInitPart {
    public ScreensInitPartAdvanced(
      ScreensInitPartArgs args, DataForGameTypeAdvanced gameData, AdvancedGameConfig gameConfig
    ) : base(args) {}
  }

  public class PurchasesInitPartArgs {
    public readonly IRxVal<bool> unlockedAll;
    public readonly UIClickForwarder noAds;

    public PurchasesInitPartArgs(
      ImmutableArray<PurchaseContentModel> purchaseContentModels, ImmutableArray<WorldModel> worldModels,
      IRxVal<bool> somethingEverPurchased, IRxVal<bool> unlockedAll, Future<LORVARELAds> ads, string[] gameIAPs,
      ITLPIAB iab, ScreensInitPart screensPart, UIClickForwarder noAds, LORVARELAnalytics analytics,
      DialogFactory dialogFactory, Future<Unit> noAdsDisabled
    ) {
      this.unlockedAll = unlockedAll;
      this.noAds = noAds;
    }
  }

  public class PurchasesInitPart {
    readonly PurchasesInitPartArgs args;

    public PurchasesInitPart(PurchasesInitPartArgs args) { this.args = args; }

    /// <summary>
    /// Makes the no-ads button active only while unlockedAll is false.
    /// </summary>
    public void init() { args.unlockedAll.subscribe(all => args.noAds.gameObject.SetActive(!all)); }
  }
}

namespace Assets.Code.Models.Purchases {
  public class PurchaseContentModel {}
}

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameLORVARELManager {}
}

namespace Assets.Code.Configuration {
  public class GameConfigCommon {}
  public class AdvancedGameConfig {}
}

namespace Assets.Code.Screens.Events {
  public class ScreenEvent {}
}

namespace Assets.Code.Utils {
  public class Audio {}
}
