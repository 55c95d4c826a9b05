/*
 * Builds the Batch SDK configuration for the game and turns Batch unlock events into game state.
 * createBatchCfg checks the platform key, then registers callbacks: before setup it sets the push
 * sender id and the automatic-offer handler, and after setup it registers for notifications and
 * hooks the code redeem and restore events. Redeemed offers go through redeem, which matches each
 * offer resource to a world model and unlocks it permanently or until a time decoded from its
 * quantity. Offer features then go to redeemFeatures, which can set the shared batchUnlockedAll
 * flag. Every redeem and restore outcome is reported to analytics, and most also show a short
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Batch;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  public static class BatchGameSupport {
    /// <summary>
    /// Static entry point that hands out the single RealBatchGameSupport instance.
    /// </summary>
    public static IBatchGameSupport instance { get { return RealBatchGameSupport.instance; } }
  }

  class RealBatchGameSupport : IBatchGameSupport {
    public static readonly RealBatchGameSupport instance = new RealBatchGameSupport();

    RealBatchGameSupport() {}

    public Option<BatchCfg> createBatchCfg(ImmutableArray<WorldModel> wModels, IRxRef<bool> batchUnlockedAll, LORVARELAnalytics analytics, DialogFactory dialogFactory) {
      var android = GeneratedBuildInfo.batchAndroidKey;
      var iOS = GeneratedBuildInfo.batchIOSKey;

      // Only the key for the running platform is checked, so other platforms such as the editor
      // still get a config even when both keys are empty.
      if (
        (Application.platform == RuntimePlatform.Android && string.IsNullOrEmpty(android))
        ||
        (Application.platform == RuntimePlatform.IPhonePlayer && string.IsNullOrEmpty(iOS))
      )
        return F.none<BatchCfg>();

      // Push registration and automatic offer redemption are both switched on only when a GCM
      // sender id is set.
      var useNotifications = !string.IsNullOrEmpty(GeneratedBuildInfo.batchGCMSenderId);
      var callbacks = new BatchCfg.SetupCallbacks(
        onBeforeSetup: batch => {
          if (useNotifications) {
            batch.Push.GCMSenderID = GeneratedBuildInfo.batchGCMSenderId;
            // This handler is attached before setup, and only when notifications are in use.
            batch.Unlock.RedeemAutomaticOffer += (offer) => redeem(wModels, batchUnlockedAll, offer);
          }
        },
        onAfterSetup: batch => {
          if (useNotifications) {
            batch.Push.RegisterForRemoteNotifications();
            batch.Push.DismissNotifications();
          }

          batch.Unlock.RedeemCodeSuccess +=
            (code, offer) => {
              analytics.report(new AE_BatchRedeem(code, Option<string>.None), debugOnly: false);
              redeem(wModels, batchUnlockedAll, offer);
              var message = "Code redeemed <color=\"green\">successfully!</color>";
              // If the offer carries a reward_message parameter, that text replaces the default
              // success message.
              foreach (var successMessage in offer.AdditionalParameters.get("reward_message")) {
                message = successMessage;
              }
              dialogFactory.createShortInfo(message, "Close", ModalDialog.ButtonColor.ORANGE, 200);
            };
          batch.Unlock.RedeemCodeFailed += (code, reason, infos) => {
            var failureReason = failReasonString(reason, infos);
            analytics.report(new AE_BatchRedeem(code, failureReason.some()), debugOnly: false);

            // An offer that was already acquired is restored instead of reported; the restore
            // result then shows its own dialog through the RestoreSuccess and RestoreFailed
            // handlers.
            if (infos != null && infos.Type == CodeErrorInfoType.AlreadyAcquiredTagOffer) {
              // Try restoring...
              batch.Unlock.Restore();
            }
            else {
              dialogFactory.createShortInfo(
                "<color=\"red\">Error</color> redeeming code:\n" + failureReason, 
                closeText: "Close",
                buttonColor: ModalDialog.ButtonColor.ORANGE, 
                height: 300
              );
            }
          };
          batch.Unlock.RestoreSuccess += features => {
            analytics.report(new AE_BatchRestore(Option<string>.None), debugOnly: false);
            redeemFeatures(batchUnlockedAll, features);
            dialogFactory.createShortInfo(
              "Restore <color=\"green\">successful!</color>", 
              closeText: "Close", buttonColor: ModalDialog.ButtonColor.ORANGE, height: 200
            );
          };
          batch.Unlock.RestoreFailed += reason => {
            analytics.report(new AE_BatchRestore(reason.ToString().some()), debugOnly: false);
            dialogFactory.createShortInfo(
              "Restore failed.", 
              closeText: "Close", buttonColor: ModalDialog.ButtonColor.ORANGE, height: 200
            );
          };
        }
      );
      
      return new BatchCfg(android, iOS, callbacks).some();
    }

    /// <summary>
    /// Any exception is caught below, logged, and stops processing of the remaining resources and
    /// of the offer's features.
    /// </summary>
    static void redeem(ImmutableArray<WorldModel> wModels, IRxRef<bool> batchUnlockedAll, Offer offer) {
      try {
        if (Log.isDebug) Log.rdebug("[Batch] redeem offer: " + offer.Reference);
        foreach (var resource in offer.Resources) {
          // Underscores become spaces before a case-insensitive match against each world's binding
          // prefix, so a resource "world_two" matches the prefix "World Two".
          var reference = resource.Reference.Replace('_', ' ');
          var worldModel = wModels.FirstOrDefault(
            wm => string.Equals(wm.binding.prefix, reference, StringComparison.OrdinalIgnoreCase)
          );
          if (worldModel == null) {
            if (Log.isDebug) Log.rdebug("[Batch] Unknown resource: " + reference);
          }
          else {
            var quantity = resource.Quantity;
            var quantityStr = quantity.ToString();
            var until = DateTime.Now;
            // For example, quantity 10048 has the string "10048", the substring after "100" is
            // "48", and the world unlocks for 48 hours from now.
            if (quantityStr.StartsWithFast("100", false)) {
              // "100" followed by a number of hours.
              var hours = int.Parse(quantityStr.Substring(3));
              until = until.AddHours(hours);
            }
            else if (quantity >= 1000000000) {
              // Date encoded as yyyyMMddHH.
              var hour = quantity % 100;
              quantity /= 100;
              var day = quantity % 100;
              quantity /= 100;
              var month = quantity % 100;
              quantity /= 100;
              var year = quantity;
              until = new DateTime(year, month, day, hour, 0, 0);
            }
            else if (quantity == 777) {
              worldModel.unlockPermanently();
              if (Log.isDebug) Log.rdebug("[Batch] unlocked world " + worldModel.binding.name + " PERMANENTLY");
            }
            else {
              Log.error(string.Format("[Batch] wrong date format: '{0}'", quantityStr));
            }

            // Only a quantity of -1 skips this; it is first logged as a wrong format. Every other
            // case, including 777 and unrecognised values, calls unlockTimed with until, which
            // stays DateTime.Now unless a branch moved it.
            if (quantity != -1) {
              if (Log.isDebug) Log.rdebug("[Batch] unlocked world " + worldModel.binding.name + " for " + until);
              worldModel.unlockTimed(until);
            }
          }
        }
        redeemFeatures(batchUnlockedAll, offer.Features);
      }
      catch (Exception e) {
        Log.error("[Batch] redeem error: ");
        Log.error(e);
      }
    }

    /// <summary>
    /// Only the "PRO_VERSION" feature has an effect: it sets the shared flag to true, and nothing
    /// here sets it back. Any other reference is logged as an error.
    /// </summary>
    static void redeemFeatures(IRxRef<bool> batchUnlockedAll, IEnumerable<Feature> features) {
      foreach (var feature in features) {
        if (feature.Reference == "PRO_VERSION") {
          batchUnlockedAll.value = true;
        }
        else {
          Log.error(string.Format("[Batch] unknown feature reference: '{0}'", feature.Reference));
        }
      }
    }

    /// <summary>
    /// Maps a failure to user-facing text. Invalid codes are further split by error type, and any
    /// reason or type not listed falls through to the generic message.
    /// </summary>
    static string failReasonString(FailReason reason, CodeErrorInfo infos) {
      switch (reason) {
        case FailReason.NetworkError:
          return "Error connecting to the internet.";
        case FailReason.InvalidCode:
          switch (infos.Type) {
            case CodeErrorInfoType.AlreadyConsumed:
              return "This code was already acquired.";
            case CodeErrorInfoType.AlreadyAcquiredTagOffer:
              return "You have already consumed this offer.";
            case CodeErrorInfoType.CappingReached:
              return "Offer cap was already reached. Be quicker next time!";
            case CodeErrorInfoType.Expired:
              return "This code has expired.";
            case CodeErrorInfoType.InvalidCode:
              return "The code you entered is invalid.";
            case CodeErrorInfoType.MissingCondition:
              return "Not all conditions were met for this offer.";
            case CodeErrorInfoType.NotStarted:
              return "This promotion has not been started yet.";
            case CodeErrorInfoType.NotEligible:
              return "You are not eligible for this offer.";
            case CodeErrorInfoType.Unsupported:
              return "Offer unsupported.";
            case CodeErrorInfoType.ServerError:
              return "Server error.";
            case CodeErrorInfoType.Paused:
              return "This offer was paused.";
          }
          break;
      }
      return "Unknown error while redeeming code.";
    }
  }
}
