using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
#if UNITY_ANDROID
#endif 

using PolicePatrol2.Core;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;

namespace PolicePatrol2
{
  public partial class DatabaseManager : MonoBehaviour
    {

        public partial class VehiclesDataClass : DBItem
        {

            public partial class VehicleDataClass : DBItem
            {
                public void InitParametersList(VehicleDataClass.PreviewItemEnum previewType)
                {
                    if (parametersPreview == null)
                    {
                        parametersPreview = new List<ParameterDataClass>();
                    }
                    else
                    {
                        parametersPreview.Clear();
                    }
                    parametersPreview.Add(ParameterBase);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.Engine ? EngineUpgrade.GetUpgradeSelected.parameters : EngineUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.ECU ? ECUUpgrade.GetUpgradeSelected.parameters : ECUUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.TurboCharge ? TurboChargeUpgrade.GetUpgradeSelected.parameters : TurboChargeUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.BrakeDisk ? BrakeDiskUpgrade.GetUpgradeSelected.parameters : BrakeDiskUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.GearBox ? GearBoxUpgrade.GetUpgradeSelected.parameters : GearBoxUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.Nitro ? NitroUpgrade.GetUpgradeSelected.parameters : NitroUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.Tire ? TireUpgrade.GetUpgradeSelected.parameters : TireUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.FrontShield ? FrontShieldUpgrade.GetUpgradeSelected.parameters : FrontShieldUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.SideShield ? SideShieldUpgrade.GetUpgradeSelected.parameters : SideShieldUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.BackShield ? BackShieldUpgrade.GetUpgradeSelected.parameters : BackShieldUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.BulletProofGlass ? BulletProofGlassUpgrade.GetUpgradeSelected.parameters : BulletProofGlassUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.PowerCage ? PowerCageUpgrade.GetUpgradeSelected.parameters : PowerCageUpgrade.GetUpgradePreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.Spoiler ? SpoilerCustomize.GetItemSelected.parameters : SpoilerCustomize.GetItemPreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.CarHeight ? CarHeightCustomize.GetItemSelected.parameters : CarHeightCustomize.GetItemPreviewSelected.parameters);
                    parametersPreview.Add(previewType != VehicleDataClass.PreviewItemEnum.Exhaust ? ExhaustCustomize.GetItemSelected.parameters : ExhaustCustomize.GetItemPreviewSelected.parameters);
                }
                public void ApplyRepairNow(bool free = false)
                {
                    if (!NeedToFix)
                    {
                        return;
                    }
                    if (!DatabaseManager.Instance.VehiclesData.alwaysRepair && !free)
                    {
                        if (DatabaseManager.Instance.CurrencyData.Gem < GemToRepairNow)
                        {
                            UIHelper.Instance.ShowPopUpNeededCurrency();
                            return;
                        }
                        DatabaseManager.Instance.CurrencyData.AddGem(-GemToRepairNow, AnalyticsManager.ResourceItems.Repair, AnalyticsManager.ResourceID.Repair);
                    }
                    PlayerPrefs.SetInt(VehicleBoughtKEY + KEY + HealthKEY, curHealth = defaultHealth);
                    PlayerPrefs.DeleteKey(RepairingKEYFull);
                    PlayerPrefs.DeleteKey(CanPlayAfterFullRepairKEYFull);
                    ApplyDefaultRepair();
                }
                public void ApplyIncreaseRepairTime()
                {
                    if (!NeedToFix)
                    {
                        return;
                    }
                    if (DatabaseManager.Instance.CurrencyData.Coin < PriceToIncreaseFullRepair)
                    {
                        UIHelper.Instance.ShowPopUpNeededCurrency();
                        return;
                    }
                    if (repairing)
                    {
                        ApplyDefaultRepair();
                    }
                    CanPlayAfterFullRepair = true;
                    PlayerPrefs.SetString(CanPlayAfterFullRepairKEYFull, CanPlayAfterFullRepair.ToString());
                    DatabaseManager.Instance.CurrencyData.AddCoin(-PriceToIncreaseFullRepair, AnalyticsManager.ResourceItems.Repair, AnalyticsManager.ResourceID.Repair);
                    StartRepair(false);
                }
                public void ApplyDefaultRepair()
                {
                    if (!repairing)
                    {
                        return;
                    }
                    PlayerPrefs.SetInt(VehicleBoughtKEY + KEY + HealthKEY, curHealth = Mathf.Clamp(Mathf.CeilToInt(HealthStateInGarage * defaultHealth), 0, defaultHealth));
                    repairing = CanPlayAfterFullRepair = false;
                    PlayerPrefs.DeleteKey(RepairingKEYFull);
                    PlayerPrefs.DeleteKey(CanPlayAfterFullRepairKEYFull);
                }
                public void StartRepair(bool onlyOnForce = false)
                {
                    if (onlyOnForce && !ForceToFix)
                    {
                        return;
                    }
                    if (!repairing)
                    {
                        repairing = true;
                        startRepairingTime = TimeAnticheat.Instance.Now();
                        PlayerPrefs.SetString(RepairingKEYFull, startRepairingTime.ToString());
                    }
                }
                public void CheckRepairing()
                {
                    repairing = PlayerPrefs.HasKey(RepairingKEYFull);
                    if (repairing)
                    {
                        startRepairingTime = DateTime.Parse(PlayerPrefs.GetString(RepairingKEYFull));
                        if (SecondsLeftToRepair <= 0)
                        {
                            ApplyDefaultRepair();
                        }
                    }
                    else
                    {
                        PlayerPrefs.DeleteKey(CanPlayAfterFullRepairKEYFull);
                        if (ForceToFix)
                        {
                            StartRepair();
                        }
                    }
                }

