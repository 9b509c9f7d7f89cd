using System;
using UnityEngine;
using UnityEngine.Advertisements;

#pragma warning disable 0109 


/// Defines the ixrorio namespace.
namespace Ixrorio {

	/// Provides video ad functionality.
	public class AdManager : MonoBehaviour {

		/// The unity ios video ad app identifier.
		public string unityIOSVideoAdAppId;

		/// The unity android video ad app identifier.
		public string unityAndroidVideoAdAppId;

		/// The unity video ad test mode.
		public bool unityVideoAdTestMode;

		/// The reward video zone identifier.
		public string rewardVideoZoneId;
		
		/// The standard video zone identifier.
		public string standardVideoZoneId;
		
		/// The am.
		private static AdManager am;
		
		/// Gets or sets the singleton.
		public static AdManager Singleton {
			
			get{
				return am;	
			}
			
			set{
				am = value;
			}
		}
		
		public delegate void DidCompleteVideo();
		public static event DidCompleteVideo OnDidCompleteVideo;
		public static void TriggerDidCompleteVideo() {
			// Raising an event with no subscribers would throw, hence the null check. The event is
			// static, so subscribers stay referenced across scenes until they unsubscribe.
			if (OnDidCompleteVideo != null)
				OnDidCompleteVideo();
		}
			
		public delegate void DidDismissVideo();
		public static event DidDismissVideo OnDidDismissVideo;
		public static void TriggerDidDismissVideo() {
			if (OnDidDismissVideo != null)
				OnDidDismissVideo();
		}
			

		private static Action<ShowResult> onUnityAdsReady;
		private void Awake() {
			// Initialisation is skipped entirely where ads are unsupported.
			if (Advertisement.isSupported) {
				var gameId = unityAndroidVideoAdAppId;
					
				Advertisement.Initialize(gameId, unityVideoAdTestMode);
			}
		}

		/// Executes the destroy action.
		private void OnDestroy() {
			// Clearing the reference lets the next spawner's Awake create a fresh manager.
			Singleton=null;
		}
		
		/// Determines whether this instance has standard video.
		/// @return <c>true</c> if this instance has standard video; otherwise, <c>false</c>.
		public bool HasStandardVideo() {
			return IsUnityVideoReady(standardVideoZoneId);
		}

		/// Shows the standard video.
		public void ShowStandardVideo() {
			ShowUnityVideo(standardVideoZoneId);
		}

		/// Determines whether this instance has rewarded video.
		/// @return <c>true</c> if this instance has rewarded video; otherwise, <c>false</c>.
		public bool HasRewardedVideo() {
			return IsUnityVideoReady(rewardVideoZoneId);
		}

		/// Shows the rewarded video.
		public void ShowRewardedVideo() {
			ShowUnityVideo(rewardVideoZoneId);
		}
		
		/// Shows the unity video.
		/// @param zoneId The zone identifier. @default null
		private static void ShowUnityVideo (string zoneId = null ) {
			// Nothing is shown if the zone isn't ready, and then neither event fires, so callers
			// waiting on one get no callback.
			if (Advertisement.IsReady(zoneId)) {
				// pause asks the ad service to pause the game while the video plays.
				Advertisement.Show (zoneId, new ShowOptions { pause = true,resultCallback = result => {
							// Only a Finished result counts as completion; every other result
							// raises the dismiss event.
							if (result == ShowResult.Finished){
								TriggerDidCompleteVideo();
							}
							else{
								TriggerDidDismissVideo();
							}
						}
				});
			}
		}

		/// Determines whether this instance is unity video ready.
		/// @param zoneId The zone identifier. @default null
		/// @return <c>true</c> if this instance is unity video ready; otherwise, <c>false</c>.
		private static bool IsUnityVideoReady (string zoneId = null) { return Advertisement.IsReady(zoneId); }

	}

}
