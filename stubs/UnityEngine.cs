// Stand-in for the Unity engine (host), with a frame loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer }

  public static class Application {
    /// <summary>
    /// The platform is a fixed, settable field here, whereas Unity's read-only property reports the
    /// platform actually running.
    /// </summary>
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
  }

  public class Object {
    public string name;

    public static T Instantiate<T>(T original) where T : Object {
      var source = original as GameObject ?? (original as Component).gameObject;
      var copy = new GameObject(source.name);
      foreach (var c in source.components.Where(c => !(c is Transform))) copy.add((Component) c.MemberwiseClone());
      return (T) (original is GameObject ? copy : (Object) copy.components.First(c => c.GetType() == original.GetType()));
    }

    /// <summary>
    /// Works only on GameObjects and removes the object at once, whereas Unity also destroys
    /// components and assets and defers destruction to the end of the frame.
    /// </summary>
    public static void Destroy(Object obj) {
      var go = (GameObject) obj;
      go.transform.SetParent(null, false);
      GameObject.all.Remove(go);
    }
  }

  public class GameObject : Object {
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    public readonly Transform transform;
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name) {
      this.name = name;
      transform = add(new Transform());
      all.Add(this);
    }

    /// <summary>
    /// Only this object's own flag changes, so the frame loop still updates active children of an
    /// inactive parent, which Unity would skip.
    /// </summary>
    public void SetActive(bool value) { activeSelf = value; }
    public T AddComponent<T>() where T : Component, new() { return add(new T()); }
    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

    internal T add<T>(T component) where T : Component {
      component.gameObject = this;
      components.Add(component);
      return component;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
  }

  public class Transform : Component, IEnumerable {
    readonly List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }

    public void SetParent(Transform parent, bool worldPositionStays) {
      this.parent?.children.Remove(this);
      this.parent = parent;
      parent?.children.Add(this);
    }

    public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
  }

  public class RectTransform : Transform {}
  public class ScriptableObject : Object {}
  public class Sprite : Object {}
  public class Texture2D : Object {}
  public class Material : Object {}
  public class AudioClip : Object {}
  public class SpriteRenderer : Component { public Sprite sprite; }

  public class AudioSource : Component {
    public AudioClip clip;
    public float volume = 1, pitch = 1;
    public Audio.AudioMixerGroup outputAudioMixerGroup;
    public bool isPlaying { get; private set; }
    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
  }

  public class WaitForSeconds {
    internal readonly float until;
    public WaitForSeconds(float seconds) { until = MonoBehaviour.time + seconds; }
  }

  public class MonoBehaviour : Component {
    static readonly List<IEnumerator> routines = new List<IEnumerator>();
    internal static float time;
    bool started;

    public void StartCoroutine(IEnumerator routine) {
      // Runs the first step at once as Unity does, but returns nothing where Unity returns a
      // Coroutine.
      if (routine.MoveNext()) routines.Add(routine);
    }

    // Stand-in only: plays a frame, Start and Update by name as Unity does, then the coroutines.
    public static void frame(float dt) {
      time += dt;
      var running = routines.ToList();
      foreach (var b in GameObject.all.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList()) {
        if (!b.started) b.call("Start");
        b.started = true;
        b.call("Update");
      }
      foreach (var r in running)
        if (!(r.Current is WaitForSeconds wait && wait.until > time) && !r.MoveNext()) routines.Remove(r);
    }

    void call(string method) {
      var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
        var m = type.GetMethod(method, flags);
        if (m != null) {
          m.Invoke(this, null);
          return;
        }
      }
    }
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object {}
}