                #region Nearly all parameters about the car instanse

                public GameObject GetNitroPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Nitro/" + NitroUpgrade.GetUpgradeSelected.prefabAddress); } }
                public GameObject GetPreviewNitroPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Nitro/" + NitroUpgrade.GetUpgradePreviewSelected.prefabAddress); } }

                public GameObject GetTirePrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Tire/" + TireUpgrade.GetUpgradeSelected.prefabAddress); } }
                public GameObject GetPreviewTirePrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Tire/" + TireUpgrade.GetUpgradePreviewSelected.prefabAddress); } }
                public GameObject GetShieldFrontPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/ShieldFront/" + FrontShieldUpgrade.GetUpgradeSelected.prefabAddress); } }
                public GameObject GetShieldSidePrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/ShieldSide/" + SideShieldUpgrade.GetUpgradeSelected.prefabAddress); } }
                public GameObject GetShieldBackPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/ShieldBack/" + BackShieldUpgrade.GetUpgradeSelected.prefabAddress); } }
                public GameObject GetPreviewShieldFrontPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/ShieldFront/" + FrontShieldUpgrade.GetUpgradePreviewSelected.prefabAddress); } }
                public GameObject GetPreviewShieldSidePrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/ShieldSide/" + SideShieldUpgrade.GetUpgradePreviewSelected.prefabAddress); } }
                public GameObject GetPreviewShieldBackPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/ShieldBack/" + BackShieldUpgrade.GetUpgradePreviewSelected.prefabAddress); } }

