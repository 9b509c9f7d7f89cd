using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;

#pragma warning disable 0109 

/// Defines the ixrorio namespace.
namespace Ixrorio {
	/// Defines the analytics manager.
	public class AnalyticsManager : MonoBehaviour {
	    private static AnalyticsManager am = null;
	    /// <summary>
	    /// Null until a spawner assigns it, so callers should check it first.
	    /// </summary>
	    public static AnalyticsManager Singleton { get { return am; } set { am = value; } }

		/// Logs the screen.
		/// @param title The title.
		public void LogScreen(string title) {
			// Screen views go out as a custom event named "screen". For example, LogScreen("Menu")
			// sends action "view" and name "Menu".
			UnityAnalytics.CustomEvent ("screen", new Dictionary<string, object> { {"action", "view"}, {"name", title} });
		}

		/// Logs the event.
		/// @param eventCategory The event category.
		/// @param eventAction The event action.
		/// @param eventLabel The event label.
		/// @param value The value.
		public void LogEvent(string eventCategory, string eventAction, string eventLabel
								, long value) {
			// The category becomes the event name, and the label is sent under the "name" key.
			UnityAnalytics.CustomEvent (eventCategory, new Dictionary<string, object> {
				{"action", eventAction},
				{"name", eventLabel},
				{"value", value}
			});
		}

		/// Logs the exception.
		/// @param exceptionDescription The exception description.
		/// @param isFatal Is fatal.
		public void LogException(string exceptionDescription, bool isFatal) {
			UnityAnalytics.CustomEvent ("exception", new Dictionary<string, object> {
				{"description", exceptionDescription},
				{"fatal", isFatal}
			});
		}

		/// Logs the transaction.
		/// @param productId The product identifier.
		/// @param amount The amount.
		/// @param currency The currency.
		/// @param receiptPurchaseData The receipt purchase data.
		/// @param signature The signature.
		public void LogTransaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) {
			// All arguments, including receipt and signature, are passed on unchanged.
			UnityAnalytics.Transaction (productId, amount, currency, receiptPurchaseData, signature);
		}
	}
	
	/// Spawns AnalyticsManager
	/// @note Causes an analytics manager to be continuously present during analytics serving.
	/// @note to get to the analytics manager, you do:  AnalyticsManager.Singleton
	public class AnalyticsManagerSpawner : MonoBehaviour {

		/// The am prefab.
		public AnalyticsManager amPrefab;

		/// Executes the awake action.
		private void Awake(){
			// Only the first spawner creates a manager; later ones leave the kept instance alone.
			if (AnalyticsManager.Singleton == null)  {
				AnalyticsManager.Singleton = Instantiate (amPrefab) as AnalyticsManager;
				if (AnalyticsManager.Singleton != null) {
					DontDestroyOnLoad (AnalyticsManager.Singleton.gameObject);
				}else{
					Debug.Log("null analytics manager");
				}
	
			}
		}
	}

}//ixrorio
