/*
 * Logs analytics events through reflection: after the event's type name, every public field of the
 * event object is written as name=value. The AE_ classes are those events. They carry Batch redeem
 * and restore outcomes, ad fetch stages per network, and an OGury fetch that ran past its maximum
 * wait.
 */
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalytics {
    public void report(object ev, bool debugOnly = false) {
      // Events marked debugOnly are dropped when debug logging is off.
      if (debugOnly && !Log.isDebug) return;
      // For example, AE_LORVARELAds_AdFetch(OGury, Success) logs its fields as network=OGury and
      // kind=Success.
      var fields = ev.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(ev));
      Log.rdebug("[Analytics] " + ev.GetType().Name + " " + string.Join(", ", fields));
    }
  }

  public class AE_BatchRedeem {
    public readonly string code;
    public readonly Option<string> failure;

    public AE_BatchRedeem(string code, Option<string> failure) {
      this.code = code;
      this.failure = failure;
    }
  }

  public class AE_BatchRestore {
    public readonly Option<string> failure;
    public AE_BatchRestore(Option<string> failure) { this.failure = failure; }
  }

  public class AE_LORVARELAds_AdFetch {
    public enum Kind { Requested, Success, Fail }

    public readonly AdNetwork network;
    public readonly Kind kind;

    public AE_LORVARELAds_AdFetch(AdNetwork network, Kind kind) {
      this.network = network;
      this.kind = kind;
    }
  }

  public class AE_LORVARELAds_OGuryFetchExpired {
    public readonly Duration maxWait;
    public AE_LORVARELAds_OGuryFetchExpired(Duration maxWait) { this.maxWait = maxWait; }
  }
}
