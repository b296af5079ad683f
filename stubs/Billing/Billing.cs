// Stand-in for the app store's in-app billing (the store app the game pays through; not on this machine): a
// purchase opens the store's payment page, which answers "cancelled" unless a test has called PayNextPurchase;
// a paid purchase stays owned until it is consumed. Answers come on the next frame, as the store's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Billing
{
    /// <summary>A paid purchase the store holds for the player.</summary>
    public class Purchase
    {
        public string productId;
        public string purchaseToken;
    }

    public static class Store
    {
        static readonly List<Purchase> owned = new List<Purchase>();
        static bool payNext;

        /// <summary>
        /// Stand-in only, for tests: the player pays on the next payment page instead of cancelling it.
        /// Nothing in the game or the host calls it.
        /// </summary>
        public static void PayNextPurchase()
        {
            lock (owned) payNext = true;
        }

        /// <summary>Stand-in only, for tests: a fresh store account that owns nothing.</summary>
        public static void Clear()
        {
            lock (owned)
            {
                owned.Clear();
                payNext = false;
            }
        }

        /// <summary>Opens the payment page for a product; an owned, unconsumed product cannot be bought again.</summary>
        public static void Buy(string productId, Action<Purchase> onPaid, Action<string> onFailed)
        {
            Engine.RunOnMainThread(() =>
            {
                Purchase purchase = null;
                string error = null;
                lock (owned)
                {
                    if (owned.Any(p => p.productId == productId))
                    {
                        error = "item already owned";
                    }
                    else if (!payNext)
                    {
                        error = "cancelled by the user";
                    }
                    else
                    {
                        payNext = false;
                        purchase = new Purchase { productId = productId, purchaseToken = Guid.NewGuid().ToString("N") };
                        owned.Add(purchase);
                    }
                }
                if (purchase != null) onPaid(purchase);
                else onFailed(error);
            });
        }

        /// <summary>The purchases the store holds for the player (paid and not consumed).</summary>
        public static void GetPurchases(Action<Purchase[]> onResult)
        {
            Engine.RunOnMainThread(() =>
            {
                Purchase[] list;
                lock (owned) list = owned.ToArray();
                onResult(list);
            });
        }

        /// <summary>Consumes a purchase, so its product can be bought again.</summary>
        public static void Consume(string purchaseToken)
        {
            Engine.RunOnMainThread(() =>
            {
                lock (owned) owned.RemoveAll(p => p.purchaseToken == purchaseToken);
            });
        }
    }
}
