/*
 * Declares the Soomla store catalogue: one soft currency, nineteen ship goods, and one category
 * that lists every ship ID. Each ship is a lifetime good sold through the platform market at 0.99,
 * so once bought it stays owned. The IStoreAssets methods hand these static objects to the store,
 * and the static GetGoodById searches the same goods array. A new ship must therefore be added to
 * the constants, the goods array and the category list together.
 */
using System.Collections.Generic;                 // List

using Soomla.Store;

namespace Ixrorio
{
public class StorePackages : IStoreAssets
    {
	    /// <summary>
	    /// Item ID of the coin currency. WinPrizeMenu deducts PrizePurchasePrice of it for each
	    /// paid prize, so changing this ID also changes which balance is charged.
	    /// </summary>
	    public const string SOFT_CURRENCY_ITEM_ID = "currency_coin";
	
	    public const string SHIP_BUNNY_ID = "bunny";
	    public const string SHIP_VIKING_ID = "viking";
	    public const string SHIP_MOHAWK_ID = "mohawk";
	    /// <summary>
	    /// The welder ship's item ID is "miner", so code that looks goods up by ID must use this
	    /// constant rather than the display name.
	    /// </summary>
	    public const string SHIP_WELDER_ID = "miner";
	    public const string SHIP_WIZARD_ID = "wizard";
	    public const string SHIP_GLADIATOR_ID = "gladiator";
	    public const string SHIP_ANGEL_ID = "angel";
	    public const string SHIP_KNIGHT_ID = "knight";
	    public const string SHIP_EGG_ID = "egg";
	    public const string SHIP_HOCKEY_ID = "hockey";
	    public const string SHIP_COWBOY_ID = "cowboy";
	    public const string SHIP_HIPHOP_ID = "hiphop";
	    public const string SHIP_BONES_ID = "bones";
	    public const string SHIP_KITTY_ID = "kitty";
	    public const string SHIP_CLOWN_ID = "clown";
	    public const string SHIP_SAMURAI_ID = "samurai";
	    public const string SHIP_SNOWMAN_ID = "snowman";
	    public const string SHIP_GENTLEMAN_ID = "gentleman";
	    /// <summary>
	    /// The propellars constant holds the item ID "nerd", which also serves as that good's name
	    /// and description.
	    /// </summary>
	    public const string SHIP_PROPELLARS_ID = "nerd";

		/// <summary>
		/// Coins charged per paid prize. WinPrizeMenu shows this on the buy label and compares the
		/// coin balance to it: a balance of 250 allows a purchase, while 150 does not.
		/// </summary>
		public const int PrizePurchasePrice = 200;


	    /// <summary>
	    /// The only currency; it has an empty description, and its item ID is the key that balance
	    /// changes and deductions use.
	    /// </summary>
	    public static VirtualCurrency SOFT_CURRENCY = new VirtualCurrency(
		    "Coin",								// Name	
		    "",									// Description
		    SOFT_CURRENCY_ITEM_ID				// Item ID
	    );
	
	    /// <summary>
	    /// Every ship follows this pattern: name and description are the same word, the item ID
	    /// comes from the matching constant, and the market purchase uses that same ID as its
	    /// product ID at a price of 0.99.
	    /// </summary>
	    public static VirtualGood BUNNY = new LifetimeVG(
            "bunny",							// Name
            "bunny",                   		    // Description
		    SHIP_BUNNY_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_BUNNY_ID, 0.99)   // Purchase Type
	    );
	
