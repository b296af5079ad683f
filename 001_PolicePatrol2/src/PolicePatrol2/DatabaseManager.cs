/*
 * Two nested parts of DatabaseManager keep player progress and store it through Unity PlayerPrefs
 * and ObscuredPrefs. CurrencyDataClass holds the mechanic, coin, gem and XP balances. Load reads
 * each one from a plain key and then from an obscured key, and the obscured value wins when it
 * exists; Save writes back only the obscured copies and some plain settings. Json and GetData pack
 * the same balances into one JSON record keyed by JsonKEY. VehiclesDataClass holds the vehicle
 * array and a cached copy sorted by order, which most index-taking members use. It stores the
 * selected index and the "bought all" flags, and Load applies those flags again on every launch.
 * Vehicle purchases and unlocks pay through CurrencyData's AddCoin and AddGem.
 */
using System.Collections.Generic;
using UnityEngine;
using PolicePatrol2.Core.Server;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Text;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;
using PolicePatrol2;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {

        public partial class CurrencyDataClass : DBItem
        {
            public enum CurrencyTypeEnum { Coin, Gem }

            /// <summary>
            /// Starting coin balance. initData uses it directly, Load uses it as the plain default,
            /// and Purchase compares the balance after payment against it.
            /// </summary>
            public int coinBase = 200;
            /// <summary>
            /// Starting gem balance, set in the Inspector. It seeds gemSecure in initData and is
            /// the default plain gem value in Load.
            /// </summary>
            [SerializeField]
            private int gemBase = 200;
            [SerializeField]
            private int minutesToGem = 10;
            [SerializeField]
            private int gemToCoins = 500000;

            /// <summary>
            /// Saved as 1 or -1 under DYNAMICWEATHERKEY. Load treats any stored value other than 1
            /// as off, and a missing key as on.
            /// </summary>
            private bool dynamicWeather = true;

            /// <summary>
            /// Stored the same way as dynamicWeather under HUDFXKEY, with on as the default.
            /// </summary>
            private bool showHudFX = true;

            /// <summary>
            /// Kept in plain PlayerPrefs rather than ObscuredPrefs. Load passes the field by ref to
            /// PlayerPrefsHelper, and Save writes it with PlayerPrefs.SetInt.
            /// </summary>
            public int bramelixXP = 10;

            /// <summary>
            /// Starting mechanic count, used by initData and as the plain default in Load.
            /// </summary>
            [SerializeField]
            private int mechanicBase = 10;

            /// <summary>
            /// Adds a signed amount to the mechanic balance. A positive value is reported as an
            /// analytics source; zero or a negative value is reported as a sink with the amount
            /// negated, so zero takes the sink branch. The balance is then bounded, a sound plays,
            /// the header refreshes and every currency is saved. Example: balance 3 and value -5
            /// report a sink of 5, give -2, and the balance is clamped to 0.
            /// </summary>
            public void AddMechanic(int value,AnalyticsManager.ResourceItems ResourceType = AnalyticsManager.ResourceItems.Test, AnalyticsManager.ResourceID ResourceID = AnalyticsManager.ResourceID.Test)
            {
                if (value > 0)
                {
                    AnalyticsManager.Instance.ResourceMechanicSource(value, ResourceType, ResourceID);
                }
                else
                {
                    AnalyticsManager.Instance.ResourceMechanicSink(-value, ResourceType, ResourceID);
                }
                mechanicSecure += value;

                // A total above EXTgeALI quits the application and returns before the sound, the
                // refresh and Save, so the raised balance is never written.
                if (mechanicSecure > EXTgeALI)
                {
                    Application.Quit();
                    return;
                }

                // The balance never stays negative; an overdraw floors at 0 rather than failing.
                if (mechanicSecure < 0)
                    mechanicSecure = 0;

                // The sound follows the sign of the request, not the real change, so a clamped
                // overdraw still plays the spend sound.
                if (value > 0)
                {
                    AudioManager.Instance.SFX.PlayEarnMechanic();
                }
                else
                {
                    AudioManager.Instance.SFX.PlaySpendMechanic();
                }

                // The header is refreshed from the saved currencies.
                BaseController.Instance.UpdateData();

                // Save writes coins, gems, XP and settings as well as mechanics, so any pending
                // change to those is stored too.
                Save();
            }

            /// <summary>
            /// Overwrites the mechanic balance and saves it, but only when fake is true. A call
            /// with the default false changes nothing. A negative value is stored as 1.
            /// </summary>
            public void SetMechanic(int value, bool fake = false)
            {

                if (!fake)
                    return;

                mechanicSecure = value;

                if (mechanicSecure < 0)
                    mechanicSecure = 1;

                if(fake)
                {
                    Save();

                }

            }

            /// <summary>
            /// Resets the three obscured balances to their bases in memory only. XP is left as is,
            /// and nothing is written until Save runs.
            /// </summary>
            public void initData()
            {

                coinSecure = (ObscuredInt)coinBase;
                gemSecure = (ObscuredInt)gemBase;
                mechanicSecure = mechanicBase;
            }


            /// <summary>
            /// Each currency uses the same pattern. The plain value is read with its base as
            /// default, then the obscured value with -1 as the marker for "absent". When the marker
            /// comes back, the plain value is copied into memory and written to ObscuredPrefs, so a
            /// player with only plain keys is moved across once. A stored obscured value of -1 is
            /// handled the same as a missing one.
            /// </summary>
            public void Load()
            {
                coin = PlayerPrefsHelper.GetInt(CoinKEY, coinBase);
                coinSecure = ObscuredPrefs.GetInt(CoinSecureKEY, -1);
                if (coinSecure == -1)
                {
                    coinSecure = coin;
                    ObscuredPrefs.SetInt(CoinSecureKEY, coinSecure);
                }

                gem = PlayerPrefsHelper.GetInt(GemKEY, gemBase);
                gemSecure = ObscuredPrefs.GetInt(GemSecuredKEY, -1);
                if (gemSecure == -1)
                {
                    gemSecure = gem;
                    ObscuredPrefs.SetInt(GemSecuredKEY, gemSecure);
                }

                // Mechanics use the same literal key in PlayerPrefs and in ObscuredPrefs; the two
                // stores keep separate entries.
                mechanic = PlayerPrefsHelper.GetInt("Mechanic", mechanicBase);
                mechanicSecure = ObscuredPrefs.GetInt("Mechanic", -1);
                if (mechanicSecure == -1)
                {
                    mechanicSecure = mechanic;
                    ObscuredPrefs.SetInt("Mechanic", mechanicSecure);
                }

                xp = PlayerPrefsHelper.GetInt("XP", 0);
                xpSecure = ObscuredPrefs.GetInt("XP", -1);
               // XP is copied only when the obscured value is negative and the plain value is
               // below MAX_XP. If the plain value is MAX_XP or more, nothing is copied and
               // xpSecure keeps what was read, which is -1 when the key is absent.
               if (xpSecure<0 && xp<MAX_XP)
                {
                    xpSecure = xp;
                    ObscuredPrefs.SetInt("XP", xpSecure);
                }

                // Snapshot of the loaded XP. The Json getter falls back to it when CheckSafeXP
                // rejects the current value.
                precheck = xpSecure;

              

                PlayerPrefsHelper.GetInt(BramelixXPKEY, ref bramelixXP);


                // Both settings default to on (1) when their keys are missing.
                dynamicWeather = PlayerPrefs.GetInt(DYNAMICWEATHERKEY, 1) == 1;
                showHudFX = PlayerPrefs.GetInt(HUDFXKEY, 1) == 1;

            }

            /// <summary>
            /// Writes the obscured copies of coins, gems and mechanics. The plain currency keys are
            /// not written here, so they only matter the first time Load moves them across.
            /// </summary>
            public void Save()
            {
                ObscuredPrefs.SetInt(CoinSecureKEY, coinSecure);
                ObscuredPrefs.SetInt(GemSecuredKEY, gemSecure);
                ObscuredPrefs.SetInt("Mechanic", mechanicSecure);
                // XP in memory never drops below the stored obscured XP. Example: stored 500 and
                // memory 300 make xpSecure 500 before the write below.
                if (xpSecure< ObscuredPrefs.GetInt("XP"))
                {
                    xpSecure = ObscuredPrefs.GetInt("XP");
                }
               

                // XP is written only if CheckSafeXP accepts it; otherwise the stored value is left
                // untouched.
                if (CheckSafeXP(xpSecure))
                    ObscuredPrefs.SetInt("XP", xpSecure);
                // These values go to plain PlayerPrefs, unlike the currency balances above.
                PlayerPrefs.SetInt(BramelixXPKEY, bramelixXP);
                PlayerPrefs.SetInt(FreeRideCoinKey, freerideCoin);
                PlayerPrefs.SetInt(FreeRideGemKey, freerideGem);


                // Off is stored as -1, not 0, which matches the "== 1" test in Load.
                PlayerPrefs.SetInt(DYNAMICWEATHERKEY, dynamicWeather ? 1 : -1);
                PlayerPrefs.SetInt(HUDFXKEY, showHudFX ? 1 : -1);
                // On the first save, records the install time through ProfileData when its key is
                // not stored yet; later saves skip this.
                if (!PlayerPrefs.HasKey(DatabaseManager.Instance.ProfileData.GetInstalledTimeKey()))
                    DatabaseManager.Instance.ProfileData.SaveInstalledDayTime();
            }

            /// <summary>
            /// Turns the decimal text of the number into UTF-8 bytes and then Base64. Example: 42
            /// becomes "42", bytes 0x34 0x32, and the result "NDI=".
            /// </summary>
            public string EncodeIntVal(int value)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value.ToString());
                return Convert.ToBase64String(bytes);
            }

            /// <summary>
            /// Reverses EncodeIntVal but returns the digits as a string, not an int. Input that is
            /// not valid Base64 makes Convert.FromBase64String throw a FormatException.
            /// </summary>
            public string DecodeIntVal(string encodedData)
            {
                byte[] bytes = Convert.FromBase64String(encodedData);
                return Encoding.UTF8.GetString(bytes);
            }

            public void Init()
            {
            }

            /// <summary>
            /// Plain serializable copy of the balances for JsonUtility; the field names become the
            /// JSON keys.
            /// </summary>
            [System.Serializable]
            public class JsonClass
            {
                public int coin;
                public int gem;
                public int xp;
                public int bramelixXP;
                public int mechanic;
            }

            /// <summary>
            /// The getter builds the record from the obscured balances. XP goes in only if
            /// CheckSafeXP accepts it; otherwise the Load-time or last-set snapshot in precheck is
            /// used.
            /// </summary>
            public string Json
            {
                get
                {
                    return JsonUtility.ToJson(new JsonClass()
                    {
                        coin = coinSecure,
                        gem = gemSecure,
                        xp = CheckSafeXP(xpSecure) ? xpSecure : precheck,
                        bramelixXP = bramelixXP,
                        mechanic=mechanicSecure
                    });
                }
                // Applies a JSON record to memory without saving; a caller has to run Save to keep
                // it. XP here skips the CheckSafeXP test and overwrites the plain value, the
                // obscured value and the snapshot together. Fields missing from the JSON stay at
                // 0.
                set
                {

                    JsonClass temp = JsonUtility.FromJson<JsonClass>(value);
                    // When parsing gives null, every balance keeps its old value.
                    if (temp == null)
                        return;
                    coinSecure = (ObscuredInt)temp.coin;
                    gemSecure = (ObscuredInt)temp.gem;

                    Debug.Log("<Color=Green>" + temp.xp + "</Color>");
                    xp = temp.xp;
                    xpSecure = temp.xp;
                    precheck = xpSecure;
                    bramelixXP = temp.bramelixXP;
                    mechanicSecure = temp.mechanic;



                }
            }

            /// <summary>
            /// Pairs JsonKEY with the current Json text. The JSON is rebuilt on every read.
            /// </summary>
            public ExtraData GetData
            {
                get
                {
                    return new ExtraData
                    {
                        key = JsonKEY,
                        value = Json
                    };
                }
            }




        }


        [System.Serializable]
        public partial class VehiclesDataClass : DBItem
        {

            /// <summary>
            /// Vehicles in Inspector order. Save, Load, the "bought all" loops, GetIndex and
            /// VehiclesName use this order; the indices elsewhere refer to the sorted copy.
            /// </summary>
            public VehicleDataClass[] Vehicles;

            /// <summary>
            /// Sorted cache that VehiclesSorted fills on first read. GetVisibleVehicles and
            /// Purchase read this field directly, so VehiclesSorted has to be read once before they
            /// are called.
            /// </summary>
            private VehicleDataClass[] vehiclesSorted;

            private const string VehicleSelectedKEY = "VehicleSelected";
            private const string GarageCarAddress = "Garage/Vehicles_Police/";
            private const string BoughtAllVehiclesKEY = "BoughtAllVehicles";
            private const string BoughtAllUpgradesVehiclesKEY = "BoughtAllUpgradesVehicles";
            private const string BoughtAllCustomizeVehiclesKEY = "BoughtAllCustomizesVehicles";
            private const string BoughtAllShieldsVehiclesKEY = "BoughtAllShieldsVehicles";
            private const string AlwaysRepairKEY = "AlwaysRepair";
            private bool boughtAllVehicles = false;
            private bool boughtAllUpgradesVehicles = false;
            private bool boughtAllCustomizeVehicles = false;
            private bool boughtAllShieldsVehicles = false;

            private bool alwaysRepair = false;

            public const string JsonKEY = "DB_Vehicles";

            #region PriceMultiplier
            /// <summary>
            /// Top values of the vehicle range. FakeSpeedFactor divides by maxSpeed.
            /// </summary>
            [Separator("Max Values")]
            public float maxSpeed;
            public float maxAcc;
            public float maxPower;
            public float maxBrake;
            public float maxNOS;
            public float maxControl;

            const int multiplyPriceMaxSpeed = 10;
            const int multiplyPriceMaxSpeedNitro = 3;
            const int multiplyPriceCarPower = 11;
            const int multiplyPriceShiftPower = 4;
            const float multiplyPriceHandBrake = 0.03f;
            const float multiplyPriceAutoBrake = -0.04f;
            const int multiplyPriceDriftEffeciency = 300;
            const int multiplyPriceNitroTime = 150;
            const int multiplyPriceNitroCoolTime = -30;
            const int multiplyPriceMaxSteerAngle = 15;
            const int multiplyPriceShieldPower = 20;
            const int multiplyPriceGearEffeciency = 50;
            const int multiplyPriceWheelDistance = -100;
            const int multiplyPriceBodyPower = 12;
            const int multiplyPriceEnterDriftTime = 50;
            const float multiplyPriceRigidBodyWeight = 0.1f;
            const float multiplyPriceBackwardMaxSpeed = 0.5f;
            const int multiplyPriceGear = 50;
            #endregion

            /// <summary>
            /// One plus the square of the selected vehicle's MaxSpeed over maxSpeed. Example: 150
            /// over 200 gives 1 + 0.5625 = 1.5625. The result stays between 1 and 2 while no
            /// vehicle is faster than maxSpeed.
            /// </summary>
            public float FakeSpeedFactor
            {
                get
                {
                    return 1 + Mathf.Pow(vehicleNow.MaxSpeed / maxSpeed, 2);
                }
            }

            /// <summary>
            /// The cache is built only while it is null or empty. Later changes to Vehicles are not
            /// picked up once it holds entries.
            /// </summary>
            public VehicleDataClass[] VehiclesSorted
            {
                get
                {
                    if (vehiclesSorted == null || vehiclesSorted.Length == 0)
                        vehiclesSorted = GetSorted(Vehicles);

                    return vehiclesSorted;
                }
            }

            public bool isAlwaysRepair
            {
                get
                {
                    return alwaysRepair;
                }
            }

            /// <summary>
            /// Builds a new array of the visible vehicles in sorted order on each read.
            /// </summary>
            public VehicleDataClass[] GetAllSortedVisibleVehicles
            {
                get
                {
                    List<VehicleDataClass> vehicleDatasNew = new List<VehicleDataClass>();
                    for (int i = 0; i < VehiclesSorted.Length; i++)
                    {
                        if (vehiclesSorted[i].visible)
                            vehicleDatasNew.Add(vehiclesSorted[i]);
                    }
                    return vehicleDatasNew.ToArray();
                }
            }

            /// <summary>
            /// Has two modes. With a non-empty indexList, each entry's index is checked for
            /// visibility in the sorted cache and for a matching index in vehiclesNotAllowed, and
            /// the entry's own Vehicle is added; repeated entries are added again. With an empty
            /// list, every visible sorted vehicle is taken and those equal by reference to a
            /// disallowed Vehicle are removed. A null vehiclesNotAllowed means nothing is excluded.
            /// </summary>
            public VehicleDataClass[] GetVisibleVehicles(VehicleSelectorClass[] indexList, VehicleSelectorClass[] vehiclesNotAllowed)
            {
                List<VehicleDataClass> vehicleDatasNew = new List<VehicleDataClass>();
                if (indexList.Length > 0)
                {
                    for (int i = 0; i < indexList.Length; i++)
                    {
                        if (vehiclesSorted[indexList[i].index].visible)
                        {
                            bool add = true;
                            if (vehiclesNotAllowed != null)
                            {

                                for (int j = 0; j < vehiclesNotAllowed.Length; j++)
                                {
                                    if (indexList[i].index == vehiclesNotAllowed[j].index)
                                    {
                                        add = false;
                                        break;
                                    }
                                }
                            }
                            if (add)
                                vehicleDatasNew.Add(indexList[i].Vehicle);
                        }
                    }
                }
                else
                {
                    vehicleDatasNew.AddRange(GetAllSortedVisibleVehicles);

                    if (vehiclesNotAllowed != null)
                    {
                        for (int i = 0; i < vehicleDatasNew.Count; i++)
                        {
                            for (int j = 0; j < vehiclesNotAllowed.Length; j++)
                            {
                                if (vehicleDatasNew[i] == vehiclesNotAllowed[j].Vehicle)
                                {
                                    // Stepping i back after RemoveAt makes sure the element that
                                    // moves into slot i is checked too.
                                    vehicleDatasNew.RemoveAt(i);
                                    i--;
                                    break;
                                }
                            }
                        }
                    }

                }

                return vehicleDatasNew.ToArray();
            }

            /// <summary>
            /// An index of -1 means the selected vehicle. Rear wheels shift the default z by
            /// tireOffset.x and front wheels by tireOffset.y. Left wheels mirror x. Example: a
            /// default rear of (0.8, 0.3, -1.2) with offset x 0.1 gives R (0.8, 0.3, -1.1) and L
            /// (-0.8, 0.3, -1.1).
            /// </summary>
            public Vector3 RearWheelRPosition(int index = -1)
            {
                if (index == -1)
                    index = indexSelected;
                return new Vector3(defaultTireRearPos.x, defaultTireRearPos.y, defaultTireRearPos.z + VehiclesSorted[index].tireOffset.x);
            }

            public Vector3 RearWheelLPosition(int index = -1)
            {
                if (index == -1)
                    index = indexSelected;
                return new Vector3(-defaultTireRearPos.x, defaultTireRearPos.y, defaultTireRearPos.z + VehiclesSorted[index].tireOffset.x);
            }

            public Vector3 FrontWheelRPosition(int index = -1)
            {
                if (index == -1)
                    index = indexSelected;
                return new Vector3(defaultTireFrontPos.x, defaultTireFrontPos.y, defaultTireFrontPos.z + VehiclesSorted[index].tireOffset.y);
            }

            public Vector3 FrontWheelLPosition(int index = -1)
            {
                if (index == -1)
                    index = indexSelected;
                return new Vector3(-defaultTireFrontPos.x, defaultTireFrontPos.y, defaultTireFrontPos.z + VehiclesSorted[index].tireOffset.y);
            }

            /// <summary>
            /// Load sets it together with indexSelected; any other caller may change it.
            /// </summary>
            public int indexPreviewSelected
            {
                get;
                set;
            }

            /// <summary>
            /// Index into VehiclesSorted, not into Vehicles. Only this class changes it, through
            /// Select, Purchase and Load.
            /// </summary>
            public int indexSelected
            {
                get;
                private set;
            }

            public VehicleDataClass vehicleNow
            {
                get
                {
                    return VehiclesSorted[indexSelected];
                }
            }

            public void SaveIndexSelected()
            {
                PlayerPrefs.SetInt(VehicleSelectedKEY, indexSelected);
            }

            /// <summary>
            /// Stores the flag and marks every vehicle bought in memory only. The per-vehicle saves
            /// are not updated, so Load puts the effect back from the flag.
            /// </summary>
            public void BoughtAllVehicles()
            {
                PlayerPrefsHelper.SetBool(BoughtAllVehiclesKEY, boughtAllVehicles = true);
                for (int i = 0; i < Vehicles.Length; i++)
                    Vehicles[i].bought =true;
            }

            /// <summary>
            /// Clears only the stored flag. The bought fields already set in memory stay true until
            /// the vehicles are loaded again.
            /// </summary>
            public void ClearUnlockAllVehicles()
            {
                PlayerPrefsHelper.SetBool(BoughtAllVehiclesKEY, boughtAllVehicles = false);
            }

            /// <summary>
            /// Marks every step of all seven upgrade lines as bought on every vehicle, after
            /// storing the flag.
            /// </summary>
            public void BoughtAllUpgradesOfVehicles()
            {
                PlayerPrefsHelper.SetBool(BoughtAllUpgradesVehiclesKEY, boughtAllUpgradesVehicles = true);
                for (int i = 0; i < Vehicles.Length; i++)
                {
                    for (int j = 0; j < Vehicles[i].EngineUpgrade.Upgrades.Length; j++)
                        Vehicles[i].EngineUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].ECUUpgrade.Upgrades.Length; j++)
                        Vehicles[i].ECUUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].TurboChargeUpgrade.Upgrades.Length; j++)
                        Vehicles[i].TurboChargeUpgrade.Upgrades[j].bought = true;

                    for (int j = 0; j < Vehicles[i].BrakeDiskUpgrade.Upgrades.Length; j++)
                        Vehicles[i].BrakeDiskUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].GearBoxUpgrade.Upgrades.Length; j++)
                        Vehicles[i].GearBoxUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].NitroUpgrade.Upgrades.Length; j++)
                        Vehicles[i].NitroUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].TireUpgrade.Upgrades.Length; j++)
                        Vehicles[i].TireUpgrade.Upgrades[j].bought = true;
                }
            }

            /// <summary>
            /// Marks every item of all ten customize lists as bought on every vehicle, after
            /// storing the flag.
            /// </summary>
            public void BoughtAllCustomizeOfVehicles()
            {
                PlayerPrefsHelper.SetBool(BoughtAllCustomizeVehiclesKEY, boughtAllCustomizeVehicles = true);
                for (int i = 0; i < Vehicles.Length; i++)
                {
                    for (int j = 0; j < Vehicles[i].BodyColorCustomize.Items.Length; j++)
                        Vehicles[i].BodyColorCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].RingCustomize.Items.Length; j++)
                        Vehicles[i].RingCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].RingColorCustomize.Items.Length; j++)
                        Vehicles[i].RingColorCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].ShieldColorCustomize.Items.Length; j++)
                        Vehicles[i].ShieldColorCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].SirenColorCustomize.Items.Length; j++)
                        Vehicles[i].SirenColorCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].SpoilerCustomize.Items.Length; j++)
                        Vehicles[i].SpoilerCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].CarHeightCustomize.Items.Length; j++)
                        Vehicles[i].CarHeightCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].MirrorWindowCustomize.Items.Length; j++)
                        Vehicles[i].MirrorWindowCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].SirenCustomize.Items.Length; j++)
                        Vehicles[i].SirenCustomize.Items[j].bought = true;
                    for (int j = 0; j < Vehicles[i].HornCustomize.Items.Length; j++)
                        Vehicles[i].HornCustomize.Items[j].bought = true;
                }
            }

            /// <summary>
            /// Marks every step of the five shield and armour upgrade lines as bought on every
            /// vehicle, after storing the flag.
            /// </summary>
            public void BoughtAllShieldsOfVehicles()
            {
                PlayerPrefsHelper.SetBool(BoughtAllShieldsVehiclesKEY, boughtAllShieldsVehicles = true);
                for (int i = 0; i < Vehicles.Length; i++)
                {
                    for (int j = 0; j < Vehicles[i].FrontShieldUpgrade.Upgrades.Length; j++)
                        Vehicles[i].FrontShieldUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].SideShieldUpgrade.Upgrades.Length; j++)
                        Vehicles[i].SideShieldUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].BackShieldUpgrade.Upgrades.Length; j++)
                        Vehicles[i].BackShieldUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].BulletProofGlassUpgrade.Upgrades.Length; j++)
                        Vehicles[i].BulletProofGlassUpgrade.Upgrades[j].bought = true;
                    for (int j = 0; j < Vehicles[i].PowerCageUpgrade.Upgrades.Length; j++)
                        Vehicles[i].PowerCageUpgrade.Upgrades[j].bought = true;
                }
            }

            /// <summary>
            /// Grants the vehicle without charging any currency and saves only that vehicle.
            /// </summary>
            public void BoughtVehicle(VehicleSelectorClass vehicle)
            {
                vehicle.Vehicle.bought = true;
                vehicle.Vehicle.Save();
            }

            /// <summary>
            /// Stores the flag as true and then runs ApplyAlwaysRepair.
            /// </summary>
            public void RepairUnlimited()
            {
                PlayerPrefsHelper.SetBool(AlwaysRepairKEY, alwaysRepair = true);
                ApplyAlwaysRepair();
            }

            public void ApplyAlwaysRepair()
            {
            }

            /// <summary>
            /// Does nothing until CurrencyData's coinKey exists in PlayerPrefs. Otherwise it writes
            /// the selected index and then every vehicle.
            /// </summary>
            public void Save()
            {
                if (!PlayerPrefs.HasKey(DatabaseManager.Instance.CurrencyData.coinKey))
                    return;

                PlayerPrefs.SetInt(VehicleSelectedKEY, indexSelected);
                for (int i = 0; i < Vehicles.Length; i++)
                    Vehicles[i].Save();
            }

            /// <summary>
            /// The order matters. The saved index is read first, then each vehicle loads its own
            /// state, and only after that are the "bought all" flags applied, so they override any
            /// bought state a vehicle loaded. Each assignment inside the if also stores the flag in
            /// its field. The saved index is not range-checked against the array.
            /// </summary>
            public void Load()
            {
                indexSelected = indexPreviewSelected = 0;
                if (PlayerPrefs.HasKey(VehicleSelectedKEY))
                    indexSelected = indexPreviewSelected = PlayerPrefsHelper.GetInt(VehicleSelectedKEY, indexSelected);

                for (int i = 0; i < Vehicles.Length; i++)
                    Vehicles[i].Load();

                if (boughtAllVehicles = PlayerPrefsHelper.GetBool(BoughtAllVehiclesKEY, false))
                    BoughtAllVehicles();

                if (boughtAllUpgradesVehicles = PlayerPrefsHelper.GetBool(BoughtAllUpgradesVehiclesKEY, false))
                    BoughtAllUpgradesOfVehicles();

                if (boughtAllCustomizeVehicles = PlayerPrefsHelper.GetBool(BoughtAllCustomizeVehiclesKEY, false))
                    BoughtAllCustomizeOfVehicles();

                if (boughtAllShieldsVehicles = PlayerPrefsHelper.GetBool(BoughtAllShieldsVehiclesKEY, false))
                    BoughtAllShieldsOfVehicles();

                if (alwaysRepair = PlayerPrefsHelper.GetBool(AlwaysRepairKEY, false))
                    RepairUnlimited();
            }

            /// <summary>
            /// The index refers to the sorted cache. A vehicle already bought is only selected, and
            /// that selection is not saved. Otherwise the coins must cover Price: AddCoin charges
            /// the negative price with an analytics id taken from the name, and the vehicle is
            /// marked bought, selected and its index saved. When the coins are short it returns
            /// false and nothing changes.
            /// </summary>
            public bool Purchase(int index)
            {
                if (vehiclesSorted[index].bought)
                {
                    indexSelected = index;
                    return true;
                }

                if (DatabaseManager.Instance.CurrencyData.Coin >= vehiclesSorted[index].Price)
                {
                    DatabaseManager.Instance.CurrencyData.AddCoin(-vehiclesSorted[index].Price, AnalyticsManager.ResourceItems.Car, GetAnalyticsCarID(vehiclesSorted[index].name));
                    vehiclesSorted[index].bought = true;
                    indexSelected = index;
                    SaveIndexSelected();
                    // A full Save runs only when the balance after payment equals coinBase.
                    // Otherwise only the bought vehicle is saved.
                    if (DatabaseManager.Instance.CurrencyData.Coin == DatabaseManager.Instance.CurrencyData.coinBase)
                        Save();
                    else
                        vehiclesSorted[index].Save();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Maps a vehicle's name to its analytics resource id. Any name not listed reports the
            /// same id as the first case.
            /// </summary>
            private AnalyticsManager.ResourceID GetAnalyticsCarID(string Name)
            {
                switch (Name)
                {
                    case "Samand":
                        return AnalyticsManager.ResourceID.Samand;
                    case "206":
                        return AnalyticsManager.ResourceID.Peugeot206;
                    case "Persia":
                        return AnalyticsManager.ResourceID.Persia;
                    case "Xantia":
                        return AnalyticsManager.ResourceID.Xantia;
                    case "Maxima":
                        return AnalyticsManager.ResourceID.Maxima;
                    case "Megan":
                        return AnalyticsManager.ResourceID.Megane;
                    case "Vitara":
                        return AnalyticsManager.ResourceID.Vitara;
                    case "Elegance":
                        return AnalyticsManager.ResourceID.Elegance;
                    case "Cerato":
                        return AnalyticsManager.ResourceID.Cerato;
                    case "BMWM3":
                        return AnalyticsManager.ResourceID.BMWM3;
                    case "LandCruiser2017":
                        return AnalyticsManager.ResourceID.LandCruiser;
                    case "BenzC":
                        return AnalyticsManager.ResourceID.BenzC;
                    case "AudiTT":
                        return AnalyticsManager.ResourceID.AudiTT;
                    case "Porsche911":
                        return AnalyticsManager.ResourceID.Porsche;
                    case "L90":
                        return AnalyticsManager.ResourceID.L90;
                    case "LandCruiser97":
                        return AnalyticsManager.ResourceID.LandCruiser97;
                    default:
                        return AnalyticsManager.ResourceID.Samand;
                }
            }

            /// <summary>
            /// Charges gemNeeded gems through AddGem when the balance covers it, marks the level as
            /// unlocked and saves that vehicle. It returns false and changes nothing when gems are
            /// short.
            /// </summary>
            public bool UnlockLevelNeeded(int index)
            {
                if (DatabaseManager.Instance.CurrencyData.Gem >= VehiclesSorted[index].gemNeeded)
                {
                    DatabaseManager.Instance.CurrencyData.AddGem(-VehiclesSorted[index].gemNeeded, AnalyticsManager.ResourceItems.UnlockCar, AnalyticsManager.ResourceID.UnlockCar);
                    VehiclesSorted[index].unlockedLevel = true;
                    VehiclesSorted[index].Save();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Sets and stores the selection; the index refers to the sorted cache.
            /// </summary>
            public void Select(int index)
            {
                indexSelected = index;
                SaveIndexSelected();
            }

            /// <summary>
            /// Matches by name, not by reference, and returns the first match in Inspector order,
            /// or -1 when none matches.
            /// </summary>
            public int GetIndex(VehicleDataClass vehicle)
            {
                for (int i = 0; i < Vehicles.Length; i++)
                    if (Vehicles[i].name == vehicle.name)
                        return i;
                return -1;
            }

            /// <summary>
            /// Same name match against the sorted cache, so the result can be used with
            /// indexSelected and Purchase.
            /// </summary>
            public int GetSortedIndex(VehicleDataClass vehicle)
            {
                for (int i = 0; i < VehiclesSorted.Length; i++)
                    if (VehiclesSorted[i].name == vehicle.name)
                        return i;
                return -1;
            }

            /// <summary>
            /// Selection sort by order. Slot 0 takes the lowest order, and each later slot takes
            /// the lowest order strictly above the slot before it. Example: orders 2, 0, 5 give 0,
            /// 2, 5. Orders must be distinct: with 3, 1, 3 only one order-3 vehicle is kept and the
            /// last slot stays null.
            /// </summary>
            public VehicleDataClass[] GetSorted(VehicleDataClass[] vehicles)
            {
                VehicleDataClass[] result = new VehicleDataClass[vehicles.Length];
                int lowestOrder = int.MaxValue;
                for (int i = 0; i < vehicles.Length; i++)
                {
                    if (vehicles[i].order < lowestOrder)
                    {
                        lowestOrder = vehicles[i].order;
                        result[0] = vehicles[i];
                    }
                }
                for (int j = 1; j < result.Length; j++)
                {
                    lowestOrder = int.MaxValue;
                    for (int i = 0; i < vehicles.Length; i++)
                    {
                        if (vehicles[i].order < lowestOrder && vehicles[i].order > result[j - 1].order)
                        {
                            result[j] = vehicles[i];
                            lowestOrder = vehicles[i].order;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Same idea for selector entries, returning their Vehicle objects. The search starts
            /// above -1, so a vehicle with a negative order is never picked. Example: orders 4, 0,
            /// 7 give 0, 4, 7.
            /// </summary>
            public VehicleDataClass[] GetSorted(VehicleSelectorClass[] vehicles)
            {
                VehicleDataClass[] result = new VehicleDataClass[vehicles.Length];
                int last = -1;
                for (int i = 0; i < result.Length; i++)
                {
                    if (i == 0)
                        last = -1;
                    else
                        last = result[i - 1].order;
                    for (int j = 0; j < vehicles.Length; j++)
                    {
                        if (vehicles[j].Vehicle.order > last && (result[i] == null || vehicles[j].Vehicle.order < result[i].order))
                        {
                            result[i] = vehicles[j].Vehicle;
                        }
                    }
                }
                return result;
            }

            public void Init()
            {

            }

            /// <summary>
            /// Names in Inspector order, matching the indices from GetIndex.
            /// </summary>
            public string[] VehiclesName
            {
                get
                {
                    string[] result = new string[Vehicles.Length];
                    for (int i = 0; i < Vehicles.Length; i++)
                    {
                        result[i] = Vehicles[i].name;
                    }
                    return result;
                }
            }
            /// <summary>
            /// Names in sorted order, matching indexSelected and GetSortedIndex.
            /// </summary>
            public string[] VehiclesNameSorted
            {
                get
                {
                    string[] result = new string[VehiclesSorted.Length];
                    for (int i = 0; i < VehiclesSorted.Length; i++)
                    {
                        result[i] = VehiclesSorted[i].name;
                    }
                    return result;
                }
            }

        }
    }
}
