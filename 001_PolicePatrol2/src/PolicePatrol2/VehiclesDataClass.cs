/*
 * Keeps the garage's vehicle records inside DatabaseManager and turns them to and from a JSON save
 * string. The Json getter copies the global purchase flags, the selected index and each vehicle's
 * ownership, health, repair state and upgrade and customize data into a JsonClass; the setter
 * parses one and writes it back by array position. Each VehicleDataClass prices itself from its
 * stats with a fifth-power formula and caches the base price, which the repair properties turn
 * into repair minutes, elapsed progress, a repair price and a gem cost. Part prefabs are loaded
 * from Resources under a suffix chosen by the profile's quality setting. Because loading matches
 * saved entries by index, the Vehicles order set by SortedVehicles must be the same when saving
 * and loading.
 */
using System;
using System.Collections.Generic;
using PolicePatrol2.Core;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        public partial class VehiclesDataClass : DBItem
        {
            #region Saving
            /// <summary>
            /// The save string for the whole vehicle list; GetData pairs it with JsonKEY.
            /// </summary>
            public string Json
            {
                // Builds a fresh snapshot on each read, so later changes to Vehicles are not
                // reflected in a string already taken.
                get
                {
                    var t = new JsonClass();

                    t.boughtAllVehicles				= boughtAllVehicles;
                    t.boughtAllUpgradesVehicles		= boughtAllUpgradesVehicles;
                    t.boughtAllCustomizeVehicles		= boughtAllCustomizeVehicles;
                    t.boughtAllShieldsVehicles		= boughtAllShieldsVehicles;
                    t.alwaysRepair					= alwaysRepair;
                    t.indexSelected					= this.indexSelected;
                    
                    // The saved array is sized to the live Vehicles array, so the save holds one
                    // entry per vehicle in the current order.
                    t.Vehicles						= new JsonClass.VehicleClass[Vehicles.Length];

					for (int i = 0; i < Vehicles.Length; i++)
					{
					    t.Vehicles[i] = new JsonClass.VehicleClass();

						t.Vehicles[i].bought = Vehicles[i].bought;
						t.Vehicles[i].CanPlayAfterFullRepair = Vehicles[i].CanPlayAfterFullRepair;
						t.Vehicles[i].startRepairingTime = Vehicles[i].startRepairingTime;
						t.Vehicles[i].curHealth = Vehicles[i].curHealth;

						// Only each upgrade and customize slot's Data value is stored; the slot
						// objects themselves stay as configured on the vehicle.
						t.Vehicles[i].EngineUpgrade				= Vehicles[i].EngineUpgrade.Data;
						t.Vehicles[i].ECUUpgrade				= Vehicles[i].ECUUpgrade.Data;
						t.Vehicles[i].TurboChargeUpgrade		= Vehicles[i].TurboChargeUpgrade.Data;
						t.Vehicles[i].BrakeDiskUpgrade			= Vehicles[i].BrakeDiskUpgrade.Data;
						t.Vehicles[i].GearBoxUpgrade			= Vehicles[i].GearBoxUpgrade.Data;
						t.Vehicles[i].NitroUpgrade				= Vehicles[i].NitroUpgrade.Data;
						t.Vehicles[i].TireUpgrade				= Vehicles[i].TireUpgrade.Data;
						t.Vehicles[i].FrontShieldUpgrade		= Vehicles[i].FrontShieldUpgrade.Data;
						t.Vehicles[i].SideShieldUpgrade			= Vehicles[i].SideShieldUpgrade.Data;
						t.Vehicles[i].BackShieldUpgrade			= Vehicles[i].BackShieldUpgrade.Data;
						t.Vehicles[i].BulletProofGlassUpgrade	= Vehicles[i].BulletProofGlassUpgrade.Data;
						t.Vehicles[i].PowerCageUpgrade			= Vehicles[i].PowerCageUpgrade.Data;

						t.Vehicles[i].BodyColorCustomize		= Vehicles[i].BodyColorCustomize.Data;
						t.Vehicles[i].RingCustomize				= Vehicles[i].RingCustomize.Data;
						t.Vehicles[i].RingColorCustomize		= Vehicles[i].RingColorCustomize.Data;
						t.Vehicles[i].ShieldColorCustomize		= Vehicles[i].ShieldColorCustomize.Data;
						t.Vehicles[i].SirenColorCustomize		= Vehicles[i].SirenColorCustomize.Data;
						t.Vehicles[i].SpoilerCustomize			= Vehicles[i].SpoilerCustomize.Data;
						t.Vehicles[i].CarHeightCustomize		= Vehicles[i].CarHeightCustomize.Data;
						t.Vehicles[i].ExhaustCustomize		= Vehicles[i].ExhaustCustomize.Data;
						t.Vehicles[i].MirrorWindowCustomize		= Vehicles[i].MirrorWindowCustomize.Data;
						t.Vehicles[i].SirenCustomize			= Vehicles[i].SirenCustomize.Data;
						t.Vehicles[i].HornCustomize				= Vehicles[i].HornCustomize.Data;
					}

					// JsonUtility serializes only the fields JsonClass exposes to it, so anything
					// not copied into t above is not saved.
					return JsonUtility.ToJson(t);
                }
                set
                {
                    // A parsed object that comes back null leaves every field untouched, so an
                    // unreadable save keeps the current in-memory state.
                    var t = JsonUtility.FromJson<JsonClass>(value);

                    if (t == null)
                        return;

                    this.indexSelected				= t.indexSelected;

                    boughtAllVehicles				= t.boughtAllVehicles;
                    boughtAllUpgradesVehicles		= t.boughtAllUpgradesVehicles;
                    boughtAllCustomizeVehicles		= t.boughtAllCustomizeVehicles;
                    boughtAllShieldsVehicles		= t.boughtAllShieldsVehicles;
                    alwaysRepair					= t.alwaysRepair;

                    // Saved entry i is written into Vehicles[i], so Vehicles must have at least as
                    // many entries as the save and be in the same order as when it was written.
                    // Calling SortedVehicles between saving and loading would give saved data to
                    // other vehicles.
                    for (int i = 0; i < t.Vehicles.Length; i++)
                    {
                        Vehicles[i].bought = t.Vehicles[i].bought;
                        Vehicles[i].CanPlayAfterFullRepair = t.Vehicles[i].CanPlayAfterFullRepair;
						Vehicles[i].startRepairingTime = t.Vehicles[i].startRepairingTime;
                        Vehicles[i].curHealth = t.Vehicles[i].curHealth;

						Vehicles[i].EngineUpgrade.Data			= t.Vehicles[i].EngineUpgrade;
						Vehicles[i].ECUUpgrade.Data				= t.Vehicles[i].ECUUpgrade;
						Vehicles[i].TurboChargeUpgrade.Data		= t.Vehicles[i].TurboChargeUpgrade;
						Vehicles[i].BrakeDiskUpgrade.Data		= t.Vehicles[i].BrakeDiskUpgrade;
						Vehicles[i].GearBoxUpgrade.Data			= t.Vehicles[i].GearBoxUpgrade;
						Vehicles[i].NitroUpgrade.Data			= t.Vehicles[i].NitroUpgrade;
						Vehicles[i].TireUpgrade.Data			= t.Vehicles[i].TireUpgrade;
						Vehicles[i].FrontShieldUpgrade.Data		= t.Vehicles[i].FrontShieldUpgrade;
						Vehicles[i].SideShieldUpgrade.Data		= t.Vehicles[i].SideShieldUpgrade;
						Vehicles[i].BackShieldUpgrade.Data		= t.Vehicles[i].BackShieldUpgrade;
						Vehicles[i].BulletProofGlassUpgrade.Data = t.Vehicles[i].BulletProofGlassUpgrade;
						Vehicles[i].PowerCageUpgrade.Data		= t.Vehicles[i].PowerCageUpgrade;

						Vehicles[i].BodyColorCustomize.Data		= t.Vehicles[i].BodyColorCustomize;
						Vehicles[i].RingCustomize.Data			= t.Vehicles[i].RingCustomize;
						Vehicles[i].RingColorCustomize.Data		= t.Vehicles[i].RingColorCustomize;
						Vehicles[i].ShieldColorCustomize.Data	= t.Vehicles[i].ShieldColorCustomize;
						Vehicles[i].SirenColorCustomize.Data	= t.Vehicles[i].SirenColorCustomize;
						Vehicles[i].SpoilerCustomize.Data		= t.Vehicles[i].SpoilerCustomize;
						Vehicles[i].CarHeightCustomize.Data		= t.Vehicles[i].CarHeightCustomize;
						Vehicles[i].ExhaustCustomize.Data		= t.Vehicles[i].ExhaustCustomize;
						Vehicles[i].MirrorWindowCustomize.Data	= t.Vehicles[i].MirrorWindowCustomize;
						Vehicles[i].SirenCustomize.Data			= t.Vehicles[i].SirenCustomize;
						Vehicles[i].HornCustomize.Data			= t.Vehicles[i].HornCustomize;
					}
                }
            }

            /// <summary>
            /// Packs the save key and a freshly built Json string into one ExtraData record for the
            /// server layer.
            /// </summary>
            public PolicePatrol2.Core.Server.ExtraData GetData { get { return new PolicePatrol2.Core.Server.ExtraData() { key = JsonKEY, value = Json }; } }
            #endregion

            #region Sorting
            /// <summary>
            /// Replaces the array with the one GetSorted returns, so any index into Vehicles,
            /// including the saved indexSelected and the per-index loading in the Json setter,
            /// refers to the new order afterwards.
            /// </summary>
            public void SortedVehicles()
            {
                Vehicles = GetSorted(Vehicles);
            }
            #endregion

            #region Variables
            Vector3 defaultTireRearPos = new Vector3(0.8f, 0.337f, -1.225f);
            Vector3 defaultTireFrontPos = new Vector3(0.8f, 0.337f, 1.63f);
            Vector3 defaultBodyPos = new Vector3(0.0f, 0.33f, 0.0f);

            float ringScaleSmall = 1.19f;
            float ringScaleMedium = 1.14f;
            float ringScaleLarge = 1.00f;
            float ringOffetTickness = 0.05f;

            float tireScaleTickness = 1.6f;

			/// <summary>
			/// Health percent threshold, 0 to 100, read by every vehicle's ForceToFix,
			/// ForceToFixInGarage and CloseToFix; with 20, a vehicle below 20 percent health must
			/// be repaired and one below 40 percent counts as close to it.
			/// </summary>
			[Range(0, 100)]
			public int healthPercentForforceRepair = 20;
			#endregion

			[Serializable]
            public partial class VehicleDataClass : DatabaseManager.DBItem
            {
                #region PDP Variables
                #region Main
                public string name;
				public string persianName;
				public int order;
                /// <summary>
                /// Percent taken off both Price and PriceBase; 0 leaves the price unchanged and 100
                /// makes it 0.
                /// </summary>
                [Range(0, 100)]
                public int disscount;

                /// <summary>
                /// Serialized for the inspector but private; other code reads it through GetKEY,
                /// and it is the middle part of the repair key strings below.
                /// </summary>
                [SerializeField]
                private string KEY;
				public string leaderboardKey;

                private const string VehicleBoughtKEY = "VehicleBought_";
                private const string VehicleUnlockLevelKEY = "VehicleUnlockLevel_";
				private const string HealthKEY = "CurHealth";
				private const string RepairingKEY = "Repairing";
				private const string CanPlayAfterFullRepairKEY = "CanPlayAfterFullRepair";

				/// <summary>
				/// Cached copies of the last Price and PriceBase results, written only when those
				/// getters run.
				/// </summary>
				int priceStatic;
				int priceStaticBase;

				[Tooltip("S = Speed , A = Accelerate , P = BodyPower , T = Tutorial , L = License")]
                public Class _class;
                #endregion

                #region Prefabs
                /// <summary>
                /// Folder under GarageCarAddress that holds this vehicle's part prefabs, used by
                /// every part getter below.
                /// </summary>
                public string prefabAddress;
                public string bodyName;
                public Mesh collisionMesh;

				/// <summary>
				/// Suffixes added to a prefab address to select the low or high quality variant;
				/// the address with no suffix is the normal one.
				/// </summary>
				private const string LowModel = "_l";
				private const string NormalModel = "_n";
				private const string HighModel = "_h";

				public string doorBL;
                public string windowBL;

                public string doorBR;
                public string windowBR;

                public string doorFL;
                public string windowFL;

                public string doorFR;
                public string windowFR;

                public string mirrorR;
                public string mirrorL;

                public string Light;
                #endregion

                #region Status
                [Space(3)]
                public Vector3 characterOffset;
                public bool notAvailable;
                public bool bought;
                public bool unlockedLevel;
                public int levelNeeded;
                public int gemNeeded;

                /// <summary>
                /// Current health, saved and loaded with the vehicle, divided by defaultHealth to
                /// give HealthState; defaultHealth must not be 0 for that ratio to be a number.
                /// </summary>
                public int curHealth;
                public int defaultHealth;

                [Space(2)]
                [Tooltip("X = Rear, Y = Fornt")]
                public Vector2 tireOffset;
                private const float minimumBodyCarHeight = 0.3f;
                #endregion

                #region Audio
				[Space(5)]
                public AudioClip gasLowClip;
                public AudioClip gasHighClip;
				#endregion

				#region Other Info
                public Sprite brandLogo;
                public Sprite splash;
				#endregion
				#endregion

				#region Parameters
				/// <summary>
				/// Base stats, read directly by PriceBase, partly by Price, and added first to the
				/// parameters list.
				/// </summary>
				public ParameterBaseDataClass ParameterBase;

				List<ParameterDataClass> parameters;
				List<ParameterDataClass> parametersPreview;
				#endregion

				#region Upgrades
				[Separator("Upgrades")]
                public UpgradeEngineClass EngineUpgrade;
                public UpgradeECUClass ECUUpgrade;
                public UpgradeTurboChargeClass TurboChargeUpgrade;
				public UpgradeBrakeDiskClass BrakeDiskUpgrade;
				public UpgradeGearBoxClass GearBoxUpgrade;
				public UpgradeNitroClass NitroUpgrade;
				public UpgradeTireClass TireUpgrade;
				#endregion
				#region Shields
				[Separator("Shields")]
				public UpgradeShieldFrontClass FrontShieldUpgrade;
				public UpgradeShieldSideClass SideShieldUpgrade;
				public UpgradeShieldBackClass BackShieldUpgrade;
				public UpgradeBulletProofGlassClass BulletProofGlassUpgrade;
				public UpgradePowerCageClass PowerCageUpgrade;
				#endregion
				#region Customize
				[Separator("Customize")]
				public CustomizeBodyColorClass BodyColorCustomize;
				public CustomizeRingClass RingCustomize;
				public CustomizeRingColorClass RingColorCustomize;
				public CustomizeShieldColorClass ShieldColorCustomize;
				public CustomizeSirenColorClass SirenColorCustomize;
				public CustomizeSpoilerClass SpoilerCustomize;
				public CustomizeCarHeightClass CarHeightCustomize;
				public CustomizeExhaustClass ExhaustCustomize;
				public CustomizeMirrorWindowClass MirrorWindowCustomize;
				public CustomizeSirenClass SirenCustomize;
				public CustomizeHornClass HornCustomize;

				#endregion

				#region Variables
				/// <summary>
				/// Read-only access to the private serialized KEY.
				/// </summary>
				public string GetKEY
                {
                    get
                    {
                        return KEY;
                    }
                }

                /// <summary>
                /// Concatenates prefix, KEY and suffix; for KEY "Car1" this gives
                /// "VehicleBought_Car1Repairing".
                /// </summary>
                string RepairingKEYFull { get { return VehicleBoughtKEY + KEY + RepairingKEY; } }
				string CanPlayAfterFullRepairKEYFull { get { return VehicleBoughtKEY + KEY + CanPlayAfterFullRepairKEY; } }

				/// <summary>
				/// Raises a weighted sum of current stats and some base stats to the fifth power,
				/// divides by 1e16, floors, multiplies by 2000 and then applies the discount. For a
				/// sum of 2000 the power is 3.2e16, giving 3.2, floored to 3, then 6000, and with
				/// disscount 10 this is 6000 / 100 * 90 = 5400. Reading it also stores the result
				/// in priceStatic. ParameterBase.gears must have at least two entries.
				/// </summary>
				public int Price
				{
					get
					{
						return priceStatic = (int)(2000f * Mathf.Floor(Mathf.Pow(MaxSpeed * multiplyPriceMaxSpeed +
							MaxSpeedNitro * multiplyPriceMaxSpeedNitro +
							CarPower * multiplyPriceCarPower +
							ShiftPower * multiplyPriceShiftPower +
							HandBrake * multiplyPriceHandBrake +
							AutoBrake * multiplyPriceAutoBrake +
							DriftEffeciency * multiplyPriceDriftEffeciency +
							NitroTime * multiplyPriceNitroTime +
							NitroCoolTime * multiplyPriceNitroCoolTime +
							MaxSteerAngle * multiplyPriceMaxSteerAngle +
							ShieldPowerFront * multiplyPriceShieldPower +
							ShieldPowerSide * multiplyPriceShieldPower +
							ShieldPowerBack * multiplyPriceShieldPower +
							GearEffeciency * multiplyPriceGearEffeciency +
							ParameterBase.wheelDistance * multiplyPriceWheelDistance +
							ParameterBase.bodyPower * multiplyPriceBodyPower +
							ParameterBase.enterDriftTime * multiplyPriceEnterDriftTime +
							ParameterBase.rigidBodyWeight * multiplyPriceRigidBodyWeight +
							ParameterBase.backwardMaxSpeed * multiplyPriceBackwardMaxSpeed +
							ParameterBase.gears[1] * multiplyPriceGear,
							5f

							) / 1e+16f) / 100f * (100 - disscount));
					}
				}

				/// <summary>
				/// Same formula as Price but fed only from ParameterBase, so upgrades do not change
				/// it. Reading it is the only place priceStaticBase is set, and every repair time
				/// and repair price below reads that cached value, so they stay 0 until PriceBase
				/// has been read.
				/// </summary>
				public int PriceBase
				{
					get
					{
						return priceStaticBase = (int)(2000f * Mathf.Floor(Mathf.Pow(ParameterBase.maxSpeed * multiplyPriceMaxSpeed +
							ParameterBase.maxSpeedNitro * multiplyPriceMaxSpeedNitro +
							ParameterBase.carPower * multiplyPriceCarPower +
							ParameterBase.shiftPower * multiplyPriceShiftPower +
							ParameterBase.handBrake * multiplyPriceHandBrake +
							ParameterBase.autoBrake * multiplyPriceAutoBrake +
							ParameterBase.driftEffeciency * multiplyPriceDriftEffeciency +
							ParameterBase.nitroTime * multiplyPriceNitroTime +
							ParameterBase.nitroCoolTime * multiplyPriceNitroCoolTime +
							ParameterBase.maxSteerAngle * multiplyPriceMaxSteerAngle +
							ParameterBase.shieldPowerFront * multiplyPriceShieldPower +
							ParameterBase.shieldPowerSide * multiplyPriceShieldPower +
							ParameterBase.shieldPowerBack * multiplyPriceShieldPower +
							ParameterBase.gearEffeciency * multiplyPriceGearEffeciency +
							ParameterBase.wheelDistance * multiplyPriceWheelDistance +
							ParameterBase.bodyPower * multiplyPriceBodyPower +
							ParameterBase.enterDriftTime * multiplyPriceEnterDriftTime +
							ParameterBase.rigidBodyWeight * multiplyPriceRigidBodyWeight +
							ParameterBase.backwardMaxSpeed * multiplyPriceBackwardMaxSpeed +
							ParameterBase.gears[1] * multiplyPriceGear,
							5f

							) / 1e+16f) / 100f * (100 - disscount));
					}
				}
				#endregion

				#region Functions
				/// <summary>
				///	Return Prefab With Targeting Details Quality
				///	Use LowModel And HighModel Postfix For Better Quality
				/// </summary>
				T GetItemWithQuality<T> (string address) where T : UnityEngine.Object
				{
					// Picks the load order from the profile's quality setting. Each test uses
					// UnityEngine.Object's bool conversion, which is false when Resources.Load
					// finds nothing, and a found asset is loaded again to return it.
					switch (DatabaseManager.Instance.ProfileData.QualityType)
					{
					// High prefers the _h variant, then the plain address, then _l, and returns
					// null if none exists.
					case DatabaseManager.ProfileDataClass.QualityTypeEnum.High:
						if (Resources.Load<T> (address + HighModel))
							return Resources.Load<T> (address + HighModel);
						else if (Resources.Load<T> (address))
							return Resources.Load<T> (address);
						else if (Resources.Load<T> (address + LowModel))
							return Resources.Load<T> (address + LowModel);
						else
							return null;
					// Normal never tries _h: the plain address first, then _l.
					case DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal:
						if (Resources.Load<T> (address))
							return Resources.Load<T> (address);
						else if (Resources.Load<T> (address + LowModel))
							return Resources.Load<T> (address + LowModel);
						else
							return null;
					// Low, and any quality value not listed, tries _l first and then the plain
					// address; it never tries _h.
					case DatabaseManager.ProfileDataClass.QualityTypeEnum.Low:
					default:
						if (Resources.Load<T> (address + LowModel))
							return Resources.Load<T> (address + LowModel);
						else if (Resources.Load<T> (address + LowModel))
							Debug.Log ("address + LowModel:" + address + LowModel);
						if (Resources.Load<T> (address))
							return Resources.Load<T> (address);
						return null;
					}
				}

                /// <summary>
                /// Each part getter builds GarageCarAddress + prefabAddress + a part folder + the
                /// part's name and lets GetItemWithQuality choose the variant; with prefabAddress
                /// "Sedan" and doorBL "DoorBL" at High quality it first tries GarageCarAddress +
                /// "Sedan/Door/DoorBL_h". Each call loads from Resources again.
                /// </summary>
                public GameObject GetDoorBL
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Door/" + doorBL); } }

                public GameObject GetWindowBL
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Window/" + windowBL); } }

                public GameObject GetDoorBR
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Door/" + doorBR);} }

                public GameObject GetWindowBR
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Window/" + windowBR);} }

                public GameObject GetDoorFL
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Door/" + doorFL);} }

                public GameObject GetWindowFL
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Window/" + windowFL);} }

                public GameObject GetDoorFR
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Door/" + doorFR);} }

                public GameObject GetWindowFR
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Window/" + windowFR);} }

                /// <summary>
                /// Both mirrors share the "/Mirror/" folder and differ only in the name field used.
                /// </summary>
                public GameObject GetMirrorR
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Mirror/" + mirrorR);} }

                public GameObject GetMirrorL
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Mirror/" + mirrorL);} }

                /// <summary>
                /// Uses the "/Light/" folder and the field named Light as the prefab name.
                /// </summary>
                public GameObject GetLight
                {
                    get { return GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Light/" + Light); } }
				#endregion

				#region Car Repair
                /// <summary>
                /// Fraction of full health, 0.45 for 45 of 100; the int is cast to float first so
                /// the division keeps the fraction.
                /// </summary>
                public float HealthState
                {
                    get
                    {
                        return (float)curHealth / defaultHealth;
                    }
                }

                /// <summary>
                /// Adds the health regained while repairing to HealthState and clamps to 0..1.
                /// Minutes * 60 / 100 / CanPlayAfterFullRepairValue is the seconds needed per
                /// percent point. With 5 minutes and a value of 1 that is 3 seconds, so 30 seconds
                /// restores 10 points and 0.45 reads as 0.55. If the repair minutes are 0 while
                /// time has passed, the float division gives infinity, which clamps to 1.
                /// </summary>
                public float HealthStateInGarage
                {
                    get
                    {
						return Mathf.Clamp(SecondsPastForFullRepair == 0 ? HealthState : HealthState + SecondsPastForFullRepair / (PriceToMinutesForFullRepair * 60f / 100f / CanPlayAfterFullRepairValue) / 100f, 0f, 1f);
                    }
                }

				/// <summary>
				/// True for any missing health, even one point.
				/// </summary>
				public bool NeedToFix
                {
                    get
                    {
                        return curHealth < defaultHealth;
                    }
                }

				/// <summary>
				/// Uses twice the shared threshold, so it turns true before ForceToFix does.
				/// </summary>
				public bool CloseToFix
				{
					get
					{
						return HealthState * 100 < DatabaseManager.Instance.VehiclesData.healthPercentForforceRepair * 2;
					}
				}

				public bool ForceToFix
				{
					get
					{
						return HealthState * 100 < DatabaseManager.Instance.VehiclesData.healthPercentForforceRepair;
					}
				}

				/// <summary>
				/// Same test as ForceToFix but on the garage estimate, so it can turn false during
				/// a repair before curHealth itself changes.
				/// </summary>
				public bool ForceToFixInGarage
				{
					get
					{
						return HealthStateInGarage * 100 < DatabaseManager.Instance.VehiclesData.healthPercentForforceRepair;
					}
				}

				/// <summary>
				/// Saved and loaded by Json; SecondsPastForFullRepair measures elapsed time from
				/// it.
				/// </summary>
				public DateTime startRepairingTime { get; set; }

				public bool repairing { get; private set; }

				public bool CanPlayAfterFullRepair { get; set; }

				/// <summary>
				/// Divisor for all repair timings: 1 leaves them as computed, and when
				/// CanPlayAfterFullRepair is set the value of multiplyPriceMaxSpeed is used
				/// instead, so a larger value shortens the repair.
				/// </summary>
				public int CanPlayAfterFullRepairValue
				{
					get
					{
						if (CanPlayAfterFullRepair)
							return multiplyPriceMaxSpeed;
						else
							return 1;
					}
				}

				/// <summary>
				/// A vehicle is playable only when it is bought and is not held back waiting for a
				/// full repair.
				/// </summary>
				public bool CanPlayWithThis
				{
					get
					{
						return bought && !CanPlayAfterFullRepair;
					}
				}

				/// <summary>
				/// Integer division on the cached base price: 60000 / 200 = 300, / 60 = 5 minutes.
				/// Any base price below 12000, including the 0 it holds before PriceBase is read,
				/// gives 0.
				/// </summary>
				public int PriceToMinutesForFullRepair
                {
                    get
                    {
						return priceStaticBase / 200 / 60;
                    }
                }

				/// <summary>
				/// Whole seconds since startRepairingTime, using TimeAnticheat's Now rather than
				/// the system clock; 0 whenever repairing is false.
				/// </summary>
				public int SecondsPastForFullRepair
                {
                    get
                    {
						return repairing ? (int)(MonoBehaviourSingltonPersistantFull<TimeAnticheat>.Instance.Now() - startRepairingTime).TotalSeconds : 0;
                    }
                }

				public int SecondsNeedToRepair
                {
                    get
                    {
                        // The remaining minutes become seconds before the cast: 10 minutes at
                        // health 0.45 is 5.5, so 330 s. Integer division by
                        // CanPlayAfterFullRepairValue throws if that value is 0. This uses
                        // HealthState, not progress, so it is the total counted from the start of
                        // repair.
                        return (int)((PriceToMinutesForFullRepair - HealthState * PriceToMinutesForFullRepair) * 60) / CanPlayAfterFullRepairValue;
                    }
                }

				/// <summary>
				/// Total repair time minus time already spent; it goes negative once elapsed time
				/// passes the total, for example 330 - 400 = -70.
				/// </summary>
				public int SecondsLeftToRepair
				{
					get
					{
						return SecondsNeedToRepair - SecondsPastForFullRepair;
					}
				}

				/// <summary>
				/// SecondsLeftToRepair / 60 is integer division that truncates toward zero before
				/// FloorToInt sees it, and the +1 rounds up: 330 s gives 5 + 1 = 6 minutes, 0 s
				/// gives 1, and -70 s gives -1 + 1 = 0.
				/// </summary>
				public int MinutesLeftToRepairInt
                {
                    get
                    {
                        return Mathf.FloorToInt(SecondsLeftToRepair / 60) + 1 ;
                    }
                }

				/// <summary>
				/// Twelve percent of the cached base price, scaled by the health still missing in
				/// the garage estimate: with a base of 60000 and 0.45 health this is 7200 - 3240 =
				/// 3960, truncated to int.
				/// </summary>
				public int PriceToIncreaseFullRepair
                {
                    get
                    {
						return (int)(priceStaticBase * 0.12f - HealthStateInGarage * (priceStaticBase * 0.12f));
                    }
                }

				/// <summary>
				/// Converts the rounded-up minutes left into gems through
				/// CurrencyDataClass.GetMinutesToGem, so the cost drops as the repair runs.
				/// </summary>
				public int GemToRepairNow
				{
					get
					{
						return DatabaseManager.CurrencyDataClass.GetMinutesToGem(MinutesLeftToRepairInt);
					}
				}

				/// <summary>
				/// Compares the current gem balance with the gem cost worked out at this moment.
				/// </summary>
				public bool HaveGemForRepairNow
				{
					get
					{
						return DatabaseManager.Instance.CurrencyData.Gem >= GemToRepairNow;
					}
				}

				/// <summary>
				/// Only writes to the log; the price it prints is the cached priceStatic, not a
				/// freshly computed Price.
				/// </summary>
				public void LogHealthState ()
                {
                    Debug.Log("Name: " + name);
					Debug.Log("curHealth: " + curHealth + " / NeedToFix: " + NeedToFix + " / ForceToFix: " + ForceToFix + " / ForceToFixInGarage: " + ForceToFixInGarage);
					Debug.Log("Price: " + priceStatic + " / PriceToMinutesForFullRepair: " + PriceToMinutesForFullRepair + " / GemToRepairNow: " + GemToRepairNow + " / PriceToIncreaseFullRepair: " + PriceToIncreaseFullRepair);
					Debug.Log("repairing: " + repairing + " / CanPlayAfterFullRepair: " + CanPlayAfterFullRepair + " / startRepairingTime: " + startRepairingTime + " / SecondsPastForFullRepair: " + SecondsPastForFullRepair + " / SecondsLeftToRepair: " + SecondsLeftToRepair);
					// "Get Health From Repair" is the percent points regained so far, the same
					// term HealthStateInGarage adds before dividing by 100.
					Debug.Log("HealthState: " + HealthState + " / HealthStateInGarage: " + HealthStateInGarage + " / Get Health From Repair: " + SecondsPastForFullRepair / (PriceToMinutesForFullRepair * 60f / 100f / CanPlayAfterFullRepairValue) + "Pre Health Need Time: " + PriceToMinutesForFullRepair / 100f / CanPlayAfterFullRepairValue);
                }
				#endregion

				#region Car Tier
				/// <summary>
				/// Uniform scale on all three axes from tierScale; RootHeightOffset raises the root
				/// by a third of the growth, so a tierScale of 1.6 gives 0.2.
				/// </summary>
				public Vector3 TierScale { get { return Vector3.one * tierScale; } }
                public float RootHeightOffset { get { return (tierScale - 1) / 3; } }
                #endregion

                #region Functions
                /// <summary>
                /// Rebuilds the list with 22 entries in a fixed order: ParameterBase, then the
                /// selected level of the 12 upgrade and shield slots, then the selected item of 9
                /// customize slots. Clearing an existing list rather than appending keeps repeated
                /// calls from adding duplicate entries.
                /// </summary>
                public void InitParametersList()
                {
                    if (parameters == null)
                        parameters = new List<ParameterDataClass>();
                    else
                        parameters.Clear();

                    parameters.Add(ParameterBase);
                    parameters.Add(EngineUpgrade.GetUpgradeSelected.parameters);
                    parameters.Add(ECUUpgrade.GetUpgradeSelected.parameters);
                    parameters.Add(TurboChargeUpgrade.GetUpgradeSelected.parameters);
                    parameters.Add(BrakeDiskUpgrade.GetUpgradeSelected.parameters);
                    parameters.Add(GearBoxUpgrade.GetUpgradeSelected.parameters);
                    parameters.Add(NitroUpgrade.GetUpgradeSelected.parameters);
                    parameters.Add(TireUpgrade.GetUpgradeSelected.parameters);
					parameters.Add(FrontShieldUpgrade.GetUpgradeSelected.parameters);
					parameters.Add(SideShieldUpgrade.GetUpgradeSelected.parameters);
					parameters.Add(BackShieldUpgrade.GetUpgradeSelected.parameters);
					parameters.Add(BulletProofGlassUpgrade.GetUpgradeSelected.parameters);
					parameters.Add(PowerCageUpgrade.GetUpgradeSelected.parameters);
					parameters.Add(BodyColorCustomize.GetItemSelected.parameters);
					parameters.Add(RingCustomize.GetItemSelected.parameters);
					parameters.Add(RingColorCustomize.GetItemSelected.parameters);
					parameters.Add(SpoilerCustomize.GetItemSelected.parameters);
					parameters.Add(CarHeightCustomize.GetItemSelected.parameters);
					parameters.Add(ExhaustCustomize.GetItemSelected.parameters);
					parameters.Add(MirrorWindowCustomize.GetItemSelected.parameters);
					parameters.Add(SirenCustomize.GetItemSelected.parameters);
					parameters.Add(HornCustomize.GetItemSelected.parameters);
                }
				#endregion
			}
        }
    }
}
