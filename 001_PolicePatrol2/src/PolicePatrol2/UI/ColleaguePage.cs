/*
 * Builds the colleague shop from DatabaseManager's Colleague items and handles buying. Show reuses
 * a pool of cards, one per item index, creating more only when the list grows and hiding the rest.
 * Each card's callback calls Buy with its index. Buy checks level and coins, asks for confirmation
 * and then calls Purchase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The colleague shop: one ColleagueItem card per colleague item. Tapping an unlocked card asks
    /// to buy one more of it (Colleague.Purchase); the card just bought is shown checked.
    /// </summary>
    public class ColleaguePage : MonoBehaviourUI<ColleaguePage>
    {
        /// <summary>Scale of the checked card and the seconds its scale change takes.</summary>
        public float ScaleActiveSize = 1.1f;
        public float ScaleActiveDuration = 0.2f;

        /// <summary>The card copied for each item.</summary>
        [SerializeField] ColleagueItem itemPrefab;
        [SerializeField] Transform itemsRoot;

        /// <summary>
        /// Pool of cards in which cards[i] always shows items[i]; Buy relies on this when it
        /// refreshes cards[index].
        /// </summary>
        readonly List<ColleagueItem> cards = new List<ColleagueItem>();
        ColleagueItem activeCard;

        public override void Show()
        {
            base.Show();
            activeCard = null;
            DatabaseManager.ColleagueClass.ItemClass[] items = DatabaseManager.Instance.Colleague.items;
            for (int i = 0; i < items.Length; i++)
            {
                // A card is created only when the pool is exactly one short, so the pool grows in
                // step with the index.
                if (i == cards.Count)
                {
                    cards.Add(Instantiate(itemPrefab, itemsRoot));
                    cards[i].name = items[i].name;
                }
                // A separate copy of i for each iteration; capturing i itself would give every
                // callback the loop's final value.
                int index = i;
                cards[i].gameObject.SetActive(true);
                cards[i].Set(items[i], () => Buy(index));
            }
            for (int i = items.Length; i < cards.Count; i++)
            {
                cards[i].gameObject.SetActive(false);
            }
        }

        void Buy(int index)
        {
            DatabaseManager.ColleagueClass.ItemClass item = DatabaseManager.Instance.Colleague.items[index];
            UIHelper helper = MonoBehaviourSingletonEnable<UIHelper>.Instance;
            // Level and coins are checked before the confirmation popup, but Purchase can still
            // fail after it, which shows the same currency popup.
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual < item.neededLvl)
            {
                helper.ShowPopUpNeededLevel(item.neededLvl);
                return;
            }
            if (DatabaseManager.Instance.CurrencyData.Coin < item.price)
            {
                helper.ShowPopUpNeededCurrency();
                return;
            }
            AudioManager.Instance.SFX.PlayClick();
            PopUpController.Show(helper.popUpForBuyItem, () =>
            {
                if (!DatabaseManager.Instance.Colleague.Purchase(index))
                {
                    helper.ShowPopUpNeededCurrency();
                    return;
                }
                AudioManager.Instance.SFX.PlayClick();
                cards[index].Set(item);
                // Unchecks the previously bought card unless it is this one; because Show clears
                // activeCard, after reopening no earlier card is unchecked.
                if (activeCard && activeCard != cards[index])
                {
                    activeCard.Deactive();
                }
                activeCard = cards[index];
                activeCard.Active();
            }, () => AudioManager.Instance.SFX.PlayClick());
        }
    }
}
