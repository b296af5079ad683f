using System;
using PolicePatrol2.Core.Managers;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        /// <summary>
        /// The colleagues the player can call in a mission: ground partners and helicopters. Each
        /// item keeps how many the player owns; a call uses one.
        /// </summary>
        [Serializable]
        public class ColleagueClass : DBItem
        {
            [Serializable]
            public class ItemClass
            {
                private const string ColleagueKEY = "Colleague_";
                private const string CountKEY = "_Count";

                /// <summary>
                /// Unique: the count is saved under it.
                /// </summary>
                public string name;
                public string persianName;
                public Sprite splash;
                /// <summary>
                /// The player level (as shown) that unlocks the item.
                /// </summary>
                public int neededLvl;
                public int price;
                /// <summary>
                /// A helicopter rather than a ground partner.
                /// </summary>
                public bool air;
                /// <summary>
                /// The Resources path of the colleague's prefab.
                /// </summary>
                public string prefabAddress;
                /// <summary>
                /// How many the player owns.
                /// </summary>
                public int count;

                public GameObject Item
                {
                    get { return Resources.Load<GameObject>(prefabAddress); }
                }

                public string CountStr
                {
                    get { return count.ToString(); }
                }

                /// <summary>
                /// Uses one ground partner; the caller saves.
                /// </summary>
                public void Use()
                {
                    if (count > 0)
                        count--;
                }

                /// <summary>
                /// Uses one helicopter; the caller saves.
                /// </summary>
                public void UseAirColleague()
                {
                    Use();
                }

                public void Save()
                {
                    PlayerPrefs.SetInt(ColleagueKEY + name + CountKEY, count);
                }

                public void Load()
                {
                    PlayerPrefsHelper.GetInt(ColleagueKEY + name + CountKEY, ref count);
                }
            }

            public ItemClass[] items;

            /// <summary>
            /// The first ground partner the player owns, or null.
            /// </summary>
            public ItemClass ItemNow
            {
                get { return Owned(false); }
            }

            /// <summary>
            /// The first helicopter the player owns, or null.
            /// </summary>
            public ItemClass AirItemNow
            {
                get { return Owned(true); }
            }

            public bool HaveItem()
            {
                return ItemNow != null;
            }

            public bool HaveAirItem()
            {
                return AirItemNow != null;
            }

            /// <summary>
            /// Buys one more of items[index] for its price in coins; false, with nothing spent,
            /// when the coins are short. The analytics have no item for colleagues, so the spend
            /// is reported under Test.
            /// </summary>
            public bool Purchase(int index)
            {
                ItemClass item = items[index];
                if (Instance.CurrencyData.Coin < item.price)
                    return false;
                Instance.CurrencyData.AddCoin(-item.price, AnalyticsManager.ResourceItems.Test, AnalyticsManager.ResourceID.Test);
                item.count++;
                item.Save();
                return true;
            }

            private ItemClass Owned(bool air)
            {
                for (int i = 0; i < items.Length; i++)
                    if (items[i].air == air && items[i].count > 0)
                        return items[i];
                return null;
            }

            public void Init()
            {
            }

            public void Save()
            {
                for (int i = 0; i < items.Length; i++)
                    items[i].Save();
            }

            public void Load()
            {
                for (int i = 0; i < items.Length; i++)
                    items[i].Load();
            }
        }
    }
}
