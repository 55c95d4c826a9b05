// Replacement for com.beltelor.LORVARELLib: ad listener helpers.
using System;

namespace com.beltelor.LORVARELLib.Android.Ads {
  public static class BaseAdListener {
    public static void invoke(Action action) { action?.Invoke(); }
  }
}
