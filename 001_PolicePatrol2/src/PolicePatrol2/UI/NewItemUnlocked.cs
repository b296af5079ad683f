/*
 * Announces what the player gained after the visual level changes. CheckUnlockedItem compares the
 * level in DatabaseManager's CurrencyData with a stored baseline. On a change it scans vehicles,
 * free-ride games, chapters, colleagues, guns and nine vehicle upgrade types for entries whose
 * required level equals the new level exactly. Each match becomes a formatted message plus a
 * sprite in a scratch list, which is copied to an array and passed to a coroutine that shows them
 * one at a time through PopUpInfoController, up to HowManyShowPopUp. Start takes the first
 * baseline a few seconds after DatabaseManager is available, and every reported change moves it
 * forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.Object;
using PolicePatrol2.Core.Managers;
using ItemsType = PolicePatrol2.TriggerController.ItemsType;

namespace PolicePatrol2.UI
{
    public class NewItemUnlocked : MonoBehaviourSinglton<NewItemUnlocked>
    {
        /// <summary>
        /// Upper bound on popups shown per level change; extra matches are collected but never
        /// shown.
        /// </summary>
        public int HowManyShowPopUp = 4;

        public int Test;
        /// <summary>
        /// Level at the last reported change; CheckUnlockedItem only does work when the live level
        /// differs from it.
        /// </summary>
        private int previousLevel;
        /// <summary>
        /// Written by each check and read again by ShowPopUps when it builds the title, so titles
        /// show the level of the latest check.
        /// </summary>
        private int currentLevel;

        /// <summary>
        /// Format string whose {0} receives currentLevel.
        /// </summary>
        [Multiline]
        public string titleMsg;
        /// <summary>
        /// Format string for whole items: {0} receives a fixed category label and {1} the item's
        /// name or title.
        /// </summary>
        [Multiline]
        public string unlockMsg;
        /// <summary>
        /// Format string for upgrade tiers: {0} receives the vehicle name, {1} the one-based tier
        /// number and {2} the upgrade label.
        /// </summary>
        [Multiline]
        public string upgradeUnlockedMSg;

        /// <summary>
        /// Scratch buffer filled during a single check and cleared once its contents have been
        /// handed off.
        /// </summary>
        private List<UnlockedItem> unlockedItems = new List<UnlockedItem>();
        private IEnumerator Start()
        {
            // Waits until DatabaseManager.Instance tests as present, then a further 3 seconds of
            // real time that Time.timeScale does not slow, before taking the baseline.
            yield return new WaitWhile(() => !DatabaseManager.Instance);
            yield return new WaitForSecondsRealtime(3);
            previousLevel = DatabaseManager.Instance.CurrencyData.LevelNowVisual;
        }

        void Update()
        {
            // Pressing P runs the same check on demand, in addition to any external callers.
            if (Input.GetKeyDown(KeyCode.P))
                CheckUnlockedItem();
        }

        public void CheckUnlockedItem()
        {
            currentLevel = DatabaseManager.Instance.CurrencyData.LevelNowVisual;

            // Any difference triggers a scan, whether the level rose or fell; an unchanged level
            // returns with no sound and no popup.
            if (previousLevel != currentLevel)
            {
                //unlock vehicle
                for (int i = 0; i < DatabaseManager.Instance.VehiclesData.VehiclesSorted.Length; i++)
                {
                    // Only an exact match counts. A jump from level 3 to 5 therefore reports only
                    // items that need level 5, and nothing for level 4.
                    if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].levelNeeded == currentLevel)
                    {
                        UnlockedItem item = new UnlockedItem(string.Format(unlockMsg, "ﻦﯿﺷﺎﻣ", DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].splash);
                        unlockedItems.Add(item);
                    }
                }

                //unlock freeRide
                for (int i = 0; i < DatabaseManager.Instance.FreerideData.Games.Length; i++)
                {
                    // Free-ride games match on levelStateNeeded and use the game's name and spr.
                    if (DatabaseManager.Instance.FreerideData.Games[i].levelStateNeeded == currentLevel)
                    {
                        UnlockedItem item = new UnlockedItem(string.Format(unlockMsg, "ﻪﻠﺣﺮﻣ", DatabaseManager.Instance.FreerideData.Games[i].name), DatabaseManager.Instance.FreerideData.Games[i].spr);
                        unlockedItems.Add(item);
                    }
                }

                //unlock ChapterMode
                for (int i = 0; i < DatabaseManager.Instance.ChapterData.ChaptersData.Length; i++)
                {
                    // Only the first level of each chapter decides when the chapter is announced,
                    // so every chapter needs at least one entry in levels.
                    if (DatabaseManager.Instance.ChapterData.ChaptersData[i].levels[0].levelStateNeeded == currentLevel)
                    {
                        UnlockedItem item = new UnlockedItem(string.Format(unlockMsg, "ﻪﻠﺣﺮﻣ", DatabaseManager.Instance.ChapterData.ChaptersData[i].title), DatabaseManager.Instance.ChapterData.ChaptersData[i].splash);
                        unlockedItems.Add(item);
                    }
                }

                //unlock colleage
                for (int i = 0; i < DatabaseManager.Instance.Colleague.items.Length; i++)
                {
                    // Colleagues match on neededLvl, the same field ColleagueItem uses to lock its
                    // card.
                    if (DatabaseManager.Instance.Colleague.items[i].neededLvl == currentLevel)
                    {
                        UnlockedItem item = new UnlockedItem(string.Format(unlockMsg, " ﯽﮑﻤﮐ ﯼﻭﺮﯿﻧ", DatabaseManager.Instance.Colleague.items[i].persianName), DatabaseManager.Instance.Colleague.items[i].splash);
                        unlockedItems.Add(item);
                    }
                }

                //unlock weapon
                for (int i = 0; i < DatabaseManager.Instance.GunsData.Guns.Length; i++)
                {
                    // Guns match on levelNeeded and use persianName and splash like vehicles.
                    if (DatabaseManager.Instance.GunsData.Guns[i].levelNeeded == currentLevel)
                    {
                        UnlockedItem item = new UnlockedItem(string.Format(unlockMsg, "ﮓﻨﻔﺗ", DatabaseManager.Instance.GunsData.Guns[i].persianName), DatabaseManager.Instance.GunsData.Guns[i].splash);
                        unlockedItems.Add(item);
                    }
                }

                // Upgrade section: for each vehicle, the nine upgrade types are scanned one after
                // another, each in its own loop.
                for (int i = 0; i < DatabaseManager.Instance.VehiclesData.VehiclesSorted.Length; i++)
                {
                    // Scanning starts at index 2, so the first two tiers are never announced; the
                    // message shows j + 1, so index 2 appears as tier 3. The break keeps at most
                    // one tier per upgrade type per vehicle for a given level.
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].NitroUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].NitroUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            // The tier's own sprite is used when set; an unset sprite tests false,
                            // so defaultIcon is used instead.
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.Nitro).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].NitroUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].NitroUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].NitroUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    // Same rule as the nitro loop: index 2 onward, first match only, with
                    // defaultIcon as the sprite fallback.
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].EngineUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].EngineUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.Engine).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].EngineUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].EngineUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].EngineUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].ECUUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].ECUUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.ECU).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].ECUUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].ECUUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].ECUUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    // Only the label from GetItemPersianName passes through ToPersian; the vehicle
                    // name and tier number go into the format as they are.
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TurboChargeUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TurboChargeUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.TurboCharge).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TurboChargeUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TurboChargeUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TurboChargeUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BrakeDiskUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BrakeDiskUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.BrakeDisk).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BrakeDiskUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BrakeDiskUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BrakeDiskUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].GearBoxUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].GearBoxUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.GearBox).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].GearBoxUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].GearBoxUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].GearBoxUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TireUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TireUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.Tire).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TireUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TireUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].TireUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BulletProofGlassUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BulletProofGlassUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.BulletProofGlass).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BulletProofGlassUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BulletProofGlassUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].BulletProofGlassUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                    // The last of the nine upgrade types; labels for the other ItemsType values in
                    // GetItemPersianName are not requested by this method.
                    for (int j = 2; j < DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].PowerCageUpgrade.Upgrades.Length; j++)
                    {
                        if (DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].PowerCageUpgrade.Upgrades[j].lvlNeeded == currentLevel)
                        {
                            UnlockedItem item = new UnlockedItem(string.Format(upgradeUnlockedMSg, DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName, (j + 1).ToString(), GetItemPersianName(ItemsType.PowerCage).ToPersian()), DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].PowerCageUpgrade.Upgrades[j].spr ? DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].PowerCageUpgrade.Upgrades[j].spr : DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].PowerCageUpgrade.defaultIcon);
                            unlockedItems.Add(item);
                            break;
                        }
                    }
                }

                // The win sound plays on every level change, even when no entry matched and no
                // popup follows.
                AudioManager.Instance.SFX.Quiz.win.PlayOneShot();
                // The baseline moves before the popups start, so a second call at the same level
                // returns at once.
                previousLevel = currentLevel;
                // ToArray makes a separate array, so clearing the buffer right after does not
                // empty what the coroutine is about to show.
                ShowPopUp(unlockedItems.ToArray());
                unlockedItems.Clear();
            }
        }

        private void ShowPopUp(UnlockedItem[] items)
        {
            StartCoroutine(ShowPopUps(items));
        }
        private IEnumerator ShowPopUps(UnlockedItem[] items)
        {
            // Stops at whichever limit comes first: with 6 matches and HowManyShowPopUp at 4, only
            // the first 4 in scan order appear.
            for (int counter = 0; counter < items.Length && counter < HowManyShowPopUp; counter++)
            {
                MonoBehaviourMinimalUI<PopUpInfoController>.Instance.Show(new PopUpInfoController.OptionClass
                {
                    messageSpr = items[counter].spr,
                    message = items[counter].message,
                    imgLocalScale = 1,
                    title = string.Format(titleMsg, currentLevel.ToString())
                });
                // Holds the next popup back until the controller's show flag turns false, then
                // waits one more frame before opening the next.
                yield return new WaitWhile(() => MonoBehaviourMinimalUI<PopUpInfoController>.Instance.show);
                yield return null;
            }
        }

        /// <summary>
        /// Maps an upgrade type to a fixed display label; ECU is returned unchanged, and any value
        /// not listed gives an empty string.
        /// </summary>
        private string GetItemPersianName(ItemsType item)
        {
            switch (item)
            {
                case ItemsType.Engine:
                    return "موتور";
                case ItemsType.ECU:
                    return "ECU";
                case ItemsType.TurboCharge:
                    return "توربو";
                case ItemsType.BrakeDisk:
                    return "دیسک ترمز";
                case ItemsType.GearBox:
                    return "جعبه دنده";
                case ItemsType.Nitro:
                    return "نیترو";
                case ItemsType.Tire:
                    return "تایر";
                case ItemsType.FrontShield:
                    return "سپر جلو";
                case ItemsType.SideShield:
                    return "سپر کنار";
                case ItemsType.BackShield:
                    return "سپر پشت";
                case ItemsType.BulletProofGlass:
                    return "ضد گلوله";
                case ItemsType.PowerCage:
                    return "قفسه اتاق";
                case ItemsType.Spoiler:
                    return "باله پشت";
                case ItemsType.CarHeight:
                    return "تنظیم ارتفاع";
                case ItemsType.Exhaust:
                    return "اگزوز";
                case ItemsType.BodyColor:
                    return "رنگ بدنه";
                case ItemsType.Siren:
                    return "آژیر پلیس";
                case ItemsType.MirrorWindow:
                    return "آینه";
                case ItemsType.Ring:
                    return "رینگ";
                case ItemsType.RingColor:
                    return "رنگ رینگ";
                default:
                    return "";
            }
        }

        /// <summary>
        /// message holds the fully formatted text, not only the item's name.
        /// </summary>
        private class UnlockedItem
        {
            /// <summary>
            /// Passed straight to PopUpInfoController as the popup body.
            /// </summary>
            public string message;
            /// <summary>
            /// Popup image: the item's splash or sprite, or for upgrade tiers the tier sprite or
            /// the upgrade's default icon.
            /// </summary>
            public Sprite spr;

            public UnlockedItem(string message, Sprite spr)
            {
                this.message = message;
                this.spr = spr;
            }
        }
    }
}
