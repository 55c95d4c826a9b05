// Replacement for com.beltelor.LORVARELLib: reactive values.
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface IRxVal<A> {
    A value { get; }
    void subscribe(Action<A> onValue);
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) { return new RxRef<A>(value); }
  }

  class RxRef<A> : IRxRef<A> {
    A current;
    event Action<A> changed;

    public RxRef(A value) { current = value; }

    public A value {
      get { return current; }
      set {
        if (EqualityComparer<A>.Default.Equals(current, value)) return;
        current = value;
        changed?.Invoke(value);
      }
    }

    public void subscribe(Action<A> onValue) {
      changed += onValue;
      onValue(current);
    }
  }

  public class Subject<A> {}
}
