/*
 * Volume settings screen whose sliders start from the stored values and write changes back as they
 * move.
 */
using UnityEngine;

namespace Ixrorio {
	public class SettingsMenu : ScreenController {
		public UIButton closeButton;
		public UISlider sfxVolume;
		public UISlider musicVolume;

		#region implemented abstract members of ScreenController

		public override void Start ()
		{			
			screenName = "SettingsMenu";

			base.Start ();

			EventDelegate.Add(closeButton.onClick, CloseScreen);
			// The SFX slider feeds both the NGUI sound volume and the MasterAudio mixer volume.
			EventDelegate.Add(sfxVolume.onChange, OnSFXVolumeChange);
            EventDelegate.Add(musicVolume.onChange, OnMusicVolumeChange);

            sfxVolume.value = NGUITools.soundVolume;
            // With no saved music volume, the slider starts at full volume, 1.
            musicVolume.value = DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume.HasValue ? DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume.Value : 1;
		}
		#endregion

        void OnMusicVolumeChange() {
            DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume = musicVolume.value;
        }

        void OnSFXVolumeChange() {
            NGUITools.soundVolume = sfxVolume.value;
            DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume = sfxVolume.value;
        }
    }
}
