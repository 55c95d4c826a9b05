/*
 * Forwards the three WPresage ad handler callbacks to C# events through BaseAdListener.invoke, so
 * OGury code can attach and detach several handlers at runtime.
 */
using com.beltelor.LORVARELLib.Android.Ads;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class OGuryAdListener : WPresage.IADHandler {
    public event System.Action onAdNotFound;
    public event System.Action onAdFound;
    public event System.Action onAdClosed;

    public void OnAdNotFound() { BaseAdListener.invoke(onAdNotFound); }
    public void OnAdFound() { BaseAdListener.invoke(onAdFound); }
    public void OnAdClosed() { BaseAdListener.invoke(onAdClosed); }
  }
}
