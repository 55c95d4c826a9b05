/*
 * Plays a car's looping sound with its pitch following the car's speed. The subclass switches to a
 * separate clip while car.materialChanged is true and plays a one-off sound on each change of
 * state. It compares against the previous frame's value so that it reacts only to changes.
 */
using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code {
public class CarAudio : MonoBehaviour {
  public Car car;
  public AudioSource audio;
  public AudioClip audioClip;
  public float volume = 1;

  void Start() {
    audio.clip = audioClip;
    audio.volume = volume;
    // Sound settings are read only once here, when the component starts.
    if (Settings.soundsEnabled.value) audio.Play();
  }

  public virtual void Update() {
    // Pitch rises linearly with speed, so a speed of 50 gives a pitch of 1.5.
    audio.pitch = 1 + car.speed / 100;
  }
}

public class CarAudioWithSick : CarAudio {
  public float sickVolume = 1;
  public AudioClip sickAudio;
  public SoundInfo healSound;
  public SoundInfo gotSickSound;

  bool previousState;

  public override void Update() {
    if (car == null) return;

    if (car.materialChanged) {
      if (!previousState) {
        // The pitch is reset here because base.Update is skipped while the car is in this state,
        // so the pitch stays at 1.
        audio.pitch = 1;
        changeClipAndPlaySound(sickAudio, gotSickSound, sickVolume);
      }
    }
    else {
      if (previousState) changeClipAndPlaySound(audioClip, healSound, volume);
      base.Update();
    }
    // Recording the state after the checks means each transition triggers its clip change only on
    // the first frame it is seen.
    previousState = car.materialChanged;
  }

  void changeClipAndPlaySound(AudioClip audioClip, SoundInfo sound, float volume) {
    audio.clip = audioClip;
    audio.volume = volume;
    if (Settings.soundsEnabled.value) {
      audio.Play();
      // The transition sound plays only when sounds are enabled, together with the new looping
      // clip.
      sound.playIfSet();
    }
  }
}
}

namespace Assets.Code.Sounds {
public class SoundInfo {
  public AudioClip clip;
  public AudioSource source;

  public void playIfSet() {
    // A SoundInfo without a clip does nothing, so transition sounds are optional per component.
    if (clip == null) return;
    source.clip = clip;
    source.Play();
  }
}
}
