using System;
using UnityEngine;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The shop's special-offer card: hidden when nothing is on offer, else a shop entry that buys the
    /// offered special pack.
    /// </summary>
    public class ShopSpecialOfferItem : MonoBehaviour
    {
        [SerializeField]
        ShopPageController.ItemData item;

        public void Init(SpecialPack offer)
        {
            int index = offer == null ? -1 : Array.IndexOf(IAPManager.Instance.specialPacks, offer);
            gameObject.SetActive(index >= 0);
            if (index < 0)
            {
                return;
            }
            item.type = ShopPageController.ItemData.TypeEnum.SpecialPacks;
            item.IAPIndex = index;
            item.Init(0, 0, MonoBehaviourUI<ShopPageController>.Instance.Messages.specialIAPReward, 0, offer.price);
        }
    }
}
