using System.Collections.Generic;
using UnityEngine;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The vehicle exhibition: one ExhibitionItem card per visible vehicle, by its index in
    /// VehiclesSorted; the selected vehicle's card is enlarged. The cards buy and select.
    /// </summary>
    public class ExhibitionPage : MonoBehaviourUI<ExhibitionPage>
    {
        public float selectedItemScale = 1.1f;
        public float changeItemSizeDuration = 0.2f;
        /// <summary>Tint of a card's picture while it is not the selected one.</summary>
        public Color UnavailableColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>The card copied for each vehicle.</summary>
        [SerializeField] ExhibitionItem itemPrefab;
        [SerializeField] Transform itemsRoot;

        readonly List<ExhibitionItem> cards = new List<ExhibitionItem>();
        ExhibitionItem selectedItem;

        public override void Show()
        {
            base.Show();
            selectedItem = null;
            DatabaseManager.VehiclesDataClass vehicles = DatabaseManager.Instance.VehiclesData;
            DatabaseManager.VehiclesDataClass.VehicleDataClass[] sorted = vehicles.VehiclesSorted;
            int shown = 0;
            for (int i = 0; i < sorted.Length; i++)
            {
                if (!sorted[i].visible)
                {
                    continue;
                }
                if (shown == cards.Count)
                {
                    cards.Add(Instantiate(itemPrefab, itemsRoot));
                }
                ExhibitionItem card = cards[shown++];
                card.gameObject.SetActive(true);
                card.Set(sorted[i], i);
                if (i == vehicles.indexSelected)
                {
                    SelectItem(card, i);
                }
            }
            for (int i = shown; i < cards.Count; i++)
            {
                cards[i].gameObject.SetActive(false);
            }
        }

        /// <summary>Marks the card of the vehicle just bought or chosen, and unmarks the previous one.</summary>
        public void SelectItem(ExhibitionItem item, int index)
        {
            if (selectedItem && selectedItem != item)
            {
                selectedItem.Select = false;
            }
            selectedItem = item;
            item.Select = true;
        }
    }
}
