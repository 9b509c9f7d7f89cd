/*
 * Mobile settings screen with volume sliders, a notification toggle, purchase restore, replays,
 * and buttons that push language, credits and support screens on top. Music volume is saved as its
 * slider moves. SFX volume is applied only when the screen closes, and music volume is written
 * again at that point.
 */
using UnityEngine;
using Soomla.Store;

namespace Ixrorio {
	public class SettingsMenuMobile : ScreenController {
		public UIButton restoreButton;
		public UIButton languageButton;
		public UIButton closeButton;
		public UIButton supportButton;
		public UIButton creditsButton;
		public UISlider sfxVolume;
		public UISlider musicVolume;
		public UIToggle notificationToggle;
        public UIButton replaysButton;
		
		#region implemented abstract members of ScreenController
		
		public override void Start ()
		{			
			screenName = "SettingsMenuMobile";
			
			base.Start ();
			
			EventDelegate.Add(restoreButton.onClick, OnRestore);
			EventDelegate.Add(languageButton.onClick, OnLanguage);
			EventDelegate.Add(closeButton.onClick, OnClose);
			EventDelegate.Add(supportButton.onClick, OnSupport);
			EventDelegate.Add(creditsButton.onClick, OnCredits);
			EventDelegate.Add(musicVolume.onChange, OnMusicVolumeChange);
            EventDelegate.Add(notificationToggle.onChange, OnNotificationToggle);
            EventDelegate.Add(replaysButton.onClick, OnReplays);

            // When no GameManager exists, the sliders keep their scene values and OnClose writes
            // nothing back.
            if (GameManager.Singleton != null) {
                sfxVolume.value = NGUITools.soundVolume;
                musicVolume.value = DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume.HasValue ? DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume.Value : 1;
            }

            // The toggle starts off and its collider is disabled, so it can't be tapped. Its
            // handler copies the value into GameManager and refreshes notifications.
            notificationToggle.startsActive = false;
            notificationToggle.collider.enabled = false;
        }
		#endregion
				
		void OnRestore() {
			// Hands the restore to the store plugin; this screen neither waits for nor shows the
			// result.
			SoomlaStore.RestoreTransactions();
		}
				
		void OnLanguage() {
			ScreenManager.PushScreen ("LanguageMenu");
		}
		
		void OnCredits() {
			ScreenManager.PushScreen("CreditsMenu");
		}
		
		void OnSupport() {
			ScreenManager.PushScreen("SupportMenu");
		}

        void OnReplays() {
            Everyplay.Show();
        }

		void OnClose() {
            if (GameManager.Singleton != null) {
                NGUITools.soundVolume = sfxVolume.value;
                DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume = sfxVolume.value;
                DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume = musicVolume.value;
            }

			CloseScreen();
		}

        void OnMusicVolumeChange() {
            DarkTonic.MasterAudio.PersistentAudioSettings.MusicVolume = musicVolume.value;
        }

        void OnNotificationToggle() {
            if (GameManager.Singleton != null) {
                GameManager.Singleton.EnableNotifications = notificationToggle.value;
                GameManager.Singleton.UpdateNotifications();
			}
		}
	}
}
