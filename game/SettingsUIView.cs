/*
 * Toggles sound effects, music and lighting from the settings screen and saves each change. Init
 * reads the audio state from the channel volumes rather than from the saved mute flags, so it must
 * run before any toggle. Each press flips a local flag, reapplies the volume and icon, writes the
 * flag to save data and saves.
 */
using UnityEngine;
using System;

public class SettingsUIView : MonoBehaviour
{
  public event Action HomePressedEvent = () => {};
  public event Action<bool> LightingEnabledEvent = (enabled) => {};
  public GameObject sfxMuteDisplay;
  public GameObject musicMuteDisplay;
  public GameObject lightingOnDisplay;
  public GameObject lightingOffDisplay;
  private bool sfxOn = true;
  private bool musicOn = true;
  private bool lightingOn;

  public void Init()
  {
    sfxOn = AudioManager.GetChannelCategory("sfx").Volume > 0;
    musicOn = AudioManager.GetChannelCategory("music").Volume > 0;
    lightingOn = ApplicationModel.SaveData.isLightingEnabled;
    UpdateState("sfx", sfxMuteDisplay, sfxOn);
    UpdateState("music", musicMuteDisplay, musicOn);
    UpdateLightingState();
  }

  // Update AudioManager and SpriteSwitcher states
  private void UpdateState(string audioCategory, GameObject displayMuteObject, bool isOn)
  {
    // Volume is forced to exactly 1 or 0, so Init also snaps a partial volume to full: a volume of
    // 0.3 reads as on and becomes 1.
    AudioManager.GetChannelCategory(audioCategory).Volume = (isOn) ? 1 : 0;
    displayMuteObject.SetActive(!isOn);
  }

  private void UpdateLightingState()
  {
    lightingOnDisplay.SetActive(lightingOn);
    lightingOffDisplay.SetActive(!lightingOn);
  }

  public void OnSfxMutePressed()
  {
    sfxOn = !sfxOn;
    UpdateState("sfx", sfxMuteDisplay, sfxOn);
    // The stored flag is the mute state, so true here means the sound is off.
    ApplicationModel.SaveData.isSFXmute = !sfxOn;
    ApplicationModel.SaveData.Save();
  }

  public void OnMusicMutePressed()
  {
    musicOn = !musicOn;
    UpdateState("music", musicMuteDisplay, musicOn);
    ApplicationModel.SaveData.isMusicMute = !musicOn;
    ApplicationModel.SaveData.Save();
  }

  public void OnHomeButtonPressed()
  {
    HomePressedEvent();
  }

  public void OnLightingPressed()
  {
    lightingOn = !lightingOn;
    UpdateLightingState();
    ApplicationModel.SaveData.isLightingEnabled = lightingOn;
    ApplicationModel.SaveData.Save();
    // The setting is saved before the event is raised, so listeners that read save data see the
    // new value.
    LightingEnabledEvent(lightingOn);
  }
}
