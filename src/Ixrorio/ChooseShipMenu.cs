/*
 * Runs the ship selection screen. Start fills the scroll list's child slots with ship models.
 * Bringing a slot into focus zooms it forward and refreshes the name, lock state, price and stat
 * pips through SetCurrentShip. Locked ships are bought through GameStore, and the screen is
 * blocked while a market purchase is pending; a good balance change then makes the bought ship
 * current. Selecting stores the index in ShipManager and starts the "spotlight" end fade. Any
 * completed end fade then calls SwitchScreen after 0.1 s to move to nextScreen.
 */
using UnityEngine;

namespace Ixrorio
{
    public class ChooseShipMenu: ScreenController
    {
        public UIButton selectButton, buyButton; // buyButton buys ship
        public UILabel buyPrice;               // label of price if locked
        public UILabel nameLabel;              // ship name
        public ScrollList shipList;
        public UILabel shipsCollected;         // label for count of collected ships
        public UISprite purchaseBg;            // sprite blocker for ui during purchase attempt
        public Transform locked;               // display if ship is locked
        /// <summary>
        /// Stat pips for each attribute. SetCurrentShip turns on the entries whose index is below
        /// the ship's stat, so attackDamage 3 lights pips 0 to 2.
        /// </summary>
        public Transform[] damageLevels, attackRateLevels, rangeLevels, speedLevels;
        /// <summary>
        /// Local z distance a slot moves when focus changes: toward negative z when it gains focus
        /// and back when it loses it.
        /// </summary>
        public float ZoomOffset = 200;

        public override void Start()
        {
            // Set before base.Start, which logs the screen under this name; nextScreen is the
            // target of SwitchScreen.
            screenName = "ChooseShipMenu";
            nextScreen = "MainMenu";
            base.Start();
            EventDelegate.Add(selectButton.onClick, OnSelectShip);
            EventDelegate.Add(buyButton.onClick, OnBuy);
            EventManager.OnCompletedEndFade += OnCompletedEndFade;

            // These store events are static, so OnDestroy has to remove the handlers again.
            Soomla.Store.StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
            Soomla.Store.StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStarted;
            Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
            shipList.OnSelection = OnScrollShips;
            if (ShipManager.Singleton != null)
            {
                UpdateCollectionCount();
                PopulateShips();
                shipList.ScrollTo(ShipManager.Singleton.CurrentShipIndex);
            }

            // Targets the ScreenFade object named "spotlight"; OnSelectShip later starts that
            // object's end fade.
            EventManager.TriggerBeginStartFade("spotlight");
            if (purchaseBg != null)
                purchaseBg.gameObject.SetActive(false);
        }
        
        public override void OnDestroy()
        {
            Soomla.Store.StoreEvents.OnGoodBalanceChanged -= onGoodBalanceChanged;
            Soomla.Store.StoreEvents.OnMarketPurchaseStarted -= OnMarketPurchaseStarted;
            Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
            EventManager.OnCompletedEndFade -= OnCompletedEndFade;
            base.OnDestroy();
        }

        private void OnCompletedEndFade()
        {
            Invoke("SwitchScreen", 0.1f);
        }

        private void EnableScreen()
        {
            // Called by name from Invoke as the 6 s fallback; it clears any fallback that is still
            // pending before re-enabling.
            CancelInvoke("EnableScreen");
            EnableScreen(true);
        }

        /// <summary>
        /// false shows purchaseBg as an input blocker and deactivates the screen through
        /// ActivateScreen, which hides it or disables its colliders depending on hideOnDeactivate;
        /// true reverses both.
        /// </summary>
        private void EnableScreen(bool flag)
        {
            if (purchaseBg != null)
                purchaseBg.gameObject.SetActive(!flag);
            
            ActivateScreen(flag);
        }

        // UI Callbacks
        public void onGoodBalanceChanged(Soomla.Store.VirtualGood good, int balance, int amountAdded) 
        {
            // set current ship to the purchased one
            ShipManager.Singleton.SetCurrentShip(good.ItemId);
            // The bought good's item id becomes the current ship, and the list, details and owned
            // count follow it. The 6 s fallback scheduled in OnMarketPurchaseStarted stays pending
            // and later re-enables the already enabled screen.
            shipList.ScrollTo(ShipManager.Singleton.CurrentShipIndex);
            SetCurrentShip(ShipManager.Singleton.CurrentShipIndex);
            UpdateCollectionCount();

            EnableScreen(true);
        }

        private void OnMarketPurchaseStarted(Soomla.Store.PurchasableVirtualItem pvi) 
        {
            EnableScreen(false);
            // EnableScreen() runs after 6 s whether or not the store answers.
            Invoke("EnableScreen", 6f); // safe bet if no callback returned
        }

        private void OnMarketPurchaseCancelled(Soomla.Store.PurchasableVirtualItem pvi) 
        {
            EnableScreen(true);
        }

        void OnBuy()
        {
            if (GameStore.Singleton != null && ShipManager.Singleton != null)
            {
                // Buys the focused ship by its store_id. Nothing happens if either singleton is
                // missing or there is no ship at that index.
                ShipAttributes a = ShipManager.Singleton.GetShip(shipList.CurrentSelection);
                if (a != null)
                    GameStore.Singleton.BuyItem(a.store_id, "ship");
            }
        }

