/*
 * Global reactive switches for music and sounds; both start enabled.
 */
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code {
  public static class Settings {
    public static readonly IRxRef<bool> musicEnabled = RxRef.a(true), soundsEnabled = RxRef.a(true);
  }
}
