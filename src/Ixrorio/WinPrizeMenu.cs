/*
 * Runs a prize screen. Each buy picks a random ship, grants it if it is not owned, makes it
 * current, shows its model and localized name, and then charges one free prize or the coin price.
 * When the store reports a balance change, the screen either readies the next prize after a delay
 * or reveals the back button if no further prize is affordable. Closing starts an end fade, and
 * its completion event switches screens.
 */
using UnityEngine;

using Soomla.Store;

using SmartLocalization;

namespace Ixrorio
{
    public class WinPrizeMenu : ScreenController
    {
        /// <summary>
        /// Static count of prizes that can be taken without paying. It is shared by every instance
        /// and outlives the screen, and each buy spends one before any coins are charged.
        /// </summary>
        public static int FreePrizes = 0;

        public UIButton backButton;
        public UIButton buyButton;
        public UILabel buyLabel;
        public GameObject currencyIcon;
        public Transform rewardBox;
        public Transform rewardUnveil;
        public Transform rewardAnchor;
        public UILabel rewardName;

        /// <summary>
        /// Ship model shown for the latest prize; ReadyNextPrize destroys it.
        /// </summary>
        Transform prize;

        public override void Start()
        {
            screenName = "WinPrizeMenu";
            nextScreen = "MainMenu";

            base.Start();

            EventDelegate.Add(backButton.onClick, OnClose);
            EventDelegate.Add(buyButton.onClick, OnBuy);

            rewardUnveil.gameObject.SetActive(false);
            rewardName.gameObject.SetActive(false);

            // These static-event subscriptions are removed in OnDestroy; without that, the events
            // would keep referencing this screen after it is destroyed.
            EventManager.OnCompletedEndFade += OnCompletedEndFade;
            StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;

            UpdatePrice();

            EventManager.TriggerBeginStartFade("spotlight");
        }

        public override void OnDestroy()
        {
            EventManager.OnCompletedEndFade -= OnCompletedEndFade;
            StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;

            base.OnDestroy();
        }

        void OnClose()
        {
            ActivateColliders(false);

            EventManager.TriggerBeginEndFade("spotlight");
        }

        void OnCompletedEndFade()
        {
            // Invoke calls SwitchScreen by name after 0.1 seconds, so renaming that method breaks
            // this call without a compile error.
            Invoke("SwitchScreen", 0.1f);
        }

        void UpdatePrice()
        {
            // The free label needs a language manager; without one, the price is shown even when
            // free prizes remain. For example, FreePrizes 2 shows FreeLabel and hides the coin
            // icon.
            if(FreePrizes > 0 && LanguageManager.HasInstance)
            {
                buyLabel.text = LanguageManager.Instance.GetTextValue("FreeLabel");

                currencyIcon.SetActive(false);
            }
            else
            {
                buyLabel.text = StorePackages.PrizePurchasePrice.ToString();

                currencyIcon.SetActive(true);
            }
        }

        void OnBuy()
        {
            if (ShipManager.Singleton == null)
                return;

            // Turning the unveil object off and on again restarts it, so its OnEnable effects
            // replay on every purchase.
            rewardUnveil.gameObject.SetActive(false);
            rewardUnveil.gameObject.SetActive(true);

            // Disable reward box and BUY button while unveiling
            rewardBox.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);

            // Find a random ship
            ShipAttributes ship = ShipManager.Singleton.GetRandomShip();

            // If no ship is found, the box and buy button stay hidden and nothing is charged.
            if (ship == null)
                return;

            if (ShipManager.Singleton != null)
            {
                // A ship is granted only when its balance is zero or less, so repeat wins do not
                // stack copies; the ship still becomes current.
                if (GameStore.Singleton.GetItemBalance(ship.id) <= 0)
                {
                    GameStore.Singleton.GiveItem(ship.id, 1, "win_prize");
                }

                ShipManager.Singleton.SetCurrentShip(ship.id);
            }

            if (LanguageManager.HasInstance)
            {
                rewardName.gameObject.SetActive(true);
                rewardName.text = LanguageManager.Instance.GetTextValue(ship.displayName);
            }

            prize = Instantiate(ship.modelPrefab, rewardAnchor.position, rewardAnchor.rotation) as Transform;

            if (prize != null)
            {
                ShipAttributes.ChangeLayersRecursively(prize, rewardAnchor.gameObject.layer);

                prize.parent = rewardAnchor;
            }

            // Pay for the prize with a free prize or currency
            if(GameManager.Singleton != null)
            {
                // For example, FreePrizes 1 drops to 0 with no coins taken, and the next buy
                // charges 200. Nothing is charged when GameManager is missing.
                if(FreePrizes > 0)
                {
                    --FreePrizes;
                }
                else if (GameStore.Singleton != null)
                {
                    GameStore.Singleton.TakeItem(StorePackages.SOFT_CURRENCY_ITEM_ID, StorePackages.PrizePurchasePrice, "win_prize");
                }

                UpdatePrice();
            }

            // Disable reward box and BUY button while unveiling
            rewardBox.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);
        }

        void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
        {
            // This handler fires for any currency balance change. A balance of 250 against the 200
            // price schedules ReadyNextPrize in 2 seconds and hides the back button. A balance of
            // 150 with no free prizes shows the back button instead.
            bool canAffordPurchase = balance >= StorePackages.PrizePurchasePrice;

            if (canAffordPurchase || FreePrizes > 0)
            {
                Invoke("ReadyNextPrize", 2.0f);

                // Hide BACK button
                backButton.gameObject.SetActive(false);
            }
            else
            {
                // Show back button
                backButton.gameObject.SetActive(true);
            }

        }

        void ReadyNextPrize()
        {
            rewardBox.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(true);

            // Hide reward name

            rewardName.gameObject.SetActive(false);

            // Destroy active prize
            if (prize != null)
            {
                Destroy(prize.gameObject);
            }
        }
    }
}
