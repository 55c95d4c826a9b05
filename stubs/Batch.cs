// Stand-in for the Batch SDK and its server, whose offers the caller fills.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Batch {
  public enum FailReason { NetworkError, InvalidCode }

  public enum CodeErrorInfoType {
    AlreadyConsumed, AlreadyAcquiredTagOffer, CappingReached, Expired, InvalidCode, MissingCondition,
    NotStarted, NotEligible, Unsupported, ServerError, Paused
  }

  public class CodeErrorInfo {
    public readonly CodeErrorInfoType Type;
    public CodeErrorInfo(CodeErrorInfoType type) { Type = type; }
  }

  public class Resource {
    public readonly string Reference;
    public readonly int Quantity;

    public Resource(string reference, int quantity) {
      Reference = reference;
      Quantity = quantity;
    }
  }

  public class Feature {
    public readonly string Reference;
    public Feature(string reference) { Reference = reference; }
  }

  public class Offer {
    public readonly string Reference;
    public readonly Resource[] Resources;
    public readonly Feature[] Features;
    public readonly Dictionary<string, string> AdditionalParameters;

    public Offer(string reference, Resource[] resources, Feature[] features, Dictionary<string, string> additionalParameters) {
      Reference = reference;
      Resources = resources;
      Features = features;
      AdditionalParameters = additionalParameters;
    }
  }

  public static class BatchServer {
    public static bool online = true;
    public static readonly Dictionary<string, Offer> offers = new Dictionary<string, Offer>();
    public static readonly List<Offer> automaticOffers = new List<Offer>();
    public static readonly List<Offer> acquired = new List<Offer>();
  }

  public class PushModule {
    public string GCMSenderID;
    /// <summary>
    /// Does nothing in this stub, unlike Batch, which registers the device for push notifications.
    /// </summary>
    public void RegisterForRemoteNotifications() {}
    public void DismissNotifications() {}
  }

  public class UnlockModule {
    public event Action<Offer> RedeemAutomaticOffer;
    public event Action<string, Offer> RedeemCodeSuccess;
    public event Action<string, FailReason, CodeErrorInfo> RedeemCodeFailed;
    public event Action<List<Feature>> RestoreSuccess;
    public event Action<FailReason> RestoreFailed;

    internal void start() {
      foreach (var offer in BatchServer.automaticOffers) {
        BatchServer.acquired.Add(offer);
        RedeemAutomaticOffer?.Invoke(offer);
      }
    }

    /// <summary>
    /// Answers at once from the BatchServer tables, unlike Batch, which asks its server and reports
    /// the result later.
    /// </summary>
    public void RedeemCode(string code) {
      Offer offer;
      if (!BatchServer.online)
        RedeemCodeFailed?.Invoke(code, FailReason.NetworkError, null);
      else if (!BatchServer.offers.TryGetValue(code, out offer))
        RedeemCodeFailed?.Invoke(code, FailReason.InvalidCode, new CodeErrorInfo(CodeErrorInfoType.InvalidCode));
      else if (BatchServer.acquired.Contains(offer))
        RedeemCodeFailed?.Invoke(code, FailReason.InvalidCode, new CodeErrorInfo(CodeErrorInfoType.AlreadyAcquiredTagOffer));
      else {
        BatchServer.acquired.Add(offer);
        RedeemCodeSuccess?.Invoke(code, offer);
      }
    }

    public void Restore() {
      if (BatchServer.online) RestoreSuccess?.Invoke(BatchServer.acquired.SelectMany(o => o.Features).ToList());
      else RestoreFailed?.Invoke(FailReason.NetworkError);
    }
  }

  public class BatchPlugin {
    public readonly PushModule Push = new PushModule();
    public readonly UnlockModule Unlock = new UnlockModule();

    /// <summary>
    /// The API key is ignored here, unlike Batch, which starts with it.
    /// </summary>
    public void StartPlugin(string apiKey) { Unlock.start(); }
  }
}
