// Stand-in for the market billing behind Soomla Store: answers unpaid; Billing.Pays is a test-only switch.
using System;
using System.Collections.Generic;

namespace Soomla.Store {
    public static class Billing {
        // Test-only: false (the default) cancels every market purchase; a test may set it true to make billing pay.
        public static bool Pays;

        internal static void Purchase(PurchasableVirtualItem item) {
            StoreEvents.OnMarketPurchaseStarted?.Invoke(item);
            if (!Pays) {
                Console.WriteLine("[Billing] purchase of " + item.ItemId + " cancelled");
                StoreEvents.OnMarketPurchaseCancelled?.Invoke(item);
                return;
            }
            Console.WriteLine("[Billing] purchase of " + item.ItemId + " paid");
            StoreInventory.GiveItem(item.ItemId, 1);
            StoreEvents.OnMarketPurchase?.Invoke(item, "", new Dictionary<string, string>());
        }

        internal static void Restore() {
            Console.WriteLine("[Billing] restore transactions: nothing to restore");
        }
    }
}
