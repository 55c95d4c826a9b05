/*
 * Builds the interstitial ad chain. Each network factory checks whether the current runtime
 * platform is in its list, runs the network's init to get optional data, and turns that data into
 * show and fetch functions along with a reporter that logs fetch analytics tagged with the
 * network. LORVARELAds runs every registered factory once at construction and keeps the
 * interstitials created, in factory order. showInterstitial walks that list, fetching from each
 * network in turn and showing the first whose fetch yields true. Its future ends true after a
 * show, or false once the list runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { OGury }

  public static class AdNetworkProvider {
    public class InitData {
      public readonly LORVARELConfig cfg;
      public readonly LORVARELAnalytics analytics;

      public InitData(LORVARELConfig cfg, LORVARELAnalytics analytics) {
        this.cfg = cfg;
        this.analytics = analytics;
      }
    }

    public class FetchReporter {
      readonly AdNetwork network;
      readonly LORVARELAnalytics analytics;

      public FetchReporter(AdNetwork network, LORVARELAnalytics analytics) {
        this.network = network;
        this.analytics = analytics;
      }

      public void report(AE_LORVARELAds_AdFetch.Kind kind) { analytics.report(new AE_LORVARELAds_AdFetch(network, kind)); }
    }

    public interface IFactory {
      Option<InterstitialFns> create(InitData initData);
    }

    public class Factory<Data> : IFactory {
      readonly RuntimePlatform[] platforms;
      readonly Func<InitData, Option<InterstitialFns>> createOnPlatform;

      public Factory(
        AdNetwork network, RuntimePlatform[] platforms, Func<InitData, Option<Data>> init,
        Func<Data, FetchReporter, InterstitialFns> createInterstitial
      ) {
        this.platforms = platforms;
        // Built once per factory. A FetchReporter is made only when init yields data, and init
        // itself runs only after create's platform check passes.
        createOnPlatform = initData =>
          init(initData).map(data => createInterstitial(data, new FetchReporter(network, initData.analytics)));
      }

      public Option<InterstitialFns> create(InitData initData) {
        // For example, a factory listing Android and IPhonePlayer gives none on LinuxPlayer
        // without calling init at all.
        return platforms.Contains(Application.platform) ? createOnPlatform(initData) : F.none<InterstitialFns>();
      }
    }
  }

  public class AdNetworkProviderHelpers {
    public static Action logger0(AdNetwork network, string name) { return () => Log.rdebug("[" + network + "] " + name); }
    /// <summary>
    /// Wraps data that is always available as some, for network inits that cannot fail.
    /// </summary>
    public static Option<Data> createData<Data>(Data data) { return data.some(); }
  }

  public class InterstitialFns {
    public readonly Action show;
    public readonly Fn<Future<bool>> fetch;

    public InterstitialFns(AdNetwork network, Action show, Fn<Future<bool>> fetch) {
      this.show = show;
      this.fetch = fetch;
    }
  }

  public class LORVARELAds {
    static readonly AdNetworkProvider.IFactory[] factories = { OGuryAdNet.factory };

    readonly List<InterstitialFns> interstitials = new List<InterstitialFns>();

    public LORVARELAds(LORVARELConfig cfg, LORVARELAnalytics analytics) {
      var initData = new AdNetworkProvider.InitData(cfg, analytics);
      foreach (var factory in factories)
        foreach (var interstitial in factory.create(initData)) interstitials.Add(interstitial);
    }

    public Future<bool> showInterstitial() { return Future<bool>.async((promise, _) => showFrom(0, promise)); }

    void showFrom(int index, Promise<bool> promise) {
      // The index reaching Count ends the chain with false; with no interstitials this happens at
      // once.
      if (index == interstitials.Count) promise.tryComplete(false);
      else interstitials[index].fetch().onComplete(found => {
        // Each step starts only after the previous fetch completes. For example, with two
        // networks, fetch 0 gives false, so showFrom(1) fetches again; that gives true, so network
        // 1 shows and the result is true.
        if (!found) showFrom(index + 1, promise);
        else {
          interstitials[index].show();
          promise.tryComplete(true);
        }
      });
    }
  }
}
