/*
 * Starts the Unity Analytics SDK with a project ID when the component starts.
 */
using UnityEngine;

public class UnityAnalyticsIntegration : MonoBehaviour {
    // Use this for initialization
    void Start () {
        UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_PROJECT_ID");
    }

}
