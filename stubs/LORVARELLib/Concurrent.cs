// Replacement for com.beltelor.LORVARELLib: futures and delays.
using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public class Future<A> {
    bool completed;
    A result;
    Action<A> listeners;

    public static Future<A> async(Action<Promise<A>, Future<A>> body) {
      var promise = new Promise<A>();
      body(promise, promise);
      return promise;
    }

    public void onComplete(Action<A> listener) {
      if (completed) listener(result);
      else listeners += listener;
    }

    protected bool complete(A value) {
      if (completed) return false;
      completed = true;
      result = value;
      listeners?.Invoke(value);
      return true;
    }
  }

  public class Promise<A> : Future<A> {
    public bool tryComplete(A value) { return complete(value); }
  }

  public enum TimeScale { Realtime }

  public static class ASync {
    static readonly MonoBehaviour helper = new GameObject("ASync").AddComponent<MonoBehaviour>();

    public static void WithDelay(
      float seconds, Action action, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Realtime
    ) {
      (behaviour ?? helper).StartCoroutine(delayed(seconds, action));
    }

    static IEnumerator delayed(float seconds, Action action) {
      yield return new WaitForSeconds(seconds);
      action();
    }
  }
}
