using System;
using Billing;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// A consumable store product: coins, gems or mechanics.
    /// </summary>
    [Serializable]
    public class Product
    {
        public string productId;
        public int currencyCount;
        /// <summary>
        /// The price paid, OffPrecent percent below GetRealCount.
        /// </summary>
        public int price;
        public int OffPrecent;

        /// <summary>
        /// The price before the offer, e.g. 100 for price 80 at 20 percent off.
        /// </summary>
        public int GetRealCount
        {
            get { return OffPrecent <= 0 || OffPrecent >= 100 ? price : Mathf.RoundToInt(price * 100f / (100 - OffPrecent)); }
        }
    }

    /// <summary>
    /// A one-time store pack (never consumed), e.g. RemoveAD or a pack of gems, coins and mechanics.
    /// </summary>
    [Serializable]
    public class SpecialPack
    {
        public string productId;
        public int price;
        public int gemCount;
        public int goldCount;
        public int mechanicCount;
    }

    /// <summary>
    /// Purchases through the store. Any paid purchase also removes forced ads; the callback gets
    /// (reward count, product id, whether this purchase removed them).
    /// </summary>
    public class IAPManager : MonoBehaviourSinglton<IAPManager>
    {
        public Product[] products;
        public SpecialPack[] specialPacks;

        bool purchasing;

        public void PurchaseProduct(int instance, Action<int, string, bool> callback)
        {
            Buy(products[instance].productId, products[instance].currencyCount, callback);
        }

        public void PurchaseSpecialProduct(int instance, Action<int, string, bool> callback)
        {
            Buy(specialPacks[instance].productId, 0, callback);
        }

        /// <summary>
        /// Consumes the store's owned products, so they can be bought again; special packs stay owned.
        /// </summary>
        public void ConsumeAllProduct()
        {
            Store.GetPurchases(purchases =>
            {
                foreach (Purchase purchase in purchases)
                {
                    if (Array.Exists(products, p => p.productId == purchase.productId))
                    {
                        Store.Consume(purchase.purchaseToken);
                    }
                }
            });
        }

        public void LogTokens()
        {
            Store.GetPurchases(purchases =>
            {
                foreach (Purchase purchase in purchases)
                {
                    Debug.Log(purchase.productId + ": " + purchase.purchaseToken);
                }
            });
        }

        /// <summary>
        /// A purchase the store still holds (e.g. one made before a reinstall) removes forced ads again.
        /// </summary>
        public void CheckForRemoveAds()
        {
            Store.GetPurchases(purchases =>
            {
                if (purchases.Length > 0 && !DatabaseManager.Instance.ProfileData.noForceAds)
                {
                    DatabaseManager.Instance.ProfileData.RemoveForceAds();
                }
            });
        }

        /// <summary>
        /// One payment page at a time; the callback runs only when the store answers paid.
        /// </summary>
        void Buy(string productId, int rewardCount, Action<int, string, bool> callback)
        {
            if (purchasing)
            {
                return;
            }
            purchasing = true;
            Store.Buy(productId, purchase =>
            {
                purchasing = false;
                bool removeAd = !DatabaseManager.Instance.ProfileData.noForceAds;
                if (removeAd)
                {
                    DatabaseManager.Instance.ProfileData.RemoveForceAds();
                }
                callback(rewardCount, purchase.productId, removeAd);
            }, error =>
            {
                purchasing = false;
                Debug.Log("Purchase of " + productId + " failed: " + error);
            });
        }
    }
}