        /// <summary>
        /// Slots with an index below ShipCount get that ship's model at the slot's position and
        /// rotation, parented to the slot; the other slots are hidden. For example, 6 slots and 4
        /// ships leave slots 4 and 5 inactive. A slot whose GetShip returns null is still shown,
        /// but empty.
        /// </summary>
        void PopulateShips()
        {
            if (ShipManager.Singleton == null)
                return;

            // populate all ships
            for (int i = 0; i < shipList.cachedTransform.childCount; i ++)
            {
                Transform trans = shipList.cachedTransform.GetChild(i);
                if (i < ShipManager.Singleton.ShipCount)
                {
                    ShipAttributes shipatt = ShipManager.Singleton.GetShip(i);
                    if (shipatt != null)
                    {
                        Transform ship = Instantiate(shipatt.modelPrefab, trans.position, trans.rotation)
                            as Transform;
                        ship.localScale = Vector3.one;
                        ship.parent = trans;

                        // scale in
                        TweenScale.Begin(ship.gameObject, 0.0f, Vector3.one);

                        // hide engine particles etc
                        ParticleSystem[] particles = ship.GetComponentsInChildren<ParticleSystem>(true);
                        // Passing true also reaches inactive children, so every particle system
                        // under the model is switched off.
                        for (int j = 0; j < particles.Length; j++)
                            particles[j].gameObject.SetActive(false);

                        // Every child of the model takes the slot's layer, so it is drawn by
                        // whichever cameras draw the slot.
                        int layer = trans.gameObject.layer;
                        ShipAttributes.ChangeLayersRecursively(ship, layer);
                    }
                    trans.gameObject.SetActive(true);
                }
                else
                {
                    trans.gameObject.SetActive(false);
                }
            }
            shipList.PositionItems();

            if (ShipManager.Singleton != null)
            {
                int idx = ShipManager.Singleton.CurrentShipIndex;
                shipList.ScrollTo(idx);
                SetCurrentShip(idx);
            }
        }

        /// <summary>
        /// Shows details for ship index i. When a LanguageManager instance exists, the name is
        /// localized with displayName as the key.
        /// </summary>
        void SetCurrentShip(int i)
        {
            if (ShipManager.Singleton == null)
                return;

            // set ship name and lock/buy state
            ShipAttributes a = ShipManager.Singleton.GetShip(i);
            if (a != null)
            {
                nameLabel.text = a.displayName;
                if (SmartLocalization.LanguageManager.HasInstance)
                    nameLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue(a.displayName);

                Soomla.Store.VirtualGood good = StorePackages.GetGoodById(a.store_id);
                // A ship counts as unlocked when it has no store good or a balance above zero.
                // Locked ships show the lock marker and the buy button; unlocked ships show the
                // select button.
                bool isUnlocked = (good == null || GameStore.Singleton.GetItemBalance(good.ItemId) > 0);
                locked.gameObject.SetActive(!isUnlocked);
                buyButton.gameObject.SetActive(!isUnlocked);
                selectButton.gameObject.SetActive(isUnlocked);

                // set number of damage, attackrate, range, speed displayables
                for (int j = 0; j < damageLevels.Length; j ++)
                    damageLevels[j].gameObject.SetActive(j < a.attackDamage);
                for (int j = 0; j < attackRateLevels.Length; j ++)
                    attackRateLevels[j].gameObject.SetActive(j < a.attackRate);
                for (int j = 0; j < rangeLevels.Length; j ++)
                    rangeLevels[j].gameObject.SetActive(j < a.attackRange);
                for (int j = 0; j < speedLevels.Length; j ++)
                    speedLevels[j].gameObject.SetActive(j < a.speed);

                // set buy button price to value in store
                if (!isUnlocked)
                {
                    // Only reached for locked ships, so good is non-null here. Without a market
                    // item the label keeps its previous price.
                    Soomla.Store.PurchaseWithMarket pm = (Soomla.Store.PurchaseWithMarket)good.PurchaseType;
                    if (pm != null && pm.MarketItem != null)
                        buyPrice.text = pm.MarketItem.Price.ToString();
                }
            }
        }

        void UpdateCollectionCount()
        {
            // Owned against total, e.g. "3:8" for three of eight ships.
            shipsCollected.text = ShipManager.Singleton.ShipsOwned + ":" + ShipManager.Singleton.ShipCount;
        }

        // callback for zoom on selection
        void OnScrollShips(int oldSelectionIndex, int newSelectionIndex)
        {
            // zoom out old
            if (oldSelectionIndex >= 0 && oldSelectionIndex < shipList.cachedTransform.childCount)
            {
                // A zero tween duration moves the slot at once; with ZoomOffset 200, the
                // previously focused slot goes from z -200 back to 0.
                Transform trans = shipList.cachedTransform.GetChild(oldSelectionIndex);
                if (trans != null)
                    TweenPosition.Begin(trans.gameObject, 0.0f, 
                        trans.localPosition + (Vector3.forward * ZoomOffset));
            }

            // zoom in new
            if (newSelectionIndex >= 0 && newSelectionIndex < shipList.cachedTransform.childCount)
            {
                // Indices outside the child range are skipped, such as -1 when there was no
                // previous selection.
                Transform trans = shipList.cachedTransform.GetChild(newSelectionIndex);
                if (trans != null)
                {
                    TweenPosition.Begin(trans.gameObject, 0.0f, 
                        trans.localPosition + (-Vector3.forward * ZoomOffset));

                    // set name
                    SetCurrentShip(newSelectionIndex);
                }
            }
        }
        
        /// <summary>
        /// Disabling colliders keeps further taps out while the "spotlight" end fade runs. Its
        /// completion reaches OnCompletedEndFade, which switches screens.
        /// </summary>
        private void OnSelectShip()
        {
            if (ShipManager.Singleton != null)
                ShipManager.Singleton.CurrentShipIndex = shipList.CurrentSelection;

            ActivateColliders(false);
            EventManager.TriggerBeginEndFade("spotlight");
        }
    }
}
