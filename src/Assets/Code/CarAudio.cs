using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code {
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
        audio.pitch = 1;
        changeClipAndPlaySound(sickAudio, gotSickSound, sickVolume);
      }
    }
    else {
      if (previousState) changeClipAndPlaySound(audioClip, healSound, volume);
      base.Update();
    }
    previousState = car.materialChanged;
  }

  void changeClipAndPlaySound(AudioClip audioClip, SoundInfo sound, float volume) {
    audio.clip = audioClip;
    audio.volume = volume;
    if (Settings.soundsEnabled.value) {
      audio.Play();
      sound.playIfSet();
    }
  }
}
}
