// Stand-in for DarkTonic MasterAudio: plays nothing; keeps the playlist volume and persistent volume settings.
using UnityEngine;

namespace DarkTonic.MasterAudio {
    public class MasterAudio : MonoBehaviour {
        public static float PlaylistMasterVolume { get; private set; } = 1f;

        public static void PlaySound(string sType) { }

        public static void PlaySoundAndForget(string sType) { }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null) {
            return true;
        }

        public static void MuteEverything() { }

        public static void UnmuteEverything() { }

        public static void StopMixer() { }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime) {
            // Sets the volume at once and ignores fadeTime, unlike MasterAudio, which fades the
            // playlist volume over that time.
            PlaylistMasterVolume = targetVolume;
        }
    }

    public class EventSounds : MonoBehaviour { }

    public static class PersistentAudioSettings {
        const string MusicKey = "MA_musicVolume";
        const string MixerKey = "MA_mixerVolume";

        public static float? MusicVolume {
            get { return Get(MusicKey); }
            set { Set(MusicKey, value); }
        }

        public static float? MixerVolume {
            get { return Get(MixerKey); }
            set { Set(MixerKey, value); }
        }

        static float? Get(string key) {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : (float?)null;
        }

        static void Set(string key, float? value) {
            if (value.HasValue) PlayerPrefs.SetFloat(key, value.Value);
            else PlayerPrefs.DeleteKey(key);
        }
    }
}
