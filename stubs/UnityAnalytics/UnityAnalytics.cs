// Stand-in for Unity Analytics (UnityEngine.Cloud.Analytics): prints each event with its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class UnityAnalytics
    {
        public static AnalyticsResult StartSDK(string appId)
        {
            return Print("StartSDK " + appId);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return Print("CustomEvent " + customEventName + " " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            // The receipt and signature are ignored here; Unity Analytics uses them to verify the
            // purchase.
            return Print("Transaction " + productId + " " + amount + " " + currency);
        }

        static AnalyticsResult Print(string what)
        {
            Console.Out.WriteLine("[UnityAnalytics] " + what);
            return AnalyticsResult.Ok;
        }
    }
}
