// Replacement for com.beltelor.LORVARELLib: functional types.
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public delegate A Fn<A>();

  public struct Unit {}

  public struct Option<A> {
    public static readonly Option<A> None = new Option<A>();

    readonly A value;
    readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public Option<B> map<B>(Func<A, B> mapper) { return isSome ? F.some(mapper(value)) : Option<B>.None; }

    public IEnumerator<A> GetEnumerator() {
      if (isSome) yield return value;
    }

    public override string ToString() { return isSome ? "Some(" + value + ")" : "None"; }
  }

  public static class F {
    public static Option<A> some<A>(this A value) { return new Option<A>(value); }
    public static Option<A> none<A>() { return Option<A>.None; }
  }

  public struct Either<A, B> {
    readonly A left;
    readonly B right;
    readonly bool isLeft;

    public Either(A left) {
      this.left = left;
      isLeft = true;
    }

    public Either(B right) {
      this.right = right;
    }

    public void voidFold(Action<A> onLeft, Action<B> onRight) {
      if (isLeft) onLeft(left);
      else onRight(right);
    }
  }
}
