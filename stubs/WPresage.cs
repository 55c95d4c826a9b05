// Stand-in for the OGury Presage ad SDK: answers on the next frame as `answer` says.
using com.beltelor.LORVARELLib.Concurrent;

public static class WPresage {
  public enum Answer { Found, NotFound, None }

  public static Answer answer = Answer.Found;
  public static bool initialized;
  public static int eulasShown;

  public interface IADHandler {
    void OnAdNotFound();
    void OnAdFound();
    void OnAdClosed();
  }

  public static void Initialize() { initialized = true; }
  public static void showEula() { eulasShown++; }

  public static void AdToServe(string type, IADHandler handler) {
    ASync.WithDelay(0, () => {
      if (answer == Answer.Found) {
        handler.OnAdFound();
        handler.OnAdClosed();
      }
      else if (answer == Answer.NotFound) handler.OnAdNotFound();
    });
  }
}
