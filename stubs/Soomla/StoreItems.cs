// Small working replacement for Soomla Store's catalogue item and purchase types.
using System.Collections.Generic;

namespace Soomla.Store {
    public abstract class VirtualItem {
        public string Name;
        public string ItemId;

        /// <summary>
        /// The description is dropped here; Soomla's VirtualItem keeps it as Description.
        /// </summary>
        protected VirtualItem(string name, string description, string itemId) {
            Name = name;
            ItemId = itemId;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId) {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrency : VirtualItem {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem {
        public VirtualCurrencyPack(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    // Owned at most once: its balance is 0 or 1.
    public class LifetimeVG : VirtualGood {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory {
        public string Name;

        /// <summary>
        /// The good item ids are ignored here; Soomla's VirtualCategory keeps them.
        /// </summary>
        public VirtualCategory(string name, List<string> goodItemIds) {
            Name = name;
        }
    }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price) {
            MarketItem = new MarketItem(productId, price);
        }
    }

    public class PurchaseWithVirtualItem : PurchaseType {
        public string TargetItemId;
        public int Amount;
    }

    public class MarketItem {
        public double Price;

        /// <summary>
        /// The product id is ignored here; Soomla's MarketItem keeps it as ProductId.
        /// </summary>
        public MarketItem(string productId, double price) {
            Price = price;
        }
    }
}
