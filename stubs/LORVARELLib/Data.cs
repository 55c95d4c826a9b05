// Replacement for com.beltelor.LORVARELLib: data types.
namespace com.beltelor.LORVARELLib.Data {
  public struct Duration {
    public readonly float seconds;

    public Duration(float seconds) { this.seconds = seconds; }
  }
}
