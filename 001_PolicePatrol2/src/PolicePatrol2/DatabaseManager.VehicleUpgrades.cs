/*
 * Holds a vehicle's upgrade and customization data: stat blocks, buyable items with a computed
 * coin price, and generic categories that keep an item array plus a selected index and a previewed
 * index. A UI choice enters through a category's Select. Select checks dependency, level and lock
 * rules, then either equips an owned item through SetItem or takes coins after a confirmation
 * popup. Both paths write to PlayerPrefs under the current vehicle's GetBoughtKey joined with the
 * category KEY, then reload the current vehicle. The Data property copies a category to and from
 * the JSON item layout, and Init resets each category's preview to its committed selection.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

#pragma warning disable CS0618
namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        public partial class VehiclesDataClass : DBItem
        {
            public partial class VehicleDataClass : DBItem
            {
                /// <summary>
                /// Default address string for the customize color. It is a plain serialized field,
                /// so the inspector can override it for each vehicle.
                /// </summary>
                public string customizeColorAddress = "CustomizeColor";
                /// <summary>
                /// Left and right rear light offsets as vectors. The defaults differ slightly
                /// between the two sides, so they are not mirror images of each other.
                /// </summary>
                public Vector3 rearLightLOffset = new Vector3(-0.511f, 0.352f, -2.887f), rearLightROffset = new Vector3(0.526f, 0.351f, -3.012f);
                /// <summary>
                /// Serialized visibility flag, true by default. Nothing in this file reads it.
                /// </summary>
                public bool visible = true;

                /// <summary>
                /// Stat block shared by upgrades and customize items. Price reads most of these
                /// fields, but not wheelDistance, cagePower or antiBullet.
                /// </summary>
                [Serializable]
                public class ParameterDataClass
                {
                    /// <summary>
                    /// Speed and power stats. Each one adds its own weighted share to the price
                    /// sum.
                    /// </summary>
                    public float maxSpeed, maxSpeedNitro, carPower, shiftPower;
                    /// <summary>
                    /// Brake values are ints, so in the price sum they are widened to float before
                    /// they are multiplied by their factor.
                    /// </summary>
                    public int handBrake, autoBrake;
                    /// <summary>
                    /// Handling, nitro and shield stats. In Price, shieldPowerFront has a fixed
                    /// weight of 4, while the side and back shields share the
                    /// multiplyPriceShieldPower factor.
                    /// </summary>
                    public float driftEffeciency, nitroTime, nitroCoolTime, maxSteerAngle,
                        shieldPowerFront, shieldPowerSide, shieldPowerBack;
                    /// <summary>
                    /// Only gearEffeciency from this line is part of the price formula.
                    /// </summary>
                    public float gearEffeciency, wheelDistance, cagePower;
                    /// <summary>
                    /// Int stat that the price formula does not use.
                    /// </summary>
                    public int antiBullet;
                }

                /// <summary>
                /// Extends the shared stat block with physics setup data for a vehicle's base
                /// configuration.
                /// </summary>
                [Serializable]
                public class ParameterBaseDataClass : ParameterDataClass
                {
                    /// <summary>
                    /// Space(8) only adds an 8-pixel gap above this field in the inspector. It does
                    /// not change behavior.
                    /// </summary>
                    [Space(8)] public float bodyPower;
                    public float enterDriftTime;
                    public int rigidBodyWeight;
                    public int backwardMaxSpeed;
                    /// <summary>
                    /// Gear table with six entries by default. Serialized data can replace the
                    /// array with one of a different length.
                    /// </summary>
                    public float[] gears = new float[6];
                    /// <summary>
                    /// Curve asset that maps one input to a steering damp speed. It is set in the
                    /// inspector and is null until assigned.
                    /// </summary>
                    public AnimationCurve steerDampSpeedCurve;
                    public Vector3 centerOfMass;
                    public float stifness;
                }

                /// <summary>
                /// Private scale factor kept serialized by SerializeField. It starts at 1 and is
                /// not read in this file.
                /// </summary>
                [SerializeField] private float tierScale = 1f;

                /// <summary>
                /// One purchasable performance upgrade inside a category. It stores ownership,
                /// level gating, lock flags and the stats that set its price.
                /// </summary>
                [Serializable]
                public class UpgradeClass
                {
                    /// <summary>
                    /// Flat coin amount added after the scaled stat sum. Discount and weight do not
                    /// affect it.
                    /// </summary>
                    public int priceExtra;
                    /// <summary>
                    /// Range limits this value to 0..100 only in the inspector. Values set in code
                    /// are not clamped, and Price works out (100 - disscount) directly.
                    /// </summary>
                    [Range(0f, 100f)]
                    public int disscount;
                    public bool bought;
                    /// <summary>
                    /// Display level text. It plays no part in any lock or price logic here.
                    /// </summary>
                    public string lvl;
                    /// <summary>
                    /// Multiplier on the stat-based part of the price. For example, 2 doubles that
                    /// part and leaves priceExtra unchanged.
                    /// </summary>
                    public float weight = 1f;
                    public Sprite spr;
                    /// <summary>
                    /// Minimum LevelNowVisual at which this upgrade unlocks, checked by Lock and
                    /// Select.
                    /// </summary>
                    public int lvlNeeded;
                    public bool _lock;
                    /// <summary>
                    /// Suffix added to an item's bought key to form the key under which its lock
                    /// flag is saved.
                    /// </summary>
                    public const string itemLockKEY = "ItemLock";
                    /// <summary>
                    /// When set, this upgrade cannot be chosen until the upgrade just before it in
                    /// the same category is bought. PreLock and Select both test this.
                    /// </summary>
                    public bool _PreDependencyLock;
                    public string prefabAddress;
                    public ParameterDataClass parameters;
                    /// <summary>
                    /// Coin price worked out from the stat block. Each stat is multiplied by its
                    /// factor and summed, the sum S is passed through Pow(S,1), which returns S,
                    /// and the result is scaled as S*200*weight/100*(100-disscount), cut to int and
                    /// added to priceExtra. Example: S=10, weight=1, disscount=20, priceExtra=50
                    /// gives 10*200=2000, /100=20, *80=1600, so the price is 1650.
                    /// </summary>
                    public virtual int Price
                    {
                        get
                        {
                            // The float-to-int cast truncates toward zero. With disscount 100 the
                            // scaled part becomes 0 and only priceExtra is left.
                            return priceExtra + (int)(Mathf.Pow(parameters.maxSpeed * multiplyPriceMaxSpeed
                                + parameters.maxSpeedNitro * multiplyPriceMaxSpeedNitro
                                + parameters.carPower * multiplyPriceCarPower
                                + parameters.shiftPower * multiplyPriceShiftPower
                                + parameters.handBrake * multiplyPriceHandBrake
                                + parameters.autoBrake * multiplyPriceAutoBrake
                                + parameters.driftEffeciency * multiplyPriceDriftEffeciency
                                + parameters.nitroTime * multiplyPriceNitroTime
                                + parameters.nitroCoolTime * multiplyPriceNitroCoolTime
                                + parameters.maxSteerAngle * multiplyPriceMaxSteerAngle
                                + parameters.shieldPowerFront * 4
                                + parameters.shieldPowerSide * multiplyPriceShieldPower
                                + parameters.shieldPowerBack * multiplyPriceShieldPower
                                + parameters.gearEffeciency * multiplyPriceGearEffeciency
                                , 1)
                                * 200 * weight / 100 * (100 - disscount));
                        }
                    }
                    /// <summary>
                    /// An upgrade is locked only when it is not bought and either its own _lock
                    /// flag is set or the displayed player level is below lvlNeeded. Buying it
                    /// clears both conditions at once.
                    /// </summary>
                    public bool Lock { get => !bought && (_lock || DatabaseManager.Instance.CurrencyData.LevelNowVisual < lvlNeeded); }
                }

                /// <summary>
                /// Generic category holding an ordered list of upgrades of one kind. indexSelected
                /// is the committed choice, and indexPreviewSelected is what the UI shows before
                /// the player commits.
                /// </summary>
                [Serializable]
                public class UpgradeCategoryClass<T> where T : UpgradeClass
                {
                    /// <summary>
                    /// Kinds of upgrade category. The analytics mappers below turn them into
                    /// resource tags.
                    /// </summary>
                    public enum UpgradeType { Engine, ECU, Suspension, TurboCharge, BrakeDisk, GearBox, Nitro, Exhaust, PowerCage, SideGuard, FrontGuard, BackGuard, BulletProofGlass, CarHeight, Tier, Ring }
                    /// <summary>
                    /// Subclasses override this to name their kind. The base returns Engine, so a
                    /// subclass that does not override it reports as Engine in analytics.
                    /// </summary>
                    public virtual UpgradeType type { get { return UpgradeType.Engine; } }
                    public T[] Upgrades;
                    public Sprite defaultIcon;
                    /// <summary>
                    /// Committed selection. It is persisted by SaveIndexSelected and Save and
                    /// exported through Data.
                    /// </summary>
                    public int indexSelected;
                    /// <summary>
                    /// UI preview index. Load and SetItem set it, and ResetPreviewIndex sets it
                    /// back to indexSelected.
                    /// </summary>
                    public int indexPreviewSelected;
                    /// <summary>
                    /// Prefix added to the vehicle's bought key to build every PlayerPrefs key in
                    /// this category. Subclasses override it.
                    /// </summary>
                    protected virtual string KEY { get { return ""; } }
                    /// <summary>
                    /// Falls back to the first upgrade when indexSelected is at or past the end of
                    /// the array, so the array needs at least one entry.
                    /// </summary>
                    public T GetUpgradeSelected { get { return indexSelected < Upgrades.Length ? Upgrades[indexSelected] : Upgrades[0]; } }
                    /// <summary>
                    /// Same fallback as GetUpgradeSelected, applied to the preview index.
                    /// </summary>
                    public T GetUpgradePreviewSelected { get { return indexPreviewSelected < Upgrades.Length ? Upgrades[indexPreviewSelected] : Upgrades[0]; } }

                    /// <summary>
                    /// Reports a dependency lock: the upgrade is not bought, it is flagged
                    /// _PreDependencyLock, and its predecessor at index - 1 is not bought. Owning
                    /// the upgrade itself always clears the lock.
                    /// </summary>
                    public bool PreLock(int index)
                    {
                        if (!Upgrades[index].bought && Upgrades[index]._PreDependencyLock && !Upgrades[index - 1].bought)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    /// <summary>
                    /// Entry point for a UI tap on an upgrade. The checks run in a fixed order: the
                    /// dependency lock first, then the level requirement, then ownership, and
                    /// finally purchase.
                    /// </summary>
                    public void Select(int index, UnityEngine.Events.UnityAction SetAction)
                    {
                        // Unlike PreLock, this check does not look at whether the item is already
                        // bought. A flagged item whose predecessor is not owned is refused even if
                        // the player owns it.
                        if (Upgrades[index]._PreDependencyLock && !Upgrades[index - 1].bought)
                        {
                            PolicePatrol2.UI.UIHelper.Instance.ShowPopUpPreDependencyLockItem();
                            return;
                        }

                        // The level check is skipped for dependency-locked items. For those, only
                        // the predecessor rule decides, so a flagged item with an owned
                        // predecessor can be chosen below lvlNeeded.
                        if (Upgrades[index].lvlNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual && !Upgrades[index]._PreDependencyLock)
                        {
                            PolicePatrol2.UI.UIHelper.Instance.ShowPopUpNeededLevel(Upgrades[index].lvlNeeded);
                        }
                        else if (Upgrades[index].bought)
                        {
                            // An owned upgrade is equipped at once, with no charge. SetAction runs
                            // after the selection is saved and the vehicle is reloaded.
                            SetItem(index);
                            SetAction();
                        }
                        else
                        {
                            // Not owned and not gated, so control moves to the purchase flow and
                            // SetAction is passed along to run only after a successful buy.
                            Buy(index, SetAction);
                        }
                    }

                    /// <summary>
                    /// Checks funds against the current Price. When the player cannot afford it,
                    /// only a popup is shown. Otherwise the buy confirmation popup opens, and its
                    /// first callback does the purchase.
                    /// </summary>
                    public void Buy(int index, UnityEngine.Events.UnityAction action = null)
                    {
                        if (DatabaseManager.Instance.CurrencyData.Coin < Upgrades[index].Price)
                        {
                            PolicePatrol2.UI.UIHelper.Instance.ShowPopUpNeededCurrency();
                        }
                        else
                        {
                            // ApplyBuy runs only from the popup's first callback. The second
                            // callback just plays the click sound, so nothing is charged on that
                            // path.
                            UI.PopUpController.Show(PolicePatrol2.UI.UIHelper.Instance.popUpForBuyItem, () => ApplyBuy(index, action),
                                () => PolicePatrol2.AudioManager.Instance.SFX.PlayClick(PolicePatrol2.AudioManager.SFXDataClass.DefaultSFXEnum.Click));
                        }
                    }

                    /// <summary>
                    /// Completes a confirmed purchase. It takes coins with analytics tags, marks
                    /// the item bought and selects it, runs the callback, saves the whole category
                    /// and reloads the current vehicle.
                    /// </summary>
                    void ApplyBuy(int index, UnityEngine.Events.UnityAction action = null)
                    {
                        // Price is worked out again here, so a stat or discount change made
                        // between the popup and the confirmation changes the amount charged.
                        DatabaseManager.Instance.CurrencyData.AddCoin(-Upgrades[index].Price,
                            GetAnalyticsUpgradeItem(type), GetAnalyticsUpgradeID(type));
                        Upgrades[index].bought = true;
                        // Only the committed index changes here. indexPreviewSelected keeps its
                        // value until Load runs in the vehicle reload.
                        indexSelected = index;
                        action?.Invoke();

                        // Save writes the selection plus every item's bought and lock flags, not
                        // only the selected index as SetItem does.
                        Save(DatabaseManager.Instance.VehiclesData.vehicleNow.GetBoughtKey);
                        DatabaseManager.Instance.VehiclesData.vehicleNow.Load();
                    }

                    /// <summary>
                    /// Maps the category kind to an analytics item group: armour kinds map to
                    /// Shield, and every other kind maps to Upgrade.
                    /// </summary>
                    PolicePatrol2.Core.Managers.AnalyticsManager.ResourceItems GetAnalyticsUpgradeItem(UpgradeType type)
                    {
                        switch (type)
                        {
                            case UpgradeType.Engine:
                            case UpgradeType.ECU:
                            case UpgradeType.TurboCharge:
                            case UpgradeType.BrakeDisk:
                            case UpgradeType.GearBox:
                            case UpgradeType.Nitro:
                            case UpgradeType.Tier: return Core.Managers.AnalyticsManager.ResourceItems.Upgrade;
                            case UpgradeType.PowerCage:
                            case UpgradeType.SideGuard:
                            case UpgradeType.FrontGuard:
                            case UpgradeType.BackGuard:
                            case UpgradeType.BulletProofGlass: return Core.Managers.AnalyticsManager.ResourceItems.Shield;
                            // Suspension, Exhaust, CarHeight and Ring have no case of their own
                            // and reach this default.
                            default: return Core.Managers.AnalyticsManager.ResourceItems.Upgrade;
                        }
                    }

                    /// <summary>
                    /// Maps the category kind to its analytics resource ID. Kinds without a case
                    /// report as Engine.
                    /// </summary>
                    PolicePatrol2.Core.Managers.AnalyticsManager.ResourceID GetAnalyticsUpgradeID(UpgradeType type)
                    {
                        switch (type)
                        {
                            case UpgradeType.Engine: return Core.Managers.AnalyticsManager.ResourceID.Engine;
                            case UpgradeType.ECU: return Core.Managers.AnalyticsManager.ResourceID.ECU;
                            case UpgradeType.BrakeDisk: return Core.Managers.AnalyticsManager.ResourceID.BrakeDisk;
                            case UpgradeType.TurboCharge: return Core.Managers.AnalyticsManager.ResourceID.TurboCharge;
                            case UpgradeType.GearBox: return Core.Managers.AnalyticsManager.ResourceID.GearBox;
                            case UpgradeType.Nitro: return Core.Managers.AnalyticsManager.ResourceID.Nitro;
                            case UpgradeType.Tier: return Core.Managers.AnalyticsManager.ResourceID.Tier;
                            case UpgradeType.FrontGuard: return Core.Managers.AnalyticsManager.ResourceID.FrontGuard;
                            case UpgradeType.SideGuard: return Core.Managers.AnalyticsManager.ResourceID.SideGuard;
                            case UpgradeType.BackGuard: return Core.Managers.AnalyticsManager.ResourceID.BackGuard;
                            case UpgradeType.BulletProofGlass: return Core.Managers.AnalyticsManager.ResourceID.BulletProofGlass;
                            case UpgradeType.PowerCage: return Core.Managers.AnalyticsManager.ResourceID.PowerCage;
                            default: return Core.Managers.AnalyticsManager.ResourceID.Engine;
                        }
                    }

                    /// <summary>
                    /// Equips an owned upgrade. It marks the upgrade bought, sets both indices,
                    /// saves only the selected index and reloads the current vehicle.
                    /// </summary>
                    public virtual void SetItem(int index)
                    {
                        Upgrades[index].bought = true;
                        indexSelected = index;
                        indexPreviewSelected = index;
                        // Only the index key is written. The per-item bought flags in PlayerPrefs
                        // stay as they were last saved by Save.
                        SaveIndexSelected(DatabaseManager.Instance.VehiclesData.vehicleNow.GetBoughtKey);
                        DatabaseManager.Instance.VehiclesData.vehicleNow.Load();
                    }
                    /// <summary>
                    /// Changes only what the UI previews. Nothing is saved, and ResetPreviewIndex
                    /// or Load overwrites it.
                    /// </summary>
                    public virtual void SetPreviewItem(int index)
                    {
                        indexPreviewSelected = index;
                    }


                    /// <summary>
                    /// Writes the committed index under name + KEY, the same key that Load reads
                    /// first.
                    /// </summary>
                    public void SaveIndexSelected(string name)
                    {
                        PlayerPrefs.SetInt(name + KEY, indexSelected);
                    }
                    /// <summary>
                    /// Persists the full category state. For name "Car1", KEY "_Upgrade_Engine" and
                    /// i = 2 the keys are "Car1_Upgrade_Engine" for the index,
                    /// "Car1_Upgrade_Engine_index_2" for bought and
                    /// "Car1_Upgrade_Engine_index_2ItemLock" for the lock flag.
                    /// </summary>
                    public void Save(string name)
                    {
                        PlayerPrefs.SetInt(name + KEY, indexSelected);

                        for (int i = 0; i < Upgrades.Length; i++)
                        {
                            PlayerPrefsHelper.SetBool(name + KEY + "_index_" + i, Upgrades[i].bought);
                            PlayerPrefsHelper.SetBool(name + KEY + "_index_" + i + UpgradeClass.itemLockKEY, Upgrades[i]._lock);
                        }
                    }
                    /// <summary>
                    /// Restores state written by Save. Both indices are reset to 0 first, so a
                    /// vehicle with no saved index key starts at the first upgrade and keeps its
                    /// serialized item flags.
                    /// </summary>
                    public void Load(string name)
                    {
                        indexPreviewSelected = indexSelected = 0;
                        if (!PlayerPrefs.HasKey(name + KEY)) return;
                        // The stored index is read without a range check. A value past the array
                        // end is later covered by the Get...Selected fallbacks.
                        indexPreviewSelected = indexSelected = PlayerPrefs.GetInt(name + KEY);

                        for (int i = 0; i < Upgrades.Length; i++)
                        {
                            // An item's lock flag is read only when its bought key exists. Items
                            // that were never saved keep their serialized defaults for both flags.
                            if (PlayerPrefs.HasKey(name + KEY + "_index_" + i))
                            {
                                PlayerPrefsHelper.GetBool(name + KEY + "_index_" + i, ref Upgrades[i].bought);
                                PlayerPrefsHelper.GetBool(name + KEY + "_index_" + i + UpgradeClass.itemLockKEY, ref Upgrades[i]._lock);
                            }
                        }
                    }

                    /// <summary>
                    /// Discards any preview and shows the committed selection again.
                    /// </summary>
                    public void ResetPreviewIndex()
                    {
                        indexPreviewSelected = indexSelected;
                    }

                    /// <summary>
                    /// Converts the category to and from the JSON item layout, one entry per
                    /// upgrade holding its bought and lock flags. The preview index is not part of
                    /// this data.
                    /// </summary>
                    public JsonClass.VehicleClass.UpgradeDataClass Data
                    {
                        get
                        {
                            JsonClass.VehicleClass.UpgradeDataClass _data = new JsonClass.VehicleClass.UpgradeDataClass();
                            _data.indexSelected = indexSelected;
                            _data.Items = new JsonClass.VehicleClass.UpgradeDataClass.ItemClass[Upgrades.Length];
                            for (int i = 0; i < _data.Items.Length; i++)
                            {
                                _data.Items[i] = new JsonClass.VehicleClass.UpgradeDataClass.ItemClass() { bought = Upgrades[i].bought, _lock = Upgrades[i]._lock };
                            }

                            return _data;
                        }
                        set
                        {
                            // indexSelected is copied before the null check, so a payload with no
                            // Items still sets the selection.
                            indexSelected = value.indexSelected;
                            if (value.Items == null) return;
                            for (int i = 0; i < value.Items.Length; i++)
                            {
                                // Extra JSON entries beyond the upgrade array are ignored. If the
                                // JSON is shorter, the remaining upgrades keep their current
                                // flags.
                                if (Upgrades.Length - 1 < i) break;
                                Upgrades[i].bought = value.Items[i].bought;
                                Upgrades[i]._lock = value.Items[i]._lock;
                            }
                        }
                    }
                }

                /// <summary>
                /// One cosmetic item, with the same pricing fields as UpgradeClass plus a color, an
                /// asset address and a health value. It has no level gating or dependency flag.
                /// </summary>
                [Serializable]
                public class CustomizeItemClass
                {
                    public int priceExtra;
                    [Range(0f, 100f)]
                    public int disscount;
                    public bool bought;
                    public string lvl;
                    public float weight = 1f;
                    public Color color = Color.white;
                    public Sprite spr;
                    public int lvlNeeded;
                    public bool _lock;
                    public const string itemLockKEY = "ItemLock";
                    public string itemAddress;
                    public int health;

                    public ParameterDataClass parameters;
                    /// <summary>
                    /// Same formula as UpgradeClass.Price. For example, S=10, weight=1,
                    /// disscount=20 and priceExtra=50 also give 1650 here.
                    /// </summary>
                    public virtual int Price
                    {
                        get
                        {
                            return priceExtra + (int)(Mathf.Pow(parameters.maxSpeed * multiplyPriceMaxSpeed
                            + parameters.maxSpeedNitro * multiplyPriceMaxSpeedNitro
                            + parameters.carPower * multiplyPriceCarPower
                            + parameters.shiftPower * multiplyPriceShiftPower
                            + parameters.handBrake * multiplyPriceHandBrake
                            + parameters.autoBrake * multiplyPriceAutoBrake
                            + parameters.driftEffeciency * multiplyPriceDriftEffeciency
                            + parameters.nitroTime * multiplyPriceNitroTime
                            + parameters.nitroCoolTime * multiplyPriceNitroCoolTime
                            + parameters.maxSteerAngle * multiplyPriceMaxSteerAngle
                            + parameters.shieldPowerFront * 4
                            + parameters.shieldPowerSide * multiplyPriceShieldPower
                            + parameters.shieldPowerBack * multiplyPriceShieldPower
                            + parameters.gearEffeciency * multiplyPriceGearEffeciency
                            , 1) * 200 * weight / 100 * (100 - disscount));
                        }

                    }
                    /// <summary>
                    /// Unlike upgrades, the level does not count here: the item is locked only when
                    /// it is not owned and _lock is set.
                    /// </summary>
                    public bool Lock { get => !bought && _lock; }
                }

                /// <summary>
                /// Generic category of cosmetic items of one ItemType. It follows the same
                /// selected/preview index pattern and PlayerPrefs layout as UpgradeCategoryClass.
                /// </summary>
                [Serializable]
                public class CustomizeCategoryClass<T> where T : CustomizeItemClass
                {
                    /// <summary>
                    /// Subclasses override this. The base returns BodyColor, which also decides the
                    /// analytics ID used by Buy.
                    /// </summary>
                    public virtual ItemType type { get { return ItemType.BodyColor; } }
                    public T[] Items;
                    public Sprite defaultIcon;
                    public int indexSelected;
                    public int indexPreviewSelected;
                    /// <summary>
                    /// Public here, unlike the protected KEY in the upgrade category. It is the
                    /// prefix for all of this category's PlayerPrefs keys.
                    /// </summary>
                    public virtual string KEY { get { return ""; } }
                    /// <summary>
                    /// Falls back to the first item when indexSelected is at or past the end of the
                    /// array.
                    /// </summary>
                    public T GetItemSelected { get { return indexSelected < Items.Length ? Items[indexSelected] : Items[0]; } }
                    public T GetItemPreviewSelected { get { return indexPreviewSelected < Items.Length ? Items[indexPreviewSelected] : Items[0]; } }

                    /// <summary>
                    /// The raw _lock flag is tested first, and it blocks even owned items. Neither
                    /// the Lock property nor lvlNeeded is checked here.
                    /// </summary>
                    public virtual void Select(int index, UnityEngine.Events.UnityAction action = null)
                    {
                        if (Items[index]._lock)
                        {
                            PolicePatrol2.UI.UIHelper.Instance.ShowPopUpLockItem();
                        }
                        else
                        {
                            if (Items[index].bought)
                            {
                                SetItem(index);
                                // The optional callback runs only after the selection is saved and
                                // the vehicle is reloaded.
                                action?.Invoke();
                            }
                            else if (DatabaseManager.Instance.CurrencyData.Coin < Items[index].Price)
                            {
                                PolicePatrol2.UI.UIHelper.Instance.ShowPopUpNeededCurrency();
                            }
                            else
                            {
                                // The affordability check happens before the popup. Buy works out
                                // Price again when it runs from the first callback.
                                UI.PopUpController.Show(PolicePatrol2.UI.UIHelper.Instance.popUpForBuyItem, () => Buy(index, action),
                                    () => PolicePatrol2.AudioManager.Instance.SFX.PlayClick(PolicePatrol2.AudioManager.SFXDataClass.DefaultSFXEnum.Click));
                            }
                        }
                    }

                    /// <summary>
                    /// Completes a confirmed cosmetic purchase in the same order as the upgrade
                    /// ApplyBuy, but always tags the spend as Costumize.
                    /// </summary>
                    void Buy(int index, UnityEngine.Events.UnityAction action = null)
                    {
                        DatabaseManager.Instance.CurrencyData.AddCoin(-Items[index].Price,
                            Core.Managers.AnalyticsManager.ResourceItems.Costumize,
                            GetAnalyticsCostumizeID(type));
                        Items[index].bought = true;
                        // Only the committed index moves here. The preview index is set again by
                        // the vehicle reload that follows.
                        indexSelected = index;
                        action?.Invoke();

                        Save(DatabaseManager.Instance.VehiclesData.vehicleNow.GetBoughtKey);
                        DatabaseManager.Instance.VehiclesData.vehicleNow.Load();
                    }

                    /// <summary>
                    /// Maps the item kind to its analytics resource ID. Kinds without a case report
                    /// as BodyColor.
                    /// </summary>
                    PolicePatrol2.Core.Managers.AnalyticsManager.ResourceID GetAnalyticsCostumizeID(ItemType type)
                    {
                        switch (type)
                        {
                            case ItemType.BodyColor: return Core.Managers.AnalyticsManager.ResourceID.BodyColor;
                            case ItemType.Ring: return Core.Managers.AnalyticsManager.ResourceID.Ring;
                            case ItemType.RingColor: return Core.Managers.AnalyticsManager.ResourceID.RingColor;
                            case ItemType.Spoiler: return Core.Managers.AnalyticsManager.ResourceID.Spoiler;
                            case ItemType.CarHeight: return Core.Managers.AnalyticsManager.ResourceID.CarHeight;
                            case ItemType.Exhaust: return Core.Managers.AnalyticsManager.ResourceID.Exhaust;
                            case ItemType.MirrorWindow: return Core.Managers.AnalyticsManager.ResourceID.MirrorWindow;
                            case ItemType.Siren: return Core.Managers.AnalyticsManager.ResourceID.Siren;
                            case ItemType.SirenColor: return Core.Managers.AnalyticsManager.ResourceID.SirenColor;
                            case ItemType.ShieldColor: return Core.Managers.AnalyticsManager.ResourceID.ShieldColor;
                            case ItemType.Horn: return Core.Managers.AnalyticsManager.ResourceID.Horn;
                            default: return Core.Managers.AnalyticsManager.ResourceID.BodyColor;
                        }
                    }

                    /// <summary>
                    /// Equips an owned item. It sets both indices, saves only the index key and
                    /// reloads the current vehicle.
                    /// </summary>
                    public virtual void SetItem(int index)
                    {
                        Items[index].bought = true;
                        indexSelected = index;
                        indexPreviewSelected = index;
                        SaveIndexSelected(DatabaseManager.Instance.VehiclesData.vehicleNow.GetBoughtKey);
                        DatabaseManager.Instance.VehiclesData.vehicleNow.Load();
                    }
                    public virtual void SetPreviewItem(int index)
                    {
                        indexPreviewSelected = index;
                    }

                    /// <summary>
                    /// Writes the committed index under name + KEY.
                    /// </summary>
                    public void SaveIndexSelected(string name)
                    {
                        PlayerPrefs.SetInt(name + KEY, indexSelected);
                    }
                    /// <summary>
                    /// Uses the same key layout as the upgrade category: an index key, a bought key
                    /// for each item, and a lock key for each item ending in ItemLock.
                    /// </summary>
                    public void Save(string name)
                    {
                        PlayerPrefs.SetInt(name + KEY, indexSelected);

                        for (int i = 0; i < Items.Length; i++)
                        {
                            PlayerPrefsHelper.SetBool(name + KEY + "_index_" + i, Items[i].bought);
                            PlayerPrefsHelper.SetBool(name + KEY + "_index_" + i + CustomizeItemClass.itemLockKEY, Items[i]._lock);
                        }
                    }
                    /// <summary>
                    /// Unlike the upgrade Load, there is no reset to 0. With no saved index key the
                    /// method returns and keeps the current indices and item flags.
                    /// </summary>
                    public void Load(string name)
                    {
                        if (!PlayerPrefs.HasKey(name + KEY)) return;
                        // The default argument is never used, because the HasKey check above has
                        // already returned when the key is absent.
                        indexPreviewSelected = indexSelected = PlayerPrefs.GetInt(name + KEY, indexSelected);

                        // Each item's flags are read without a HasKey check. The outcome for
                        // absent keys depends on PlayerPrefsHelper.GetBool.
                        for (int i = 0; i < Items.Length; i++)
                        {
                            PlayerPrefsHelper.GetBool(name + KEY + "_index_" + i, ref Items[i].bought);
                            PlayerPrefsHelper.GetBool(name + KEY + "_index_" + i + CustomizeItemClass.itemLockKEY, ref Items[i]._lock);
                        }
                    }

                    public void ResetPreviewIndex()
                    {
                        indexPreviewSelected = indexSelected;
                    }

                    /// <summary>
                    /// Uses the upgrade JSON shape for cosmetic items too, carrying only the
                    /// selection index and each item's bought and lock flags.
                    /// </summary>
                    public JsonClass.VehicleClass.UpgradeDataClass Data
                    {
                        get
                        {
                            JsonClass.VehicleClass.UpgradeDataClass _data = new JsonClass.VehicleClass.UpgradeDataClass();
                            _data.indexSelected = indexSelected;
                            _data.Items = new JsonClass.VehicleClass.UpgradeDataClass.ItemClass[Items.Length];
                            for (int i = 0; i < _data.Items.Length; i++)
                            {
                                _data.Items[i] = new JsonClass.VehicleClass.UpgradeDataClass.ItemClass() { bought = Items[i].bought, _lock = Items[i]._lock };
                            }

                            return _data;
                        }
                        set
                        {
                            indexSelected = value.indexSelected;
                            // Loops over the local items and stops at the end of the JSON array. A
                            // null Items payload changes only indexSelected.
                            for (int i = 0; i < Items.Length; i++)
                            {
                                if (value.Items == null || i > value.Items.Length - 1) break;
                                Items[i].bought = value.Items[i].bought;
                                Items[i]._lock = value.Items[i]._lock;
                            }
                        }
                    }
                }

                /// <summary>
                /// Engine upgrades: fixes the analytics kind and the PlayerPrefs key prefix.
                /// </summary>
                [Serializable]
                public class UpgradeEngineClass : UpgradeCategoryClass<UpgradeClass>
                {
                    public override UpgradeType type { get { return UpgradeType.Engine; } }
                    protected override string KEY
                    {
                        get { return "_Upgrade_Engine"; }
                    }
                }

                /// <summary>
                /// ECU upgrades, with their own kind and key prefix.
                /// </summary>
                [Serializable]
                public class UpgradeECUClass : UpgradeCategoryClass<UpgradeClass>
                {
                    public override UpgradeType type { get { return UpgradeType.ECU; } }
                    protected override string KEY
                    {
                        get { return "_Upgrade_ECU"; }
                    }
                }

                /// <summary>
                /// Brake disk upgrades, with their own kind and key prefix.
                /// </summary>
                [Serializable]
                public class UpgradeBrakeDiskClass : UpgradeCategoryClass<UpgradeClass>
                {
                    public override UpgradeType type { get { return UpgradeType.BrakeDisk; } }
                    protected override string KEY
                    {
                        get { return "_Upgrade_BrakeDisk"; }
                    }
                }

                /// <summary>
                /// Turbocharger upgrades, with their own kind and key prefix.
                /// </summary>
                [Serializable]
                public class UpgradeTurboChargeClass : UpgradeCategoryClass<UpgradeClass>
                {
                    public override UpgradeType type { get { return UpgradeType.TurboCharge; } }
                    protected override string KEY
                    {
                        get { return "_Upgrade_TurboCharge"; }
                    }
                }

                [Serializable]
                public partial class UpgradeGearBoxClass : UpgradeCategoryClass<UpgradeClass>
                {
                    /// <summary>
                    /// Gearbox kind. Analytics maps it to the Upgrade group and the GearBox ID.
                    /// </summary>
                    public override UpgradeType type { get { return UpgradeType.GearBox; } }
                }


                /// <summary>
                /// Sets every upgrade and customize category's preview back to its committed
                /// selection, so that previews left from earlier browsing are not shown.
                /// </summary>
                public void Init()
                {
                    EngineUpgrade.ResetPreviewIndex();
                    ECUUpgrade.ResetPreviewIndex();
                    TurboChargeUpgrade.ResetPreviewIndex();
                    BrakeDiskUpgrade.ResetPreviewIndex();
                    GearBoxUpgrade.ResetPreviewIndex();
                    NitroUpgrade.ResetPreviewIndex();
                    TireUpgrade.ResetPreviewIndex();
                    FrontShieldUpgrade.ResetPreviewIndex();
                    SideShieldUpgrade.ResetPreviewIndex();
                    BackShieldUpgrade.ResetPreviewIndex();
                    BulletProofGlassUpgrade.ResetPreviewIndex();
                    PowerCageUpgrade.ResetPreviewIndex();

                    // Cosmetic categories are reset the same way as the upgrade categories above.
                    BodyColorCustomize.ResetPreviewIndex();
                    RingCustomize.ResetPreviewIndex();
                    RingColorCustomize.ResetPreviewIndex();
                    ShieldColorCustomize.ResetPreviewIndex();
                    SirenColorCustomize.ResetPreviewIndex();
                    SpoilerCustomize.ResetPreviewIndex();
                    CarHeightCustomize.ResetPreviewIndex();
                    ExhaustCustomize.ResetPreviewIndex();
                    MirrorWindowCustomize.ResetPreviewIndex();
                    SirenCustomize.ResetPreviewIndex();
                    HornCustomize.ResetPreviewIndex();
                }
            }
        }
    }
}
#pragma warning restore CS0618
