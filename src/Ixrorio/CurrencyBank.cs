/*
 * Shows the "currency_coin" balance in a label. When the store reports a new balance, the label
 * counts up or down one unit per tick until it matches, then plays the label's TweenScale once.
 * current is the value shown and target is the latest reported balance.
 */
using UnityEngine;

namespace Ixrorio
{
    public class CurrencyBank : MonoBehaviour
    {
        public UILabel currencyLabel;
        public bool initializeAtStart = true;

        // animation parameters when the balance is changed
        public float countDelay = 0.5f;
        public float countRate = 0.01f;
        private int current, target;

        void Start ()
        {
            Soomla.Store.StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
            if (initializeAtStart && GameStore.Singleton != null)
            {
                current = GameStore.Singleton.GetItemBalance("currency_coin");
                currencyLabel.text = current.ToString();     
            }
        }

        void OnDestroy()
        {
            Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
        }

        public void SetValue(int value)
        {
            // Jumps the label without touching target, so a count already running carries on from
            // this value.
            current = value;
            currencyLabel.text = value.ToString();
        }

        void onCurrencyBalanceChanged(Soomla.Store.VirtualCurrency virtualCurrency, int balance, int amountAdded) 
        {
            if (virtualCurrency.ItemId == "currency_coin")
            {
                target = balance;
                CancelInvoke("CountCurrency");
                // Restarting cancels any count in progress. Counting begins after countDelay and
                // then ticks every countRate seconds.
                InvokeRepeating("CountCurrency", countDelay, countRate);
            }
        }

        void CountCurrency()
        {
            // stop counting if we match
            if (current == target)
            {
                TweenScale ts = currencyLabel.GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.ResetToBeginning();
                    ts.PlayForward();
                }

                CancelInvoke("CountCurrency");
                return;
            }

            // Steps by one toward target. Going from 100 to 103 takes three ticks; the fourth tick
            // sees the match, pulses the label and stops.
            float s = Mathf.Sign(target - current);
            current += (int)s;

            // write current value to label
            currencyLabel.text = current.ToString();
        }
    }
}
