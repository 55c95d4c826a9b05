/*
 * A customize-screen component whose nested Init is handed unlock state, ads, IAB and analytics,
 * but keeps only the screen reference that the pony screens part reparents.
 */
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class PonyCustomizeScreen : MonoBehaviour {
    public class Init {
      public readonly PonyCustomizeScreen screen;

      public Init(
        PonyCustomizeScreen screen, IRxVal<bool> unlockedAll, Future<LORVARELAds> ads, ITLPIAB iab,
        LORVARELAnalytics analytics
      ) {
        this.screen = screen;
      }
    }
  }
}
