using System;
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// The shop's special offer: a special pack for new players in their first days after install.
    /// </summary>
    public class OfferManager : MonoBehaviourSinglton<OfferManager>
    {
        [SerializeField]
        string productId = "NewUserCoin";

        [SerializeField]
        int newUserDays = 3;

        /// <summary>
        /// The pack on offer now, or null when there is none.
        /// </summary>
        public SpecialPack GetItem
        {
            get
            {
                if (DatabaseManager.Instance.ProfileData.GetInstalledDayTime >= newUserDays)
                {
                    return null;
                }
                return Array.Find(IAPManager.Instance.specialPacks, p => p.productId == productId);
            }
        }
    }
}
