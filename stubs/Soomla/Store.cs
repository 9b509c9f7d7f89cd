// Small working replacement for Soomla Store: catalogue from IStoreAssets, balances kept in PlayerPrefs, events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store {
    public interface IStoreAssets {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualItemNotFoundException : Exception {
        public VirtualItemNotFoundException(string itemId) : base("Virtual item not found: " + itemId) { }
    }

    public static class StoreEvents {
        public static Action OnSoomlaStoreInitialized;
        public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
        public static Action<VirtualGood, int, int> OnGoodBalanceChanged;
        public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
    }

    public static class SoomlaStore {
        internal static readonly Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();
        internal static VirtualCategory[] Categories = new VirtualCategory[0];

        public static bool Initialize(IStoreAssets storeAssets) {
            Items.Clear();
            foreach (VirtualItem item in storeAssets.GetCurrencies()) Items[item.ItemId] = item;
            foreach (VirtualItem item in storeAssets.GetGoods()) Items[item.ItemId] = item;
            foreach (VirtualItem item in storeAssets.GetCurrencyPacks()) Items[item.ItemId] = item;
            Categories = storeAssets.GetCategories();
            StoreEvents.OnSoomlaStoreInitialized?.Invoke();
            return true;
        }

        public static void RestoreTransactions() {
            Billing.Restore();
        }
    }

    public static class StoreInventory {
        static VirtualItem Find(string itemId) {
            VirtualItem item;
            if (itemId == null || !SoomlaStore.Items.TryGetValue(itemId, out item)) throw new VirtualItemNotFoundException(itemId);
            return item;
        }

        static string Key(string itemId) {
            return "soomla.balance." + itemId;
        }

        public static int GetItemBalance(string itemId) {
            Find(itemId);
            return PlayerPrefs.GetInt(Key(itemId), 0);
        }

        public static void GiveItem(string itemId, int amount) {
            SetBalance(Find(itemId), GetItemBalance(itemId) + amount);
        }

        public static void TakeItem(string itemId, int amount) {
            VirtualItem item = Find(itemId);
            SetBalance(item, GetItemBalance(itemId) - amount);
        }

        static void SetBalance(VirtualItem item, int balance) {
            int old = PlayerPrefs.GetInt(Key(item.ItemId), 0);
            balance = Math.Max(0, item is LifetimeVG ? Math.Min(1, balance) : balance);
            PlayerPrefs.SetInt(Key(item.ItemId), balance);
            if (item is VirtualCurrency) StoreEvents.OnCurrencyBalanceChanged?.Invoke((VirtualCurrency)item, balance, balance - old);
            else if (item is VirtualGood) StoreEvents.OnGoodBalanceChanged?.Invoke((VirtualGood)item, balance, balance - old);
        }

        public static void BuyItem(string itemId) {
            PurchasableVirtualItem item = Find(itemId) as PurchasableVirtualItem;
            if (item == null) throw new VirtualItemNotFoundException(itemId);
            if (item is LifetimeVG && GetItemBalance(itemId) > 0) return;
            // Items priced in a virtual currency are not bought here, so nothing is taken or
            // given; Soomla takes Amount of TargetItemId and gives the item.
            if (item.PurchaseType is PurchaseWithMarket) Billing.Purchase(item);
        }

        // Balances live in PlayerPrefs and are read on every call, so there is nothing to reload.
        public static void RefreshLocalInventory() { }
    }
}
