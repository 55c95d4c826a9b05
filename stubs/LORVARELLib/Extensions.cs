// Replacement for com.beltelor.LORVARELLib: extension methods.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class Exts {
    public static bool StartsWithFast(this string s, string prefix, bool ignoreCase) {
      return s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) {
      V value;
      return dict.TryGetValue(key, out value) ? value.some() : F.none<V>();
    }

    public static A clone<A>(this A prefab) where A : UnityEngine.Object { return UnityEngine.Object.Instantiate(prefab); }
  }
}
