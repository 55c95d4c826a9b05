/*
 * Builds an Android-only OGury ad network factory. Its init step starts WPresage, may schedule
 * EULA prompts, creates one listener shared by all later fetches, adds debug-console actions and
 * bundles config, listener and analytics. Each interstitial fetch returns a future that hooks its
 * handlers onto that listener and requests an ad. The future settles on the first of found, not
 * found or timeout, and the handlers are then unhooked.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class OGuryAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.OGury;

    struct FactoryData {
      public readonly OGuryCfg cfg;
      public readonly OGuryAdListener listener;
      public readonly LORVARELAnalytics analytics;

      public FactoryData(
        OGuryCfg cfg, OGuryAdListener listener, LORVARELAnalytics analytics
      ) {
        this.cfg = cfg;
        this.listener = listener;
        this.analytics = analytics;
      }
    }

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK, new[] { RuntimePlatform.Android }, initData => {
          var cfg = initData.cfg;
          WPresage.Initialize();
          if (Log.isDebug) Log.rdebug($"Showing OGury EULA at init = {cfg.ogury.eulaAtInit}");
          // With the flag on, the EULA is requested ten times, at delays 1, 3, 5 and so on up to
          // 19, because i starts at 1 and steps by two.
          if (cfg.ogury.eulaAtInit) {
            // Hack: OGury likes to get eula shown after game logo is in place.
            for (var i = 1; i <= 20; i+=2)
              ASync.WithDelay(i, WPresage.showEula);
          }
          var listener = new OGuryAdListener();
          if (LORVARELGame.adNetworkLogging.value) {
            listener.onAdFound += AdNetworkProviderHelpers.logger0(NETWORK, "onAdFound");
            listener.onAdClosed += AdNetworkProviderHelpers.logger0(NETWORK, "onAdClosed");
            listener.onAdNotFound += AdNetworkProviderHelpers.logger0(NETWORK, "onAdNotFound");
          }
          DConsole.instance.onShow += dc => {
            var consoleRegistrar = dc.registrarFor(NETWORK.ToString());
            consoleRegistrar.register("Show Interstitial", () => showInterstitial(listener));
            consoleRegistrar.register("Show EULA", WPresage.showEula);
          };
          return AdNetworkProviderHelpers.createData(
            new FactoryData(cfg.ogury, listener, initData.analytics)
          );
        },
        createInterstitial: (data, report) => new InterstitialFns(
          NETWORK, () => { },
          () => Future<bool>.async((promise, future) => {
            System.Action onAdFound = () => {
              promise.tryComplete(true);
              report.report(AE_LORVARELAds_AdFetch.Kind.Success);
            };
            System.Action onAdNotFound = () => {
              promise.tryComplete(false);
              report.report(AE_LORVARELAds_AdFetch.Kind.Fail);
            };

            ASync.WithDelay(
              data.cfg.maxWaitForAdSeconds.seconds, () => {
                // If a callback already settled the fetch, tryComplete fails and nothing is
                // reported; otherwise the result becomes false, the expiry is logged and
                // onAdNotFound adds a Fail report.
                if (!promise.tryComplete(false)) return;
                data.analytics.report(
                  new AE_LORVARELAds_OGuryFetchExpired(data.cfg.maxWaitForAdSeconds)
                );
                onAdNotFound();
              }, null, TimeScale.Realtime
            );

            // Handlers and the timer are in place before the request, so a callback raised during
            // it is not lost.
            data.listener.onAdFound += onAdFound;
            data.listener.onAdNotFound += onAdNotFound;

            showInterstitial(data.listener);
            report.report(AE_LORVARELAds_AdFetch.Kind.Requested);
            // Because the listener is shared, detaching on completion keeps a finished fetch from
            // reporting again on a later fetch's events.
            future.onComplete(_ => {
              data.listener.onAdFound -= onAdFound;
              data.listener.onAdNotFound -= onAdNotFound;
            });
          }))
      );

    /// <summary>
    /// Requests an ad for the "interstitial" placement through the given handler, and is used by
    /// both fetches and the debug console.
    /// </summary>
    public static void showInterstitial(WPresage.IADHandler listener) {
      WPresage.AdToServe("interstitial", listener);
    }
  }
}
