/*
 * Holds shared game-level types: a global ad-logging switch, Batch plugin keys, the Batch config
 * and the operations that start the plugin, the ads config, and init helpers. BatchOps runs setup
 * in a fixed order: the before-setup callback, the plugin start with the platform's key, then the
 * after-setup callback. Callbacks supplied in a BatchCfg therefore see the plugin both before and
 * after it starts. StageReporting logs when each init stage starts and finishes, and
 * DelayedInitSubsystem exposes a subsystem through a future that may complete later.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens.Factories;
using Batch;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELGame {
    public static readonly IRxRef<bool> adNetworkLogging = RxRef.a(false);
  }

  public static class GeneratedBuildInfo {
    public static string batchAndroidKey = "", batchIOSKey = "", batchGCMSenderId = "";
  }

  public interface IBatchGameSupport {
    Option<BatchCfg> createBatchCfg(
      ImmutableArray<WorldModel> wModels, IRxRef<bool> batchUnlockedAll, LORVARELAnalytics analytics, DialogFactory dialogFactory
    );
  }

  /// <summary>
  /// Holds the Android and iOS plugin keys; each run uses only one of them.
  /// </summary>
  public class BatchCfg {
    public readonly string android, iOS;
    public readonly SetupCallbacks callbacks;

    public BatchCfg(string android, string iOS, SetupCallbacks callbacks) {
      this.android = android;
      this.iOS = iOS;
      this.callbacks = callbacks;
    }

    public class SetupCallbacks {
      public readonly Action<BatchPlugin> onBeforeSetup, onAfterSetup;

      public SetupCallbacks(Action<BatchPlugin> onBeforeSetup, Action<BatchPlugin> onAfterSetup) {
        this.onBeforeSetup = onBeforeSetup;
        this.onAfterSetup = onAfterSetup;
      }
    }
  }

  public class BatchOps {
    public readonly BatchPlugin batch = new BatchPlugin();

    public BatchOps(BatchCfg cfg) {
      cfg.callbacks.onBeforeSetup(batch);
      // iPhone builds use the iOS key, and every other platform, desktop players included, uses
      // the Android key.
      batch.StartPlugin(Application.platform == RuntimePlatform.IPhonePlayer ? cfg.iOS : cfg.android);
      cfg.callbacks.onAfterSetup(batch);
    }

    /// <summary>
    /// Hands the code straight to the plugin's unlock API; outcomes are not reported here.
    /// </summary>
    public void redeemCode(string code) { batch.Unlock.RedeemCode(code); }
  }

  public interface ITLPIAB {}
}

namespace com.beltelor.LORVARELGame.Preferences {
  public class GamePrefs {}
}

namespace com.beltelor.LORVARELGame.Configuration {
  public class LORVARELConfig {
    public readonly OGuryCfg ogury;
    public LORVARELConfig(OGuryCfg ogury) { this.ogury = ogury; }
  }

  public class OGuryCfg {
    public readonly bool eulaAtInit;
    public readonly Duration maxWaitForAdSeconds;

    public OGuryCfg(bool eulaAtInit, Duration maxWaitForAdSeconds) {
      this.eulaAtInit = eulaAtInit;
      this.maxWaitForAdSeconds = maxWaitForAdSeconds;
    }
  }

  public class TLPXPromoConfig {}
}

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// Names of the main init stages that StageReporting logs.
  /// </summary>
  public enum InitStageName { MainInitAds, MainInitScreens, MainInitPurchases, MainInitRest }

  public class StageReporting<A> {
    public void start(A stage) { report(stage, "started"); }
    public void finish(A stage) { report(stage, "finished"); }
    /// <summary>
    /// Each line carries the stage name, the word started or finished, and the local time of day.
    /// </summary>
    static void report(A stage, string what) { Log.rdebug("[Init] " + stage + " " + what + " at " + DateTime.Now.TimeOfDay); }
  }

  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
  }

  /// <summary>
  /// Only exposes the future it was given; completing it is up to whoever holds the promise.
  /// </summary>
  public class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    public Future<A> future { get; }
    public DelayedInitSubsystem(Future<A> future) { this.future = future; }
  }
}
