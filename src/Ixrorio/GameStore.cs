/*
 * Wraps the Soomla store in one lazily created instance, so game code can buy, give, take and
 * count virtual goods and test whether a purchase is affordable. Every inventory call is guarded
 * by a try/catch that logs the exception through Debug.Log and returns false or 0. Successful
 * changes are also reported to AnalyticsManager when it exists. Initialize must run before the
 * inventory calls, because it hands the StorePackages catalogue to SoomlaStore.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

namespace Ixrorio {
    public class GameStore {
        /// <summary>
        /// Subscribes to the store's static purchase and balance events when the single instance is
        /// built; the finalizer removes the same handlers.
        /// </summary>
        private GameStore() {
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChanged;
        }

        private static GameStore singleton = null;
        /// <summary>
        /// Creates the instance on first access and returns that same object on every later access.
        /// </summary>
        public static GameStore Singleton {
            get {
                if (singleton == null) { singleton = new GameStore(); }
                return singleton;
            }
        }
        ~GameStore() {
            StoreEvents.OnMarketPurchase -= OnMarketPurchase;
            StoreEvents.OnGoodBalanceChanged -= OnGoodBalanceChanged;

        }

        public void Initialize() {
            SoomlaStore.Initialize(new StorePackages());
        }

        /// <summary>
        /// Returns true once StoreInventory.BuyItem completes without throwing. For goods priced in
        /// a virtual item, it also logs a "buy" event with the price amount; market-priced or
        /// unknown goods are bought but not logged.
        /// </summary>
        public bool BuyItem(string itemId, string itemCategory) {
            try {
                StoreEvents.OnMarketPurchase += OnMarketPurchase;
                StoreInventory.BuyItem(itemId);

                // track purchase events internally
                if (AnalyticsManager.Singleton != null) {
                    VirtualGood vg = StorePackages.GetGoodById(itemId);
                    if (vg != null) {
                        PurchaseWithVirtualItem pwvi = vg.PurchaseType as PurchaseWithVirtualItem;
                        if (pwvi != null) {
                            AnalyticsManager.Singleton.LogEvent("buy", itemCategory, vg.ItemId, pwvi.Amount);
                        }
                    }
                }
                return true;
            }
            catch (System.Exception err) {
                Debug.Log(err);
            }
            return false;
        }

        /// <summary>
        /// Affordable means the balance of the good's price currency (TargetItemId) is at least its
        /// price. For example, a price of 50 with a balance of 40 gives false. Unknown ids, goods
        /// sold for real money and any exception all give false.
        /// </summary>
        public bool CanAffordItem(string itemId) {
            try {
                VirtualGood vg = StorePackages.GetGoodById(itemId);
                if (vg != null) {
                    PurchaseWithVirtualItem pwvi = vg.PurchaseType as PurchaseWithVirtualItem;
                    if (pwvi != null) {
                        int inventory = StoreInventory.GetItemBalance(pwvi.TargetItemId);
                        return inventory >= pwvi.Amount;
                    }
                }
            }
            catch (System.Exception err) {
                Debug.Log(err);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when the store throws, so an error and a true zero balance look the same to
        /// callers.
        /// </summary>
        public int GetItemBalance(string itemId) {
            try {
                return StoreInventory.GetItemBalance(itemId);
            }
            catch (System.Exception err) {
                Debug.Log(err);
            }
            return 0;
        }

        /// <summary>
        /// The analytics event is sent only when the id resolves to a known good; the give itself
        /// still happens for other ids.
        /// </summary>
        public bool GiveItem(string itemId, int amount, string description) {
            try {
                StoreInventory.GiveItem(itemId, amount);

                VirtualGood vg = StorePackages.GetGoodById(itemId);
                if (vg != null && AnalyticsManager.Singleton != null) {
                    AnalyticsManager.Singleton.LogEvent("give", description, vg.ItemId, 1);
                }
                return true;
            }
            catch (System.Exception err) {
                Debug.Log(err);
            }
            return false;
        }

        public bool TakeItem(string itemId, int amount, string description) {
            try {
                StoreInventory.TakeItem(itemId, amount);

                VirtualGood vg = StorePackages.GetGoodById(itemId);
                if (vg != null && AnalyticsManager.Singleton != null) {
                    AnalyticsManager.Singleton.LogEvent("take", description, vg.Name, 1);
                }
                return true;
            }
            catch (System.Exception err) {
                Debug.Log(err);
            }
            return false;
        }

        public void RefreshLocalInventory() {
            StoreInventory.RefreshLocalInventory();
        }

        /// <summary>
        /// Logs a transaction only for goods bought through the market, using the market price
        /// converted to decimal and the currency code "USD".
        /// </summary>
        public void TrackCompletedPurchase(string itemId, string itemCategory) {
            VirtualGood good = StorePackages.GetGoodById(itemId);

            if (good != null) {
                PurchaseWithMarket pwm = good.PurchaseType as PurchaseWithMarket;

                if (pwm != null) {
                    AnalyticsManager.Singleton.LogTransaction(itemId, (decimal)pwm.MarketItem.Price, "USD", null, null);
                }
            }
        }

        private void OnGoodBalanceChanged(PurchasableVirtualItem pvi, int balance, int amountAdded) {

        }

        private void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) {

        }
    }
}