                public Material GetBodyColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + prefabAddress + "/BodyColor/" + BodyColorCustomize.GetItemSelected.itemAddress); } }
                public GameObject GetRingPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Ring/" + RingCustomize.GetItemSelected.itemAddress); } }
                public Material GetRingColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/RingColor/" + RingColorCustomize.GetItemSelected.itemAddress); } }
                public Material GetShieldColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/ShieldColor/" + ShieldColorCustomize.GetItemSelected.itemAddress); } }
                public Material GetSirenColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/SirenColor/" + SirenColorCustomize.GetItemSelected.itemAddress); } }
                public GameObject GetSpoilerPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Spoiler/" + SpoilerCustomize.GetItemSelected.itemAddress); } }
                public GameObject GetExhaustPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Exhaust/" + ExhaustCustomize.GetItemSelected.itemAddress); } }
                public GameObject GetMirrorWindowPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Mirror/" + MirrorWindowCustomize.GetItemSelected.itemAddress); } }
                public GameObject GetSirenPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Siren/" + SirenCustomize.GetItemSelected.itemAddress); } }
                public GameObject GetHornPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Horn/" + HornCustomize.GetItemSelected.itemAddress); } }

                public Material GetPreviewBodyColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + prefabAddress + "/BodyColor/" + BodyColorCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewRingPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Ring/" + RingCustomize.GetItemPreviewSelected.itemAddress); } }
                public Material GetPreviewRingColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/RingColor/" + RingColorCustomize.GetItemPreviewSelected.itemAddress); } }
                public Material GetPreviewShieldColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/ShieldColor/" + ShieldColorCustomize.GetItemPreviewSelected.itemAddress); } }
                public Material GetPreviewSirenColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/SirenColor/" + SirenColorCustomize.GetItemPreviewSelected.itemAddress); } }
                public Material GetPreviewHornColorPrefab { get { return this.GetItemWithQuality<Material>(GarageCarAddress + customizeColorAddress + "/HornColor/" + HornCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewSpoilerPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Spoiler/" + SpoilerCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewExhaustPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Exhaust/" + ExhaustCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewMirrorWindowPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Mirror/" + MirrorWindowCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewSirenPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Siren/" + SirenCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewHornPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Horn/" + HornCustomize.GetItemPreviewSelected.itemAddress); } }
                public GameObject GetPreviewLightPrefab { get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Light/" + SirenCustomize.GetItemPreviewSelected.itemAddress); } }

                #region Parameters for each car instance
                public float MaxSpeed
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].maxSpeed;
                        }
                        return total;
                    }
                }

                public float MaxSpeedPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].maxSpeed;
                        }
                        return total;
                    }
                }

                public float MaxSpeedNitro
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].maxSpeedNitro;
                        }
                        return total;
                    }
                }

                public float MaxSpeedNitroPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].maxSpeedNitro;
                        }
                        return total;
                    }
                }

                public float DriftEffeciency
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].driftEffeciency;
                        }
                        return total;
                    }
                }

                public float DriftEffeciencyPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].driftEffeciency;
                        }
                        return total;
                    }
                }

                public float CarPower
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].carPower;
                        }
                        return total;
                    }
                }

                public float CarPowerPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].carPower;
                        }
                        return total;
                    }
                }

                public float ShiftPower
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].shiftPower;
                        }
                        return total;
                    }
                }

                public float ShiftPowerPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].shiftPower;
                        }
                        return total;
                    }
                }

                public int HandBrake
                {
                    get
                    {
                        int total = 0;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].handBrake;
                        }
                        return total;
                    }
                }

                public int HandBrakePreview
                {
                    get
                    {
                        int total = 0;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].handBrake;
                        }
                        return total;
                    }
                }

                public int AutoBrake
                {
                    get
                    {
                        int total = 0;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].autoBrake;
                        }
                        return total;
                    }
                }

                public int AutoBrakePreview
                {
                    get
                    {
                        int total = 0;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].autoBrake;
                        }
                        return total;
                    }
                }

                public float NitroTime
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].nitroTime;
                        }
                        return total;
                    }
                }

                public float NitroTimePreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].nitroTime;
                        }
                        return total;
                    }
                }

                public float NitroCoolTime
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].nitroCoolTime;
                        }
                        return total;
                    }
                }

                public float NitroCoolTimePreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].nitroCoolTime;
                        }
                        return total;
                    }
                }

                public float ShieldPowerFront
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].shieldPowerFront;
                        }
                        return total;
                    }
                }

                public float ShieldPowerFrontPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].shieldPowerFront;
                        }
                        return total;
                    }
                }

                public float ShieldPowerSide
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].shieldPowerSide;
                        }
                        return total;
                    }
                }

                public float ShieldPowerSidePreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].shieldPowerSide;
                        }
                        return total;
                    }
                }

                public float ShieldPowerBack
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].shieldPowerBack;
                        }
                        return total;
                    }
                }

                public float ShieldPowerBackPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].shieldPowerBack;
                        }
                        return total;
                    }
                }

                public float GearEffeciency
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].gearEffeciency;
                        }
                        return total;
                    }
                }

                public float GearEffeciencyPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].gearEffeciency;
                        }
                        return total;
                    }
                }

                public float MaxSteerAngle
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].maxSteerAngle;
                        }
                        return total;
                    }
                }

                public float MaxSteerAnglePreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].maxSteerAngle;
                        }
                        return total;
                    }
                }

                public float WheelDistance
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].wheelDistance;
                        }
                        return total;
                    }
                }

                public float WheelDistancePreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].wheelDistance;
                        }
                        return total;
                    }
                }

                public float CagePower
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].cagePower;
                        }
                        return total;
                    }
                }

                public float CagePowerPreview
                {
                    get
                    {
                        float total = 0f;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].cagePower;
                        }
                        return total;
                    }
                }

                public int AntiBullet
                {
                    get
                    {
                        int total = 0;
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            total += parameters[i].antiBullet;
                        }
                        return total;
                    }
                }

                public int AntiBulletPreview
                {
                    get
                    {
                        int total = 0;
                        for (int i = 0; i < parametersPreview.Count; i++)
                        {
                            total += parametersPreview[i].antiBullet;
                        }
                        return total;
                    }
                }

                public float MaxSpeedTotal { get { return MaxSpeed + ParameterBase.bodyPower * -0.05f + ShieldPowerFront * -0.6f + ShieldPowerSide * -0.5f + ShieldPowerBack * -0.4f + DriftEffeciency * 5f + ParameterBase.enterDriftTime + AutoBrake * -0.001f; } }
                public float MaxSpeedTotalPreview { get { return MaxSpeedPreview + ParameterBase.bodyPower * -0.05f + ShieldPowerFrontPreview * -0.6f + ShieldPowerSidePreview * -0.5f + ShieldPowerBackPreview * -0.4f + DriftEffeciencyPreview * 5f + ParameterBase.enterDriftTime + AutoBrakePreview * -0.001f; } }
                public float AccUI { get { return CarPower + ParameterBase.gears[1] * 10f + ShieldPowerFront * -5f + ShieldPowerSide * -5f + ShieldPowerBack * -10f + GearEffeciency * 10f; } }
                public float AccUIPreview { get { return CarPowerPreview + ParameterBase.gears[1] * 10f + ShieldPowerFrontPreview * -5f + ShieldPowerSidePreview * -5f + ShieldPowerBackPreview * -10f + GearEffeciencyPreview * 10f; } }
                public float PowerUI { get { return ParameterBase.bodyPower + ShieldPowerFront + ShieldPowerSide + ShieldPowerBack + AntiBullet + CagePower; } }
                public float PowerUIPreview { get { return ParameterBase.bodyPower + ShieldPowerFrontPreview + ShieldPowerSidePreview + ShieldPowerBackPreview + AntiBulletPreview + CagePowerPreview; } }
                public float BrakeUI { get { return HandBrake; } }
                public float BrakeUIPreview { get { return HandBrakePreview; } }
                public float NOSUI { get { return ShiftPower + MaxSpeedNitro / 10f + NitroTime * 10f + NitroCoolTime * -5f; } }
                public float NOSUIPreview { get { return ShiftPowerPreview + MaxSpeedNitroPreview / 10f + NitroTimePreview * 10f + NitroCoolTimePreview * -5f; } }
                public float ControlUI { get { return MaxSteerAngle + DriftEffeciency * 10f + WheelDistance * -20f + ParameterBase.enterDriftTime; } }
                public float ControlUIPreview { get { return MaxSteerAnglePreview + DriftEffeciencyPreview * 10f + WheelDistancePreview * -20f + ParameterBase.enterDriftTime; } }
                #endregion

                #endregion

                public void SaveHealth()
                {
                    PlayerPrefs.SetInt(VehicleBoughtKEY + KEY + HealthKEY, curHealth);
                }

                public string GetBoughtKey
                {
                    get { return VehicleBoughtKEY + KEY; }
                }
                public void Save()
                {
                    string boughtKEYKey = VehicleBoughtKEY + KEY;
                    string unlockedKEYKey = VehicleUnlockLevelKEY + KEY;
                    PlayerPrefsHelper.SetBool(boughtKEYKey, bought);
                    PlayerPrefsHelper.SetBool(unlockedKEYKey, unlockedLevel);
                    PlayerPrefs.SetInt(boughtKEYKey + HealthKEY, curHealth);
                    EngineUpgrade.Save(boughtKEYKey);
                    ECUUpgrade.Save(boughtKEYKey);
                    TurboChargeUpgrade.Save(boughtKEYKey);
                    BrakeDiskUpgrade.Save(boughtKEYKey);
                    GearBoxUpgrade.Save(boughtKEYKey);
                    NitroUpgrade.Save(boughtKEYKey);
                    TireUpgrade.Save(boughtKEYKey);
                    FrontShieldUpgrade.Save(boughtKEYKey);
                    SideShieldUpgrade.Save(boughtKEYKey);
                    BackShieldUpgrade.Save(boughtKEYKey);
                    BulletProofGlassUpgrade.Save(boughtKEYKey);
                    PowerCageUpgrade.Save(boughtKEYKey);
                    MirrorWindowCustomize.Save(boughtKEYKey);
                    BodyColorCustomize.Save(boughtKEYKey);
                    RingCustomize.Save(boughtKEYKey);
                    RingColorCustomize.Save(boughtKEYKey);
                    ShieldColorCustomize.Save(boughtKEYKey);
                    SirenColorCustomize.Save(boughtKEYKey);
                    SpoilerCustomize.Save(boughtKEYKey);
                    CarHeightCustomize.Save(boughtKEYKey);
                    ExhaustCustomize.Save(boughtKEYKey);
                    MirrorWindowCustomize.Save(boughtKEYKey);
                    SirenCustomize.Save(boughtKEYKey);
                    HornCustomize.Save(boughtKEYKey);
                    InitParametersList();
                }
                public void Load()
                {
                    string boughtKEYKey = VehicleBoughtKEY + KEY;
                    string unlockedKEYKey = VehicleUnlockLevelKEY + KEY;
                    PlayerPrefsHelper.GetBool(boughtKEYKey, ref bought);
                    PlayerPrefsHelper.GetBool(unlockedKEYKey, ref unlockedLevel);
                    EngineUpgrade.Load(boughtKEYKey);
                    ECUUpgrade.Load(boughtKEYKey);
                    TurboChargeUpgrade.Load(boughtKEYKey);
                    BrakeDiskUpgrade.Load(boughtKEYKey);
                    GearBoxUpgrade.Load(boughtKEYKey);
                    NitroUpgrade.Load(boughtKEYKey);
                    TireUpgrade.Load(boughtKEYKey);
                    FrontShieldUpgrade.Load(boughtKEYKey);
                    SideShieldUpgrade.Load(boughtKEYKey);
                    BackShieldUpgrade.Load(boughtKEYKey);
                    BulletProofGlassUpgrade.Load(boughtKEYKey);
                    PowerCageUpgrade.Load(boughtKEYKey);
                    MirrorWindowCustomize.Load(boughtKEYKey);
                    BodyColorCustomize.Load(boughtKEYKey);
                    RingCustomize.Load(boughtKEYKey);
                    RingColorCustomize.Load(boughtKEYKey);
                    ShieldColorCustomize.Load(boughtKEYKey);
                    SirenColorCustomize.Load(boughtKEYKey);
                    SpoilerCustomize.Load(boughtKEYKey);
                    CarHeightCustomize.Load(boughtKEYKey);
                    ExhaustCustomize.Load(boughtKEYKey);
                    MirrorWindowCustomize.Load(boughtKEYKey);
                    SirenCustomize.Load(boughtKEYKey);
                    HornCustomize.Load(boughtKEYKey);
                    InitParametersList();
                    priceStatic = Price;
                    priceStaticBase = PriceBase;
                    curHealth = PlayerPrefs.GetInt(boughtKEYKey + HealthKEY, defaultHealth);
                    if (PlayerPrefs.HasKey(CanPlayAfterFullRepairKEYFull))
                    {
                        CanPlayAfterFullRepair = bool.Parse(PlayerPrefs.GetString(boughtKEYKey + CanPlayAfterFullRepairKEY));
                    }
                    CheckRepairing();
                }

                public GameObject GetVehicle
                {
                    get { return this.GetItemWithQuality<GameObject>(GarageCarAddress + prefabAddress + "/Body/" + bodyName); }
                }

                public Mesh GetCollisionMesh
                {
                    get { return collisionMesh; }
                }
            }
        }
    }
}