	    public static VirtualGood VIKING = new LifetimeVG(
            "viking",							// Name
            "viking",                  		    // Description
		    SHIP_VIKING_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_VIKING_ID, 0.99)   // Purchase Type
	    );
	    
	    public static VirtualGood MOHAWK = new LifetimeVG(
            "mohawk",							// Name
            "mohawk",            		        // Description
		    SHIP_MOHAWK_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_MOHAWK_ID, 0.99)   // Purchase Type
	    );
	
	    /// <summary>
	    /// Name and description are "welder", but the item ID is "miner", so ID lookups for this
	    /// ship must use "miner".
	    /// </summary>
	    public static VirtualGood WELDER = new LifetimeVG(
            "welder",								// Name
            "welder",                  			// Description
		    SHIP_WELDER_ID,							// Item ID
		    new PurchaseWithMarket(SHIP_WELDER_ID, 0.99)	    // Purchase Type
	    );
	    
	    public static VirtualGood WIZARD = new LifetimeVG(
            "wizard",							// Name
            "wizard",                  			// Description
		    SHIP_WIZARD_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_WIZARD_ID, 0.99)   // Purchase Type
	    );
	    	
	    public static VirtualGood GLADIATOR = new LifetimeVG(
            "gladiator",							// Name
            "gladiator",            			// Description
		    SHIP_GLADIATOR_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_GLADIATOR_ID, 0.99)// Purchase Type
	    );
	    
	    public static VirtualGood ANGEL = new LifetimeVG(
            "angel",							// Name
            "angel",                  			// Description
		    SHIP_ANGEL_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_ANGEL_ID, 0.99)   // Purchase Type
	    );

        public static VirtualGood KNIGHT = new LifetimeVG(
            "knight",							// Name
            "knight",                  			// Description
		    SHIP_KNIGHT_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_KNIGHT_ID, 0.99)   // Purchase Type
	    );
	
	    public static VirtualGood EGG = new LifetimeVG(
            "egg",							// Name
            "egg",                  			// Description
		    SHIP_EGG_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_EGG_ID, 0.99)	    // Purchase Type
	    );
	    
	    public static VirtualGood HOCKEY = new LifetimeVG(
            "hockey",							// Name
            "hockey",                 			// Description
		    SHIP_HOCKEY_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_HOCKEY_ID, 0.99)   // Purchase Type
	    );
	
	    public static VirtualGood COWBOY = new LifetimeVG(
            "cowboy",							// Name
            "cowboy",                     		// Description
		    SHIP_COWBOY_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_COWBOY_ID, 0.99)	// Purchase Type
	    );
	    
	    public static VirtualGood HIPHOP = new LifetimeVG(
            "hiphop",							// Name
            "hiphop",                  			// Description
		    SHIP_HIPHOP_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_HIPHOP_ID, 0.99)	// Purchase Type
	    );
	    
	    public static VirtualGood BONES = new LifetimeVG(
            "bones",							// Name
            "bones",                   		    // Description
		    SHIP_BONES_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_BONES_ID, 0.99)    // Purchase Type
	    );
	    	
	    public static VirtualGood KITTY = new LifetimeVG(
            "kitty",							// Name
            "kitty",                    		// Description
		    SHIP_KITTY_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_KITTY_ID, 0.99)	// Purchase Type
	    );
	    	    
	    public static VirtualGood CLOWN= new LifetimeVG(
            "clown",							// Name
            "clown",                  			// Description
		    SHIP_CLOWN_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_CLOWN_ID, 0.99)	// Purchase Type
	    );
	    
	    public static VirtualGood SAMURAI = new LifetimeVG(
            "samurai",							// Name
            "samurai",                 			// Description
		    SHIP_SAMURAI_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_SAMURAI_ID, 0.99)	// Purchase Type
	    );
	    
	    public static VirtualGood SNOWMAN= new LifetimeVG(
            "snowman",							// Name
            "snowman",                  		// Description
		    SHIP_SNOWMAN_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_SNOWMAN_ID, 0.99)	// Purchase Type
	    );
	    
	    public static VirtualGood GENTLEMAN = new LifetimeVG(
            "gentleman",							// Name
            "gentleman",                  		// Description
		    SHIP_GENTLEMAN_ID,						// Item ID
		    new PurchaseWithMarket(SHIP_GENTLEMAN_ID, 0.99)	// Purchase Type
	    );
	    
	    /// <summary>
	    /// The field and constant are named PROPELLARS, while the name, description and item ID are
	    /// all "nerd".
	    /// </summary>
	    public static VirtualGood PROPELLARS = new LifetimeVG(
            "nerd",								// Name
            "nerd",                				// Description
		    SHIP_PROPELLARS_ID,							// Item ID
		    new PurchaseWithMarket(SHIP_PROPELLARS_ID, 0.99)	// Purchase Type
	    );
	    
	    /** VIRTUAL CATEGORIES **/

	    // note: create non-consumable items using LifetimeVG with PurchaseType of PurchaseWithMarket

	    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
		    "General", new List<string>(new string[]{ SHIP_BUNNY_ID, SHIP_VIKING_ID, SHIP_MOHAWK_ID, SHIP_WELDER_ID, SHIP_WIZARD_ID, SHIP_GLADIATOR_ID, SHIP_ANGEL_ID, SHIP_KNIGHT_ID, SHIP_EGG_ID, SHIP_HOCKEY_ID, SHIP_COWBOY_ID, SHIP_HIPHOP_ID, SHIP_BONES_ID, SHIP_KITTY_ID, SHIP_CLOWN_ID, SHIP_SAMURAI_ID, SHIP_SNOWMAN_ID, SHIP_GENTLEMAN_ID, SHIP_PROPELLARS_ID } )
	    );

	    #region IStoreAssets Methods
	
	    /// <summary>
	    /// Asset version reported to the store; the value is fixed at 1.
	    /// </summary>
	    public int GetVersion() {
		    return 1;
	    }
	
	    public VirtualCurrency[] GetCurrencies() {
		    // The coin is the only currency registered.
		    return new VirtualCurrency[]{ SOFT_CURRENCY };
	    }
	
	    public VirtualGood[] GetGoods() {
		    // Delegates to the static helper, so the interface method and the static GetGoodById
		    // share one list.
		    return GetGoodsHelper();
	    }
	
	    /// <summary>
	    /// Builds a new array on every call, listing the nineteen ships in the same order as the
	    /// category.
	    /// </summary>
	    private static VirtualGood[] GetGoodsHelper() {
            return new VirtualGood[] {
		        BUNNY, VIKING, MOHAWK, WELDER, WIZARD, GLADIATOR, ANGEL, KNIGHT, EGG, HOCKEY, COWBOY, HIPHOP, BONES, KITTY, CLOWN, SAMURAI, SNOWMAN, GENTLEMAN, PROPELLARS
		    };
	    }

	    public static VirtualGood GetGoodById(string id) {
		    // Linear, case-sensitive match on ItemId over a fresh array, and Array.Find returns
		    // null when nothing matches. For example, "miner" finds WELDER, while "welder" returns
		    // null.
		    return System.Array.Find(GetGoodsHelper(), (VirtualGood good) => good.ItemId == id);
	    }

	    public VirtualCurrencyPack[] GetCurrencyPacks() {
		    // No currency packs are defined, so coins cannot be bought as packs through this
		    // catalogue.
		    return new VirtualCurrencyPack[0];
	    }
	
	    public VirtualCategory[] GetCategories(){
		    // A single category, General, groups all nineteen ships.
		    return new VirtualCategory[]{ GENERAL_CATEGORY };
	    }

        public VirtualGood[] GetNonConsumableItems()
        {
            // Returns an empty array; the ships are registered only through GetGoods.
            return new VirtualGood[0];
        }

	    #endregion


    }
}
