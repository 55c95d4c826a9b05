// Replacement for com.beltelor.LORVARELLib: logging to the console.
using System;

namespace com.beltelor.LORVARELLib.Logger {
  public static class Log {
    public static bool isDebug = true;

    public static void rdebug(string message) { Console.WriteLine(message); }
    public static void error(string message) { Console.WriteLine("[ERROR] " + message); }
    public static void error(Exception e) { error(e.ToString()); }
  }
}
