/*
 * Holds the data types behind vehicle upgrades, vehicle cosmetics and guns, nested inside the
 * partial DatabaseManager. Each upgrade or customize category subclass fixes only its enum type
 * and its KEY string, and the generic base class it derives from supplies the rest. The tire
 * category also turns the chosen or previewed item into scale and offset values for the wheel
 * meshes. JsonClass describes the saved shape of every vehicle's purchase, repair and per-category
 * selection state. GunsDataClass keeps the gun list and the selected index in PlayerPrefs,
 * re-applies stored cheat flags on Load, and spends coins or gems through
 * DatabaseManager.Instance.CurrencyData before saving.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PolicePatrol2.Core.Managers;
using Random = UnityEngine.Random;
using static PolicePatrol2.Core.Managers.AnalyticsManager;

namespace PolicePatrol2 {
    public partial class DatabaseManager : MonoBehaviour {

        #region plus
        public partial class VehiclesDataClass : DBItem {

            public partial class VehicleDataClass : DBItem {


                /// <summary>
                /// One value per cosmetic category; each Customize*Class below returns exactly one
                /// of these from its type override, and each of the eleven has a matching
                /// *Customize field in JsonClass.VehicleClass.
                /// </summary>
                public enum ItemType {
                    BodyColor, Ring, RingColor, Spoiler, CarHeight, Exhaust, MirrorWindow, Siren, SirenColor, ShieldColor, Horn
                }

                /// <summary>
                /// Names the slot being previewed and mixes upgrade slots (Engine to PowerCage)
                /// with cosmetic ones (Spoiler, CarHeight, Exhaust); None marks that no slot is in
                /// preview.
                /// </summary>
                public enum PreviewItemEnum {
                    Engine, ECU, TurboCharge, BrakeDisk, GearBox, Nitro, Tire, FrontShield, SideShield, BackShield, BulletProofGlass, PowerCage, Spoiler, CarHeight, Exhaust, None
                }

                #region upgrade
                #region UpgradeGearBoxClass
                public partial class UpgradeGearBoxClass : UpgradeCategoryClass<UpgradeClass> {
                    /// <summary>
                    /// KEY strings are distinct across all categories in this file, so two
                    /// categories never share the same identifier in their base class.
                    /// </summary>
                    protected override string KEY { get { return "_Upgrade_GearBox"; } }
                }
                #endregion

                #region UpgradeNitroClass
                [System.Serializable]
                public class UpgradeNitroClass : UpgradeCategoryClass<UpgradeClass> {
                    /// <summary>
                    /// Each upgrade category binds itself to one UpgradeType here; the base class
                    /// is generic over the item type, so this override is what tells categories
                    /// apart at runtime.
                    /// </summary>
                    public override UpgradeType type { get { return UpgradeType.Nitro; } }
                    protected override string KEY { get { return "_Upgrade_Nitro"; } }
                }
                #endregion

                #region UpgradeShieldFrontClass
                [System.Serializable]
                public class UpgradeShieldFrontClass : UpgradeCategoryClass<UpgradeClass> {
                    /// <summary>
                    /// The enum names these Guard while the class name and KEY say Shield; a search
                    /// for one spelling will miss the other.
                    /// </summary>
                    public override UpgradeType type { get { return UpgradeType.FrontGuard; } }
                    protected override string KEY { get { return "_Upgrade_ShieldFront"; } }
                }
                #endregion

                #region UpgradeShieldsideClass
                [System.Serializable]
                public class UpgradeShieldSideClass : UpgradeCategoryClass<UpgradeClass> {
                    public override UpgradeType type { get { return UpgradeType.SideGuard; } }
                    protected override string KEY { get { return "_Upgrade_ShieldSide"; } }
                }
                #endregion

                #region UpgradeShieldBackclass
                [System.Serializable]
                public class UpgradeShieldBackClass : UpgradeCategoryClass<UpgradeClass> {
                    public override UpgradeType type { get { return UpgradeType.BackGuard; } }
                    protected override string KEY { get { return "_Upgrade_ShieldBack"; } }
                }
                #endregion

                #region UpgradeBulletProofGlassClass
                [System.Serializable]
                public class UpgradeBulletProofGlassClass : UpgradeCategoryClass<UpgradeClass> {
                    public override UpgradeType type { get { return UpgradeType.BulletProofGlass; } }
                    protected override string KEY { get { return "_Upgrade_BulletProofGlass"; } }
                }

                #endregion

                #region UpgradePowercageClass
                [System.Serializable]
                public class UpgradePowerCageClass : UpgradeCategoryClass<UpgradeClass> {
                    public override UpgradeType type { get { return UpgradeType.PowerCage; } }
                    protected override string KEY { get { return "_Upgrade_PowerCage"; } }
                }
                #endregion
                #endregion


                #region upgradeTire
                /// <summary>
                /// Tire items carry a ring size and a tire thickness on top of the normal upgrade
                /// data, and the getters below turn the selected or previewed item into transform
                /// values using the tuning fields on DatabaseManager.Instance.VehiclesData.
                /// </summary>
                [System.Serializable]
                public class UpgradeTireClass : UpgradeCategoryClass<UpgradeTireClass.CustomUpgradeClass> {


                    /// <summary>
                    /// Item type used by this category, so GetUpgradeSelected and
                    /// GetUpgradePreviewSelected return this class and expose the two tire fields
                    /// directly.
                    /// </summary>
                    [System.Serializable]
                    public class CustomUpgradeClass : UpgradeClass {
                        /// <summary>
                        /// Adds inspector spacing above the tire-specific fields.
                        /// </summary>
                        [Space(5)]
                        public RingSizeEnum ringSizeTire;
                        public TireTicknessEnum ticknessTire;
                    }


                    /// <summary>
                    /// Chooses among the three ring scales ringScaleSmall, ringScaleMedium and
                    /// ringScaleLarge.
                    /// </summary>
                    public enum RingSizeEnum {
                        Small, Medium, Large
                    }

                    /// <summary>
                    /// Width picks the widened tire: an X offset for the ring and an X scale for
                    /// the tire; Normal leaves both unchanged.
                    /// </summary>
                    public enum TireTicknessEnum {
                        Normal, Width
                    }


                    /// <summary>
                    /// This category reports UpgradeType.Tier and uses the KEY "_Upgrade_Tier",
                    /// spelled Tier, not Tire.
                    /// </summary>
                    public override UpgradeType type { get { return UpgradeType.Tier; } }
                    protected override string KEY { get { return "_Upgrade_Tier"; } }


                    /// <summary>
                    /// Uniform scale for the applied rim. For example, Medium with ringScaleMedium
                    /// = 1.2 gives (1.2, 1.2, 1.2). The return after the switch is reached only for
                    /// a value outside the three named sizes, such as a cast integer, and falls
                    /// back to the Small scale.
                    /// </summary>
                    public Vector3 GetRingScale {
                        get {
                            switch (GetUpgradeSelected.ringSizeTire) {
                                case RingSizeEnum.Small:
                                    return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleSmall;
                                case RingSizeEnum.Medium:
                                    return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleMedium;
                                case RingSizeEnum.Large:
                                    return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleLarge;
                            }
                            return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleSmall;
                        }
                    }

                    /// <summary>
                    /// Rim shift for the applied tire: zero for Normal, and (ringOffetTickness, 0,
                    /// 0) for Width, so the rim moves along X to sit inside the wider tire.
                    /// Out-of-range values give zero.
                    /// </summary>
                    public Vector3 GetRingOffset {
                        get {
                            switch (GetUpgradeSelected.ticknessTire) {
                                case TireTicknessEnum.Normal:
                                    return Vector3.zero;
                                case TireTicknessEnum.Width:
                                    return Vector3.right * DatabaseManager.Instance.VehiclesData.ringOffetTickness;
                            }
                            return Vector3.zero;
                        }
                    }

                    /// <summary>
                    /// Same mapping as GetRingScale but read from the previewed item, so the shop
                    /// view can show a rim size other than the one currently applied.
                    /// </summary>
                    public Vector3 GetPreviewRingScale {
                        get {
                            switch (GetUpgradePreviewSelected.ringSizeTire) {
                                case RingSizeEnum.Small:
                                    return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleSmall;
                                case RingSizeEnum.Medium:
                                    return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleMedium;
                                case RingSizeEnum.Large:
                                    return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleLarge;
                            }
                            return Vector3.one * DatabaseManager.Instance.VehiclesData.ringScaleSmall;
                        }
                    }

                    /// <summary>
                    /// Preview twin of GetRingOffset, reading the previewed item's thickness
                    /// instead of the selected one.
                    /// </summary>
                    public Vector3 GetPreviewRingOffset {
                        get {
                            switch (GetUpgradePreviewSelected.ticknessTire) {
                                case TireTicknessEnum.Normal:
                                    return Vector3.zero;
                                case TireTicknessEnum.Width:
                                    return Vector3.right * DatabaseManager.Instance.VehiclesData.ringOffetTickness;
                            }
                            return Vector3.zero;
                        }
                    }

                    /// <summary>
                    /// X-axis multiplier for the applied tire mesh: 1 leaves it unscaled, and Width
                    /// returns tireScaleTickness. It is used together with GetRingOffset so that a
                    /// wider tire and its shifted rim stay matched.
                    /// </summary>
                    public float GetTireScaleX {
                        get {
                            switch (GetUpgradeSelected.ticknessTire) {
                                case TireTicknessEnum.Normal:
                                    return 1;
                                case TireTicknessEnum.Width:
                                    return DatabaseManager.Instance.VehiclesData.tireScaleTickness;
                            }
                            return 1;
                        }
                    }

                    /// <summary>
                    /// Preview twin of GetTireScaleX; keep the two switches in step if a thickness
                    /// value is added.
                    /// </summary>
                    public float GetPreviewTireScaleX {
                        get {
                            switch (GetUpgradePreviewSelected.ticknessTire) {
                                case TireTicknessEnum.Normal:
                                    return 1;
                                case TireTicknessEnum.Width:
                                    return DatabaseManager.Instance.VehiclesData.tireScaleTickness;
                            }
                            return 1;
                        }
                    }
                }
                #endregion

                #region customize

                #region CustomizeBodyColorClass
                /// <summary>
                /// Body paint category; all behaviour beyond its type and KEY comes from
                /// CustomizeCategoryClass.
                /// </summary>
                [System.Serializable]
                public class CustomizeBodyColorClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.BodyColor; } }
                    public override string KEY { get { return "_Customize_BodyColor"; } }
                }
                #endregion

                #region CustomizeRingClass
                [System.Serializable]
                public class CustomizeRingClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.Ring; } }
                    public override string KEY { get { return "_Customize_Ring"; } }
                }
                #endregion

                #region CustomizeRingColorClass
                /// <summary>
                /// Besides its type and KEY, this category stores two serialized wheel offset
                /// vectors that are set in the inspector; nothing in this file reads them.
                /// </summary>
                [Serializable]
                public class CustomizeRingColorClass : CustomizeCategoryClass<CustomizeItemClass> {
                    /// <summary>
                    /// Offset kept for the front wheels, serialized with the category.
                    /// </summary>
                    public Vector3 frontWheelOffset;
                    public Vector3 backWheelOffset;
                    public override ItemType type { get { return ItemType.RingColor; } }
                    public override string KEY { get { return "_Customize_RingColor"; } }
                }

                #endregion

                #region CustomizeShieldColorClass
                /// <summary>
                /// Colour category for the shields; its selection is stored in ShieldColorCustomize
                /// in the JSON shape.
                /// </summary>
                [System.Serializable]
                public class CustomizeShieldColorClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.ShieldColor; } }
                    public override string KEY { get { return "_Customize_ShieldColor"; } }
                }
                #endregion

                #region CustomizeSirenColorClass
                /// <summary>
                /// Colour category for the siren, separate from CustomizeSirenClass, which picks
                /// the siren item itself.
                /// </summary>
                [System.Serializable]
                public class CustomizeSirenColorClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.SirenColor; } }
                    public override string KEY { get { return "_Customize_SirenColor"; } }
                }
                #endregion

                #region CustomizeSpoilerClass
                [System.Serializable]
                public class CustomizeSpoilerClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.Spoiler; } }
                    public override string KEY { get { return "_Customize_Spoiler"; } }
                }
                #endregion

                #region CustomizeCarHeightClass
                /// <summary>
                /// Each item index in this category stands for one suspension height step, and the
                /// two getters below compute the body offset from that index.
                /// </summary>
                [System.Serializable]
                public class CustomizeCarHeightClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.CarHeight; } }
                    public override string KEY { get { return "_Customize_CarHeight"; } }

                    /// <summary>
                    /// The body offset rises linearly by 0.025 per item index above
                    /// minimumBodyCarHeight. For example, a minimum of 0.1 with indexSelected = 3
                    /// gives 0.1 + 0.075 = 0.175, and index 0 gives exactly the minimum.
                    /// </summary>
                    public float GetHeightOffsetBody {
                        get {
                            return minimumBodyCarHeight + indexSelected * 0.025f;
                        }
                    }

                    /// <summary>
                    /// Same formula applied to indexPreviewSelected, so the previewed height can
                    /// differ from the applied one until the selection changes.
                    /// </summary>
                    public float GetHeightOffsetBodyPreview {
                        get {
                            return minimumBodyCarHeight + indexPreviewSelected * 0.025f;
                        }
                    }
                }
                #endregion

                #region CustomizeExhaustClass
                [System.Serializable]
                public class CustomizeExhaustClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.Exhaust; } }
                    public override string KEY { get { return "_Customize_Exhaust"; } }
                }
                #endregion

                #region CustomizeMirrorWindowClass
                /// <summary>
                /// Window category; its selection is stored in MirrorWindowCustomize.
                /// </summary>
                [System.Serializable]
                public class CustomizeMirrorWindowClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.MirrorWindow; } }
                    public override string KEY { get { return "_Customize_MirrorWindow"; } }
                }
                #endregion

                #region CustomizeSirenClass
                [System.Serializable]
                public class CustomizeSirenClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.Siren; } }
                    public override string KEY { get { return "_Customize_Siren"; } }
                }
                #endregion

                #region CustomizeHornClass

                /// <summary>
                /// Horn category, the last ItemType value; its selection is stored in
                /// HornCustomize.
                /// </summary>
                [Serializable]
                public class CustomizeHornClass : CustomizeCategoryClass<CustomizeItemClass> {
                    public override ItemType type { get { return ItemType.Horn; } }
                    public override string KEY { get { return "_Customize_Horn"; } }
                }
                #endregion

                #endregion

                #region value
                /// <summary>
                /// A sealed pair of an integer stat value and its price.
                /// </summary>
                [System.Serializable]
                public sealed class UpgradeValueClass {
                    public int value;
                    public int price;
                }
                #endregion
            }

            #region JsonClass
            /// <summary>
            /// Serializable snapshot of every vehicle's stored state plus the global flags;
            /// Vehicles is indexed like the vehicle list, and indexSelected is the chosen vehicle.
            /// </summary>
            [System.Serializable]
            public class JsonClass {

                [System.Serializable]
                public class VehicleClass {
                    [System.Serializable]
                    public class UpgradeDataClass {


                        /// <summary>
                        /// Per-item state inside a category: whether the item has been bought, and
                        /// _lock as a separate lock flag.
                        /// </summary>
                        [System.Serializable]
                        public class ItemClass {
                            public bool bought;
                            public bool _lock;
                        }

                        /// <summary>
                        /// Index of the chosen item within Items for this category.
                        /// </summary>
                        public int indexSelected;
                        public ItemClass[] Items;
                    }


                    /// <summary>
                    /// Whether this vehicle itself has been bought.
                    /// </summary>
                    public bool bought;

                    /// <summary>
                    /// Health and repair state travel together: the current health, whether the
                    /// vehicle may be driven once fully repaired, and when repairing started.
                    /// </summary>
                    public int curHealth;
                    public bool CanPlayAfterFullRepair;
                    public DateTime startRepairingTime;

                    #region Upgrades
                    /// <summary>
                    /// One UpgradeDataClass for each upgrade category defined above, from Engine to
                    /// PowerCage, all sharing the same indexSelected/Items shape.
                    /// </summary>
                    public UpgradeDataClass EngineUpgrade;
                    public UpgradeDataClass ECUUpgrade;
                    public UpgradeDataClass TurboChargeUpgrade;
                    public UpgradeDataClass BrakeDiskUpgrade;
                    public UpgradeDataClass GearBoxUpgrade;
                    public UpgradeDataClass NitroUpgrade;
                    public UpgradeDataClass TireUpgrade;
                    public UpgradeDataClass FrontShieldUpgrade;
                    public UpgradeDataClass SideShieldUpgrade;
                    public UpgradeDataClass BackShieldUpgrade;
                    public UpgradeDataClass BulletProofGlassUpgrade;
                    public UpgradeDataClass PowerCageUpgrade;

                    #endregion

                    #region Customize

                    /// <summary>
                    /// Cosmetic selections use the same UpgradeDataClass shape as the upgrades, one
                    /// field per ItemType value.
                    /// </summary>
                    public UpgradeDataClass BodyColorCustomize;
                    public UpgradeDataClass RingCustomize;
                    public UpgradeDataClass RingColorCustomize;
                    public UpgradeDataClass ShieldColorCustomize;
                    public UpgradeDataClass SirenColorCustomize;
                    public UpgradeDataClass SpoilerCustomize;
                    public UpgradeDataClass CarHeightCustomize;
                    public UpgradeDataClass ExhaustCustomize;
                    public UpgradeDataClass MirrorWindowCustomize;
                    public UpgradeDataClass SirenCustomize;
                    public UpgradeDataClass HornCustomize;
                    #endregion

                }


                /// <summary>
                /// Account-wide switches stored next to the per-vehicle array, for owning every
                /// vehicle, every upgrade, every customize item or every shield, and alwaysRepair.
                /// </summary>
                public bool boughtAllVehicles;
                public bool boughtAllUpgradesVehicles;
                public bool boughtAllCustomizeVehicles;
                public bool boughtAllShieldsVehicles;
                public bool alwaysRepair;
                public int indexSelected;
                public VehicleClass[] Vehicles;
            }

            public enum Class {
                S, A, P, T, L
            }
            #endregion
        }

        /// <summary>
        /// Stores only an index; both properties resolve it through InstanceEditor.VehiclesData on
        /// every access, so the index must stay within the VehiclesName and Vehicles arrays or the
        /// lookup throws.
        /// </summary>
        [System.Serializable]
        public class VehicleSelectorClass {
            public int index;

            public string Name {
                get {
                    return InstanceEditor.VehiclesData.VehiclesName[index];
                }
            }


            public VehiclesDataClass.VehicleDataClass Vehicle {
                get {
                    return InstanceEditor.VehiclesData.Vehicles[index];
                }
            }
        }
        #endregion


        [System.Serializable]
        public partial class GunsDataClass : DBItem {


            /// <summary>
            /// Only Load, Purchase and Select change this index; other code can read it but not set
            /// it.
            /// </summary>
            public int indexSelected { get; private set; }
            /// <summary>
            /// PlayerPrefs key for the selected gun index; Load reads it, Save writes it and
            /// DeleteData removes it.
            /// </summary>
            const string IndexSelectedKEY = "GunSelected";
            const string GunAddress = "Guns/";
            public GunDataClass[] Guns;

            /// <summary>
            /// Returns the selected gun straight from the array, so indexSelected must be a valid
            /// index into Guns.
            /// </summary>
            public GunDataClass Now {
                get {
                    return Guns[indexSelected];
                }
            }

            #region min
            public float MinFireRange {
                get { return minFireRange; }
            }
            #endregion

            #region max
            /// <summary>
            /// Upper bounds for the gun stats, set in the inspector and grouped under a Separator
            /// header.
            /// </summary>
            [Separator("Max Values")]
            public float maxPower;
            public float maxRate;
            public float maxReload;
            public float maxRange;
            public int maxClipsize;
            #endregion

            #region  Layerlist
            /// <summary>
            /// Keeps the selector entries whose gun is visible, in input order and with duplicates
            /// kept. For example, indices [2, 0, 5] with gun 0 hidden give [2, 5], and an empty
            /// input gives an empty array.
            /// </summary>
            public int[] GetVisibleGuns(GunSelectorClass[] indexList) {
                List<int> gunList = new List<int>();

                for (int i = 0; i < indexList.Length; i++) {
                    if (Guns[indexList[i].index].visible) {
                        gunList.Add(indexList[i].index);
                    }
                }

                return gunList.ToArray();
            }

            /// <summary>
            /// Indices of all visible guns in ascending order; a new array is built on every read.
            /// </summary>
            public int[] GetAllVisibleGuns {
                get {
                    List<int> gunList = new List<int>();

                    for (int i = 0; i < Guns.Length; i++) {
                        if (Guns[i].visible) {
                            gunList.Add(i);
                        }
                    }

                    return gunList.ToArray();
                }
            }
            #endregion

            #region json
            /// <summary>
            /// Marker for a one-time wipe: on the first Load where this key is absent, DeleteData
            /// runs, then the marker is set so later loads skip the wipe.
            /// </summary>
            const string clearData = "Gun_BUG_DB_CLEAR";
            /// <summary>
            /// Cached cheat flags; they are set both from PlayerPrefs presence in Load and by the
            /// Apply methods.
            /// </summary>
            private bool BoughtAllGuns;
            const string BoughtAllGunsKEY = "BoughtAllGuns";
            private bool BoughtAllUpgrades;
            const string BoughtAllUpgradesKEY = "BoughtAllUpgradesOfGun";

            public const string JsonKEY = "DB_Guns";

            /// <summary>
            /// The order matters: the wipe runs before each gun loads, each gun loads before the
            /// cheat flags are applied (so the cheats override the stored bought and level state),
            /// and an absent selected index reads as 0.
            /// </summary>
            public void Load() {

                if (!PlayerPrefs.HasKey(clearData)) {
                    DeleteData();
                    PlayerPrefs.SetInt(clearData, 1);
                }

                for (int i = 0; i < Guns.Length; i++) {
                    Guns[i].Load();
                }

                indexSelected = PlayerPrefs.GetInt(IndexSelectedKEY);

                // The assignment inside the condition stores the flag and tests it in one step;
                // only the key's presence is checked, not its value.
                if (BoughtAllGuns = PlayerPrefs.HasKey(BoughtAllGunsKEY)) {
                    ApplyBoughtAllGuns();
                }

                if (BoughtAllUpgrades = PlayerPrefs.HasKey(BoughtAllUpgradesKEY)) {
                    ApplyBoughtAllUpgrade();
                }

            }

            /// <summary>
            /// Writes each gun and then the selected index; the cheat flags are not written here
            /// because the Apply methods already store them.
            /// </summary>
            public void Save() {
                for (int i = 0; i < Guns.Length; i++) {
                    Guns[i].Save();
                }

                PlayerPrefs.SetInt(IndexSelectedKEY, indexSelected);
            }

            /// <summary>
            /// Removes the selected index and each gun's own keys; the cheat keys are not deleted,
            /// so granted cheats survive the one-time wipe.
            /// </summary>
            private void DeleteData() {
                PlayerPrefs.DeleteKey(IndexSelectedKEY);
                for (int i = 0; i < Guns.Length; i++) {
                    Guns[i].DelateKEYS();
                }
            }
            #endregion

            #region  performed
            /// <summary>
            /// An owned gun is simply selected, returning true without spending or saving. With too
            /// few coins, the method returns false and changes nothing. Otherwise it deducts the
            /// price, for example 500 from 700 coins leaving 200, marks the gun bought, selects it
            /// and saves the whole database.
            /// </summary>
            public bool Purchase(int index) {
                if (Guns[index].bought) {
                    indexSelected = index;
                    return true;
                }

                if (DatabaseManager.Instance.CurrencyData.Coin < Guns[index].price) {
                    return false;
                }

                // The price is passed as a negative amount to AddCoin, together with the gun
                // category and this gun's analytics ID.
                DatabaseManager.Instance.CurrencyData.AddCoin(-Guns[index].price, ResourceItems.Gun, GetAnalyticsGunID(index));
                Guns[index].bought = true;
                indexSelected = index;
                DatabaseManager.Instance.Save();
                return true;
            }


            /// <summary>
            /// Maps gun indices 0 to 7 onto Gun_1 to Gun_8 for analytics; any other index reports
            /// ResourceID.Test.
            /// </summary>
            private ResourceID GetAnalyticsGunID(int index)
            {
                switch (index)
                {
                    case 0:
                        return ResourceID.Gun_1;
                    case 1:
                        return ResourceID.Gun_2;
                    case 2:
                        return ResourceID.Gun_3;
                    case 3:
                        return ResourceID.Gun_4;
                    case 4:
                        return ResourceID.Gun_5;
                    case 5:
                        return ResourceID.Gun_6;
                    case 6:
                        return ResourceID.Gun_7;
                    case 7:
                        return ResourceID.Gun_8;
                    default:
                        return ResourceID.Test;
                }
            }

            /// <summary>
            /// Selects the index without checking ownership, then saves the guns and the currency
            /// data.
            /// </summary>
            public void Select(int index) {
                indexSelected = index;
                Save();
                DatabaseManager.Instance.CurrencyData.Save();
            }

            /// <summary>
            /// Returns false when gems are short of gemNeeded. Otherwise it spends them, sets
            /// unlockedLevel, and saves only that gun instead of the whole database.
            /// </summary>
            public bool UnlockLevelNeeded(int index) {
                if (DatabaseManager.Instance.CurrencyData.Gem < Guns[index].gemNeeded) {
                    return false;
                }
                DatabaseManager.Instance.CurrencyData.AddGem(-Guns[index].gemNeeded, ResourceItems.Gun, ResourceID.UnlockGun);
                Guns[index].unlockedLevel = true;
                Guns[index].Save();
                return true;
            }
            #endregion

            public void Init() {

            }

            /// <summary>
            /// Builds a fresh name array in Guns order on every read.
            /// </summary>
            public string[] GunsName {
                get {
                    string[] names = new string[Guns.Length];
                    for (int i = 0; i < Guns.Length; i++) {
                        names[i] = Guns[i].name;
                    }
                    return names;
                }
            }


            #region cheat
            /// <summary>
            /// Stores the flag and marks every gun bought in memory only; because Load calls this
            /// again whenever the key exists, the ownership returns on every start even without a
            /// per-gun save.
            /// </summary>
            public void ApplyBoughtAllGuns() {
                PlayerPrefsHelper.SetBool(BoughtAllGunsKEY, BoughtAllGuns = true);
                for (int i = 0; i < Guns.Length; i++) {
                    Guns[i].bought = true;
                }
            }

            /// <summary>
            /// Moves all five stat tracks of every gun to their last level; like
            /// ApplyBoughtAllGuns, Load re-applies it on every start while the key exists.
            /// </summary>
            public void ApplyBoughtAllUpgrade() {
                PlayerPrefsHelper.SetBool(BoughtAllUpgradesKEY, BoughtAllUpgrades = true);
                for (int i = 0; i < Guns.Length; i++) {
                    Guns[i].Power.SetToLast();
                    Guns[i].Rate.SetToLast();
                    Guns[i].ReloadTime.SetToLast();
                    Guns[i].Range.SetToLast();
                    Guns[i].Clipsize.SetToLast();
                }
            }
            #endregion
        }

    }
}
