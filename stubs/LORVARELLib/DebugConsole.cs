// Replacement for com.beltelor.LORVARELLib: the debug console.
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  public class DConsole {
    public static readonly DConsole instance = new DConsole();

    public readonly Dictionary<string, Action> entries = new Dictionary<string, Action>();
    public event Action<DConsole> onShow;

    public void show() { onShow?.Invoke(this); }
    public Registrar registrarFor(string name) { return new Registrar(this, name); }

    public class Registrar {
      readonly DConsole console;
      readonly string name;

      public Registrar(DConsole console, string name) {
        this.console = console;
        this.name = name;
      }

      public void register(string label, Action action) { console.entries[name + "/" + label] = action; }
    }
  }
}
