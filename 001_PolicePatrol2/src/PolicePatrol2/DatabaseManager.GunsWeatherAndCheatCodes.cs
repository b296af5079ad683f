/*
 * Holds the persisted player-data sections of the database manager: gun ownership and upgrade
 * tiers, weather presets, local and online cheat codes, and chapter and level progress. Each data
 * section writes its fields to PlayerPrefs under keys built from fixed prefixes plus an item key
 * or name. A Json property flattens the same progress into a small serializable class. GetData
 * wraps that JSON with the section's key as an ExtraData pair. The Json setters write back into
 * arrays that configuration has already filled, matching entries by position or by code text, so
 * those arrays must exist before any JSON is applied. Gun upgrades and cheat-code rewards change
 * the player's currency through DatabaseManager.Instance.CurrencyData.
 */
using System;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.Core.Server;
using SleekRender;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        #region Gun
        public partial class GunsDataClass : DBItem
        {
            [SerializeField] private float minFireRange = 20;

            #region Server

            /// <summary>
            /// Only progress goes into the JSON: the selected index, three flags per gun and the
            /// current tier index of each of the five stats. Names, prices and tier tables stay in
            /// configuration.
            /// </summary>
            public string Json
            {
                get
                {
                    var jsonClass = new JsonClass();

                    jsonClass.indexSelected = indexSelected;
                    
                    // One entry per configured gun, in the same order, so the stored position is
                    // what ties an entry back to its gun.
                    jsonClass.Guns = new JsonClass.GunClass[Guns.Length];
                    for (int i = 0; i < Guns.Length; i++)
                    {
                        jsonClass.Guns[i] = new JsonClass.GunClass();

                        jsonClass.Guns[i].bought = Guns[i].bought;
                        jsonClass.Guns[i].unlockedLevel = Guns[i].unlockedLevel;
                        jsonClass.Guns[i].visible = Guns[i].visible;
                        jsonClass.Guns[i].Power = Guns[i].Power.indexNow;
                        jsonClass.Guns[i].Rate = Guns[i].Rate.indexNow;
                        jsonClass.Guns[i].ReloadTime = Guns[i].ReloadTime.indexNow;
                        jsonClass.Guns[i].Range = Guns[i].Range.indexNow;
                        jsonClass.Guns[i].Clipsize = Guns[i].Clipsize.indexNow;
                    }
                    
                    return JsonUtility.ToJson(jsonClass);
                }
                set
                {
                    // JsonUtility returns null for input it cannot map to JsonClass; in that case
                    // the current state is left untouched.
                    var jsonClass= JsonUtility.FromJson<JsonClass>(value);
                    if(jsonClass == null) return;

                    indexSelected = jsonClass.indexSelected;

                    // Entries are applied by position, so Guns must hold at least as many guns as
                    // the stored JSON, in the same order as when it was written.
                    for (int i = 0; i < jsonClass.Guns.Length; i++)
                    {
                        Guns[i].bought = jsonClass.Guns[i].bought;
                        Guns[i].unlockedLevel = jsonClass.Guns[i].unlockedLevel;
                        Guns[i].visible = jsonClass.Guns[i].visible;
                        
                        // InitIndexNow sets the tier index directly, with no range check and no
                        // coin charge, so a restored index must fit the configured Upgrades array.
                        Guns[i].Power.InitIndexNow(jsonClass.Guns[i].Power);
                        Guns[i].Rate.InitIndexNow(jsonClass.Guns[i].Rate);
                        Guns[i].ReloadTime.InitIndexNow(jsonClass.Guns[i].ReloadTime);
                        Guns[i].Range.InitIndexNow(jsonClass.Guns[i].Range);
                        Guns[i].Clipsize.InitIndexNow(jsonClass.Guns[i].Clipsize);
                    }
                }
            }

            /// <summary>
            /// Pairs the section key with the JSON built at the moment of access, so each read
            /// serializes the guns again.
            /// </summary>
            public ExtraData GetData => new ExtraData() {key = JsonKEY, value = Json};

            #endregion

            #region GunDataClass

            /// <summary>
            /// One gun's configuration and progress. The five stat containers each keep their own
            /// tier table and current index, and Save, Load and DelateKEYS derive every PlayerPrefs
            /// key from KEY.
            /// </summary>
            [Serializable]
            public class GunDataClass : DBItem
            {
                /// <summary>
                /// One upgrade tier: the stat value at that tier, the coin price to reach it, and a
                /// lock flag.
                /// </summary>
                [Serializable]
                public class ItemDataClass<T>
                {
                    public T value;
                    public int price;
                    public bool _lock;
                }
                
                /// <summary>
                /// Generic tier ladder for one gun stat. indexNow points into Upgrades, and each
                /// step up costs the price of the tier being entered. The current index is
                /// persisted under the gun key, then the subclass Key, then "_Index".
                /// </summary>
                [Serializable]
                public abstract class UpgradeClassData<T1, T2> where T1 : struct where T2 : ItemDataClass<T1>
                {
                    /// <summary>
                    /// Empty here; each stat subclass overrides it so the five stats of one gun get
                    /// distinct PlayerPrefs keys.
                    /// </summary>
                    protected virtual string Key =>  "";
                    private const string indexKEY = "_Index";

                    /// <summary>
                    /// Ordered from the starting tier at index 0 to the highest tier at the last
                    /// index.
                    /// </summary>
                    public T2[] Upgrades;

                    /// <summary>
                    /// True while a higher tier exists. With 4 tiers and indexNow 2, 2 &lt; 3
                    /// allows one more step; at indexNow 3 no further upgrade is allowed.
                    /// </summary>
                    public virtual bool allowUpgrade => indexNow < Upgrades.Length - 1;

                    /// <summary>
                    /// Returns true only when the index advanced and coins were spent. If the stat
                    /// is already at the top tier or the player is short of coins, it returns false
                    /// and nothing changes.
                    /// </summary>
                    public virtual bool Upgrade()
                    {
                        if (!allowUpgrade) return false;
                        
                        // Checks the price of the tier being entered against the current coin
                        // balance. With 600 coins and a next price of 500 the upgrade proceeds;
                        // with 400 it does not.
                        if (Upgrades[indexNow + 1].price <= DatabaseManager.Instance.CurrencyData.Coin)
                        {
                            // The index is raised first, so Upgrades[indexNow] below is the newly
                            // reached tier and its price is the one deducted.
                            indexNow++;
                            DatabaseManager.Instance.CurrencyData.AddCoin(-Upgrades[indexNow].price,
                                AnalyticsManager.ResourceItems.GunUpgrade,
                                AnalyticsManager.ResourceID.GunUpgrade);

                            return true;
                        }

                        return false;
                    }

                    /// <summary>
                    /// Current tier entry, read each time from the live index.
                    /// </summary>
                    public T2 Now => Upgrades[indexNow];
                    /// <summary>
                    /// Only within range while allowUpgrade is true; at the top tier indexNow + 1
                    /// points past the end of Upgrades.
                    /// </summary>
                    public T2 NextUpgrade => Upgrades[indexNow+1];
                    
                    /// <summary>
                    /// Writable only through Upgrade, Load, InitIndexNow and SetToLast, so outside
                    /// code cannot move a tier without going through one of them.
                    /// </summary>
                    public int indexNow { get; private set; }

                    /// <summary>
                    /// For a gun whose KEY is "NEW_GUN", the power stat is stored under
                    /// "NEW_GUN_Power_Index".
                    /// </summary>
                    public virtual void Save(string keyNameGun)
                    {
                        PlayerPrefs.SetInt(keyNameGun + Key + indexKEY, indexNow);
                    }

                    /// <summary>
                    /// PlayerPrefs.GetInt returns 0 when the key is absent, so a stat with nothing
                    /// saved starts at the first tier.
                    /// </summary>
                    public virtual void Load(string keyNameGun)
                    {
                        indexNow = PlayerPrefs.GetInt(keyNameGun + Key + indexKEY);

                    }

                    /// <summary>
                    /// Removes only this stat's index key. After that, Load falls back to tier 0.
                    /// </summary>
                    public virtual void DeleteKEY(string keyNameGun)
                    {
                        PlayerPrefs.DeleteKey(keyNameGun + Key + indexKEY);
                    }
                    /// <summary>
                    /// Direct assignment, used when restoring from JSON and when building guns from
                    /// stored indexes. The caller is responsible for keeping the value inside
                    /// Upgrades.
                    /// </summary>
                    public void InitIndexNow(int index)
                    {
                        indexNow = index;
                    }

                    #region Override Operator

                    /// <summary>
                    /// Lets a stat container be cast straight to its current tier entry.
                    /// </summary>
                    public static explicit operator ItemDataClass<T1>(UpgradeClassData<T1,T2> value) => value.Now;

                    #endregion

                    /// <summary>
                    /// Jumps to the top tier without charging coins, which leaves allowUpgrade
                    /// false.
                    /// </summary>
                    public void SetToLast()
                    {
                        indexNow = Upgrades.Length - 1;
                    }
                }

                /// <summary>
                /// Integer damage tiers, persisted under the "_Power" key part.
                /// </summary>
                [Serializable]
                public class PowerClassData : UpgradeClassData<int, PowerClassData.PowerItemDataClass>
                {
                    protected override string Key => "_Power";

                    [Serializable]
                    public class PowerItemDataClass : ItemDataClass<int>
                    {

                    }
                }
                /// <summary>
                /// Fire-rate tiers with float values, persisted under the "_Rate" key part.
                /// </summary>
                [Serializable]
                public class RateClassData : UpgradeClassData<float, RateClassData.RateItemDataClass>
                {
                    protected override string Key => "_Rate";

                    [Serializable]
                    public class RateItemDataClass : ItemDataClass<float>
                    {

                    }
                }
                /// <summary>
                /// Reload tiers with float values, persisted under the "_Reload" key part.
                /// </summary>
                [Serializable]
                public class ReloadTimeClassData : UpgradeClassData<float, ReloadTimeClassData.ReloadItemDataClass>
                {
                    protected override string Key => "_Reload";

                    [Serializable]
                    public class ReloadItemDataClass : ItemDataClass<float>
                    {
                        
                    }
                }
                /// <summary>
                /// Range tiers with float values, persisted under the "_Range" key part.
                /// </summary>
                [Serializable]
                public class RangeClassData : UpgradeClassData<float, RangeClassData.RangeItemDataClass>
                {
                    protected override string Key => "_Range";

                    [Serializable]
                    public class RangeItemDataClass : ItemDataClass<float>
                    {

                    }
                }
                /// <summary>
                /// Integer magazine-size tiers, persisted under the "_Clipsize" key part.
                /// </summary>
                [Serializable]
                public class ClipsizeClassData : UpgradeClassData<int, ClipsizeClassData.ClipsizeItemDataClass>
                {
                    protected override string Key => "_Clipsize";

                    [Serializable]
                    public class ClipsizeItemDataClass : ItemDataClass<int>
                    {
                        
                    }
                }


                #region variable

                public string name = "new Gun";
                public string persianName;

                /// <summary>
                /// Base of every PlayerPrefs key for this gun, so two guns sharing a KEY would
                /// overwrite each other's saved state.
                /// </summary>
                public string KEY = "NEW_GUN";
                public string prefabAddress;
                public AudioClip ShotClip;

                public PowerClassData Power;
                public RateClassData Rate;
                public ReloadTimeClassData ReloadTime;
                public RangeClassData Range;
                public ClipsizeClassData Clipsize;
                
                public Sprite aimTargetSpr;
                public bool visible = true;

                /// <summary>
                /// Prefix of the unlock flag key, kept separate from the bought flag, which is
                /// stored under the bare KEY.
                /// </summary>
                private const string GunUnlockLevelKEY = "GunUnlockLevel_";

                public bool unlockedLevel;
                public int levelNeeded;
                public int gemNeeded;
                public bool bought;
                public int price;
                
                public Sprite splash;

                #endregion

                public GunDataClass()
                {
                    
                }

                /// <summary>
                /// Creates empty stat containers and sets only their indexes. Their Upgrades arrays
                /// stay unassigned, so Now, NextUpgrade and Upgrade cannot be used until tier
                /// tables are supplied.
                /// </summary>
                public GunDataClass(int powerIndex, int rateIndex, int reloadTimeIndex, int rangeIndex, int clipSizeIndex) 
                {
                    Power = new PowerClassData();
                    Rate = new RateClassData();
                    ReloadTime = new ReloadTimeClassData();
                    Range = new RangeClassData();
                    Clipsize = new ClipsizeClassData();
                    Power.InitIndexNow(powerIndex);
                    Rate.InitIndexNow(rateIndex);
                    ReloadTime.InitIndexNow(reloadTimeIndex);
                    Range.InitIndexNow(rangeIndex);
                    Clipsize.InitIndexNow(clipSizeIndex);
                }

                /// <summary>
                /// Loads from Resources on every access, using GunAddress joined with prefabAddress
                /// as the path.
                /// </summary>
                public GameObject Prefab => Resources.Load<GameObject>(GunAddress + prefabAddress);
                /// <summary>
                /// Loads the same prefab and returns its first child, so the prefab must have at
                /// least one child object.
                /// </summary>
                public GameObject PrefabMesh => Resources.Load<GameObject>(GunAddress + prefabAddress).transform.GetChild(0).gameObject;

                #region Function

                /// <summary>
                /// Writes the three flags and then the five stat indexes; Load and DelateKEYS use
                /// exactly the same key set.
                /// </summary>
                public void Save()
                {
                    var unlockLevelKEYNow = GunUnlockLevelKEY + KEY;
                    
                    // The bought flag uses the bare KEY as its key name.
                    PlayerPrefsHelper.SetBool(KEY, bought); // Bought
                    PlayerPrefsHelper.SetBool(unlockLevelKEYNow, unlockedLevel); // UnlockLevel
                    PlayerPrefsHelper.SetBool(KEY + VisibleKEY, visible); // Visible
                    
                    Power.Save(KEY); //Power
                    Rate.Save(KEY); //Rate
                    ReloadTime.Save(KEY); //ReloadTimeIndex
                    Range.Save(KEY); //Range
                    Clipsize.Save(KEY); //Clipsize
                }
                /// <summary>
                /// Reads back the keys written by Save. PlayerPrefsHelper.GetBool receives each
                /// field by ref, so the value is written into the field in place.
                /// </summary>
                public void Load()
                {
                    var unlockLevelKEYNow = GunUnlockLevelKEY + KEY;
                    
                    PlayerPrefsHelper.GetBool(KEY, ref bought);
                    PlayerPrefsHelper.GetBool(unlockLevelKEYNow, ref unlockedLevel);
                    
                    PlayerPrefsHelper.GetBool(KEY + VisibleKEY, ref visible);
                    
                    Power.Load(KEY); //Power
                    Rate.Load(KEY); //Rate
                    ReloadTime.Load(KEY); //ReloadTimeIndex
                    Range.Load(KEY); //Range
                    Clipsize.Load(KEY); //Clipsize
                }

                /// <summary>
                /// Clears every key that Save writes for this gun, including the five stat index
                /// keys.
                /// </summary>
                public void DelateKEYS()
                {
                    PlayerPrefs.DeleteKey(KEY);
                    PlayerPrefs.DeleteKey(GunUnlockLevelKEY + KEY);
                    PlayerPrefs.DeleteKey(KEY + VisibleKEY);
                    
                    Power.DeleteKEY(KEY);
                    Rate.DeleteKEY(KEY);
                    ReloadTime.DeleteKEY(KEY);
                    Range.DeleteKEY(KEY);
                    Clipsize.DeleteKEY(KEY);
                }

                #endregion
                
                #region Interface

                /// <summary>
                /// No setup is needed here; the method exists to meet the DBItem shape.
                /// </summary>
                public void Init()
                {
                }

                #endregion
            }

            #endregion

            #region CustomGun

            /// <summary>
            /// Describes a gun variant by a gun index plus one tier index per stat, and can build a
            /// usable GunDataClass from those numbers.
            /// </summary>
            [Serializable] public class CustomGunClass
            {
                public int index;
                
                
                public int powerIndex;
                public int rateIndex;
                public int reloadTimeIndex;
                public int rangeIndex;
                public int clipSizeIndex;

                /// <summary>
                /// Builds a new GunDataClass on every access. The stat containers share the tier
                /// arrays of the configured gun at index, but each container gets its own indexNow.
                /// Changing the custom gun's tiers therefore leaves the saved gun's progress alone.
                /// Fields that are not set here, such as name and KEY, keep their defaults.
                /// </summary>
                public GunDataClass Get
                {
                    get
                    {
                        var CustomGun = new GunDataClass()
                        {
                            Power = new GunDataClass.PowerClassData()
                            { Upgrades = DatabaseManager.Instance.GunsData.Guns[index].Power.Upgrades},
                            Rate = new GunDataClass.RateClassData()
                            { Upgrades = DatabaseManager.Instance.GunsData.Guns[index].Rate.Upgrades},
                            ReloadTime = new GunDataClass.ReloadTimeClassData()
                            { Upgrades = DatabaseManager.Instance.GunsData.Guns[index].ReloadTime.Upgrades},
                            Range = new GunDataClass.RangeClassData()
                            { Upgrades = DatabaseManager.Instance.GunsData.Guns[index].Range.Upgrades},
                            Clipsize = new GunDataClass.ClipsizeClassData()
                            { Upgrades = DatabaseManager.Instance.GunsData.Guns[index].Clipsize.Upgrades},
                        };
                        // Applied after the tier arrays are attached, so each index refers to the
                        // configured gun's tier table.
                        CustomGun.Power.InitIndexNow(powerIndex);
                        CustomGun.Rate.InitIndexNow(rateIndex);
                        CustomGun.ReloadTime.InitIndexNow(reloadTimeIndex);
                        CustomGun.Range.InitIndexNow(rangeIndex);
                        CustomGun.Clipsize.InitIndexNow(clipSizeIndex);

                        return CustomGun;
                    }
                }
            }

            #endregion
            
            /// <summary>
            /// Serialization shape for the Json property; stat fields hold tier indexes, not stat
            /// values.
            /// </summary>
            [Serializable]
            public class JsonClass
            {
                public int indexSelected;
                
                [Serializable]
                public class GunClass
                {
                    public bool bought;
                    public bool visible;
                    public bool unlockedLevel;
                    
                    public int Power;
                    public int Rate;
                    public int ReloadTime;
                    public int Range;
                    public int Clipsize;
                }

                public GunClass[] Guns;
            }
        }
       
        
        #endregion

        #region GunSelector

        /// <summary>
        /// Inspector-facing reference to a gun by its position in the gun list.
        /// </summary>
        [Serializable]
        public class GunSelectorClass
        {
            public int index;
            
            /// <summary>
            /// Goes through InstanceEditor, so it depends on that instance being available in the
            /// current context.
            /// </summary>
            public string Name => DatabaseManager.InstanceEditor.GunsData.GunsName[index];
            public GunsDataClass.GunDataClass Vehicle => DatabaseManager.InstanceEditor.GunsData.Guns[index];
        }

        #endregion
        
        #region WeatherSetting


        /// <summary>
        /// Inspector-configured weather preset: ambient, directional light, fog, post-processing
        /// and skybox settings, plus an optional special effect.
        /// </summary>
        [Serializable]
        public class WeatherDataClass
        {
            [SerializeField] private string name;
            
            [Space(5)]
            public WeatherEnum type;
            [Space(5)]
            public Color ambientColor = new Color(191, 209, 247, 255);
        
            [Separator("Directional Light")] 
            public Color directionalColor = new Color(223, 198, 166, 255);
            [Range(0, 10)]
            public float directionalIntensity = 1;
            public Vector3 directionalAngle = new Vector3(112, -45, 0);
            
            [Separator("Fog")] 
            public Color fogColor = new Color(121, 155, 189, 255);
            /// <summary>
            /// Fog range given as start and end distance, here 0 to 500 by default.
            /// </summary>
            public Vector2 fogRange = new Vector2(0, 500);
            [Space(5)] 
            public SleekRenderSettings PostProcessSetting;
            public Color SkyboxColor = Color.white;
            [Space(5)] 
            public Material SkyboxShader;
            [Space(5)] 
            public SpecialWeather specialWeather;

            /// <summary>
            /// Extra weather layered on a preset. Its percent chance is limited to 0–100 in the
            /// inspector, and its particle count is given as a min–max pair.
            /// </summary>
            [Serializable]
            public class SpecialWeather
            {
                public SpecialWeatherEnum specialWeather;
                [Range(0, 100)]
                public int SpecialWeatherChance;
                
                public int fogEndDistance = 300;
                public int newWeatherStateDuration;
                public Vector2Int minMaxParticle = new Vector2Int(1000, 3000);
                public Color specialMaterialColor;


                #region Lightning

                /// <summary>
                /// Probability from 0 to 1, in contrast with the 0–100 percent used for
                /// SpecialWeatherChance.
                /// </summary>
                [Range(0, 1)]
                public float lightningChance;
                
                #endregion
                
            }
        }

        #endregion
        
        #region CheatCode


        /// <summary>
        /// Tracks two kinds of cheat code. Local codes are configured in CheatCodes, each with its
        /// own used flag stored per name. Online codes used so far are kept as a string array in
        /// PlayerPrefs.
        /// </summary>
        [Serializable]
        public class LocalCheatCodeClass : DBItem
        {
            /// <summary>
            /// One redeemable local code. Used grants its rewards once and persists the used flag
            /// right away.
            /// </summary>
            [Serializable]
            public class CheatCodeClass
            {
                public string name;
                public string cheatCode;
                public bool used;
                public string message;
                
                /// <summary>
                /// Every entry is granted when the code is redeemed.
                /// </summary>
                [SerializeField] private RewardClass[] Rewards;
                
                [Serializable] public class RewardClass
                {
                    public enum TypeEnum
                    {
                        Coin,Gem,XP,VehicleUnlock,MiniGameUnlock
                    }

                    public int value;
                    public TypeEnum type;

                    /// <summary>
                    /// Coin and gem rewards pass the cheat-code analytics identifiers; XP is added
                    /// with the flag set to false.
                    /// </summary>
                    public void Get()
                    {
                        switch (type)
                        {
                            case TypeEnum.Coin:
                                DatabaseManager.Instance.CurrencyData.AddCoin(value,AnalyticsManager.ResourceItems.CheatCode, AnalyticsManager.ResourceID.Cheatcode);
                                break;
                            case TypeEnum.Gem:
                                DatabaseManager.Instance.CurrencyData.AddGem(value,AnalyticsManager.ResourceItems.CheatCode, AnalyticsManager.ResourceID.Cheatcode);
                                break;
                            case TypeEnum.XP:
                                DatabaseManager.Instance.CurrencyData.AddXP(value, false);
                                break;
                            case TypeEnum.VehicleUnlock:
                                break;
                            case TypeEnum.MiniGameUnlock:
                                break;
                        }
                    }
                }

                /// <summary>
                /// Returns false and grants nothing when the code was already used. Otherwise it
                /// grants all rewards, marks the code used and returns true.
                /// </summary>
                public bool Used()
                {
                    if(used) return false;
                    
                    foreach (var item in Rewards)
                    {
                        item.Get();
                    }

                    // Sets used and persists it in one statement, using the code's name as the key
                    // suffix. Lookups by Get, by contrast, compare the code text.
                    PlayerPrefsHelper.SetBool(LocalCheatCodeKEY + name, used = true);
                    
                    // Flushes PlayerPrefs to disk immediately, so the redemption survives even if
                    // the game quits before the next regular save.
                    PlayerPrefs.Save();

                    return true;
                }
            }
            /// <summary>
            /// Per-code entry in the JSON, identified by the code text rather than the name.
            /// </summary>
            [Serializable]
            public struct OfflineCheatCode
            {
                public string cheatCode;
                public bool isUsed;
            }
            [Serializable]
            public class JsonClass
            {
                public OfflineCheatCode[] localCheatcodes;
                public string onlineCheatcodes;
            }
            
            /// <summary>
            /// Prefix of each local code's used-flag key, followed by the code's name.
            /// </summary>
            private const string LocalCheatCodeKEY = "Local_CheatCode_";
            public CheatCodeClass[] CheatCodes;

            private const string OnlineCheatCodeUsedKEY = "Online_CheatCode_Used";
            
            /// <summary>
            /// Raw text form of the online list as read by Load and written by the Json setter; the
            /// Json getter emits this value.
            /// </summary>
            private string onlineCodeList;
            /// <summary>
            /// Starts as an empty array, so Length checks work before anything has been loaded.
            /// </summary>
            public string[] onlineCodeUsed { get; private set; } = new string[] { };

            /// <summary>
            /// Refreshes from PlayerPrefs first, so the new code is appended to the stored list,
            /// then saves at once.
            /// </summary>
            public void AddOnlineCodeUsed(string value)
            {
                DecodeOnlineCodes();
                onlineCodeUsed = Utility.ArrayHelper.AddItem(onlineCodeUsed, value);
                Save();
            }

            /// <summary>
            /// Refreshes from storage, drops the final element and saves.
            /// </summary>
            public void RemoveLastOnlineCodeUsed()
            {
                DecodeOnlineCodes();
                onlineCodeUsed = Utility.ArrayHelper.GetChangeSizeArray(onlineCodeUsed, onlineCodeUsed.Length - 1);
                // Save writes no empty list, so the last code's removal clears the stored one here.
                if (onlineCodeUsed.Length == 0)
                    PlayerPrefs.DeleteKey(OnlineCheatCodeUsedKEY);
                Save();
            }
            
            /// <summary>
            /// Refreshes from storage, then compares exactly and case-sensitively against each
            /// stored code.
            /// </summary>
            public bool IsOnlineCodeUsed(string value)
            {
                DecodeOnlineCodes();
                
                if (onlineCodeUsed.Length == 0) return false;
                
                for (int i = 0; i < onlineCodeUsed.Length; i++)
                    if (onlineCodeUsed[i] == value) return true;
                
                return false;
            }
            
            /// <summary>
            /// Returns the first configured code whose text matches exactly, or null when none
            /// does.
            /// </summary>
            public CheatCodeClass Get(string cheatCode)
            {
                for (int i = 0; i < CheatCodes.Length; i++)
                    if (CheatCodes[i].cheatCode == cheatCode) return CheatCodes[i];

                return null;
            }

            /// <summary>
            /// Replaces the in-memory list only when the key exists; otherwise the array keeps
            /// whatever it already held, such as a list set by the Json setter.
            /// </summary>
            public void DecodeOnlineCodes()
            {
                if (PlayerPrefs.HasKey(OnlineCheatCodeUsedKEY))
                    onlineCodeUsed = PlayerPrefsX.GetStringArray(OnlineCheatCodeUsedKEY);
            }

            /// <summary>
            /// Writes every local code's used flag, then the online list.
            /// </summary>
            public void Save()
            {
                for (int i = 0; i < CheatCodes.Length; i++)
                    PlayerPrefsHelper.SetBool(LocalCheatCodeKEY+CheatCodes[i].name, CheatCodes[i].used);


                // An empty online list is not written, so the key keeps its previous contents.
                if (onlineCodeUsed.Length != 0)
                    PlayerPrefsX.SetStringArray(OnlineCheatCodeUsedKEY, onlineCodeUsed);
            }

            /// <summary>
            /// Restores each local used flag by name and reads the online key's stored text into
            /// onlineCodeList.
            /// </summary>
            public void Load()
            {
                for (int i = 0; i < CheatCodes.Length; i++)
                    PlayerPrefsHelper.GetBool(LocalCheatCodeKEY+CheatCodes[i].name, ref CheatCodes[i].used);
                
                onlineCodeList = PlayerPrefs.GetString(OnlineCheatCodeUsedKEY);
            }

            public void Init()
            {

            }

            public const string JsonKEY = "DB_CheatCodeLocal_";
            /// <summary>
            /// The getter returns an empty string when CheatCodes or onlineCodeUsed is null, and
            /// the setter ignores empty input, so an empty value round-trips as no change.
            /// </summary>
            public string Json
            {
                get
                {
                    var _JsonClass = new JsonClass();

                    if (CheatCodes == null || onlineCodeUsed == null) return "";
                    
                    // OfflineCheatCode is a struct, so the array slots already exist and can be
                    // filled in place without constructing them.
                    _JsonClass.localCheatcodes = new OfflineCheatCode[CheatCodes.Length];
                    for (int i = 0; i < CheatCodes.Length; i++)
                    {
                        _JsonClass.localCheatcodes[i].cheatCode = CheatCodes[i].cheatCode;
                        _JsonClass.localCheatcodes[i].isUsed = CheatCodes[i].used;
                    }

                    _JsonClass.onlineCheatcodes = onlineCodeList;
                    
                    return JsonUtility.ToJson(_JsonClass);
                }
                set
                {
                    if(string.IsNullOrEmpty(value)) return;
                    
                    var _JsonClass = JsonUtility.FromJson<JsonClass>(value);
                    if(_JsonClass == null) return;


                    // Stored codes are matched to configured codes by their text. Stored codes
                    // with no configured match are skipped, and configured codes missing from the
                    // JSON keep their current flag.
                    if (_JsonClass.localCheatcodes != null)
                    {
                        for (int i = 0; i < _JsonClass.localCheatcodes.Length; i++)
                        {
                            for (int j = 0; j < CheatCodes.Length; j++)
                            {
                                if (CheatCodes[j] != null && CheatCodes[j].cheatCode == _JsonClass.localCheatcodes[i].cheatCode)
                                {
                                    CheatCodes[j].used = _JsonClass.localCheatcodes[i].isUsed;
                                    break;
                                }
                            }
                        }
                    }
                    
                    // An empty or missing online list leaves both onlineCodeList and
                    // onlineCodeUsed as they were.
                    if (!string.IsNullOrEmpty(_JsonClass.onlineCheatcodes))
                    {
                        onlineCodeList = _JsonClass.onlineCheatcodes;
                        // The online list travels as one newline-separated string. For example,
                        // "A\nB" becomes the two entries "A" and "B".
                        onlineCodeUsed = onlineCodeList.Split('\n');
                    }
                }
            }

            /// <summary>
            /// Pairs the cheat-code section key with JSON built at access time.
            /// </summary>
            public ExtraData GetData => new ExtraData() {key = JsonKEY, value = Json};
        }
        #endregion
        
        #region Chapter
        
        [Serializable]
        public partial class ChapterClass : DBItem
        {
            [Serializable]
            public partial class LevelDataClass
            {
                /// <summary>
                /// Prefix and suffixes for a level's per-field PlayerPrefs keys.
                /// </summary>
                private const string levelCategoryDataKEY = "LVL_State_";

                private const string doneKEY = "_done";
                private const string degreeKEY = "_Degree";
                private const string playedCountKEY = "_playedCount";
                private const string GoldCountCountKEY = "_GoldCount";
                private const string SilverCountCountKEY = "_SilverCount";
                private const string bronzeCountCountKEY = "_bronzeCountt";

                public string name;
                public string keySave;
                [Tooltip("(vehiclesAllowUsing == 0) => All Vehicles")]
                public VehicleSelectorClass[] vehiclesAllowUsing;
                public VehicleSelectorClass[] vehiclesNotAllowed;
                
                public bool done;
                public int stars;

                [Separator("Info")] 
                public string nameOfLevel;
                [TextArea]
                public string descriptionLevelInfo;

                public LevelSelectorClass levelNeedToDone;
                public int levelStateNeeded;

                public bool notAvailable;
                
                private int coinReward;
                
                [HideInInspector]
                public int playedCount;
                
                [HideInInspector]
                public int goldCount;
                [HideInInspector]
                public int silverCount;
                [HideInInspector]
                public int bronzeCount;

                [Separator("Rewards")] 
                [HideInInspector]
                public int remainingCoinReward;
                
                private const string remainingCoinRewardKEY = "remainingCoinReward";
                [HideInInspector]
                public int xpRewardNow;
                
                private const string xpRewardNowKEY = "xpRewardNow";
                
                /// <summary>
                /// Replay payout is a tenth of the base reward, with integer division: 250 gives 25
                /// and 95 gives 9.
                /// </summary>
                public int CoinRewardForAgainPlays => coinReward / 10;
                /// <summary>
                /// Pays the remaining first-time reward while it is above zero, and the replay
                /// amount after that. With remainingCoinReward at 0 and coinReward at 250, the
                /// result is 25.
                /// </summary>
                public int CoinReward => remainingCoinReward <= 0 ? CoinRewardForAgainPlays : remainingCoinReward;

                [Separator("Advice Message")] 
                [TextArea]
                public string adviceMessage;
                public AudioClip adviceMessageClip;
                public Sprite adviceMessageSpr;

            }
            
            /// <summary>
            /// Once set, this flag is restored on every Load.
            /// </summary>
            private const string UnlockAllLevelsKEY = "UnlockAllLevels"; 
            public bool unlockAllLevels { get; private set; }

            public ChapterDataClass[] ChaptersData;
            /// <summary>
            /// Percentages of a level's coin reward for gold, silver and bronze results, each
            /// limited to 0–100 in the inspector.
            /// </summary>
            [Separator("Coin Reward Formoul Per Level")]
            [Range(0, 100)]
            [SerializeField] private int goldRewardPercentPerLevel = 100;
            [Range(0, 100)]
            [SerializeField] private int silverRewardPercentPerLevel = 50;
            [Range(0, 100)]
            [SerializeField] private int boronzeRewardPercentPerLevel = 33;

            [HideInInspector]
            public int LastChapter;

            #region Server

            /// <summary>
            /// Delegates to each chapter. The unlock-all flag is not written here; UnlockAllLevels
            /// writes it itself.
            /// </summary>
            public void Save()
            {
                for (int i = 0; i < ChaptersData.Length; i++)
                    ChaptersData[i].Save();
            }

            public void Load()
            {
                for (int i = 0; i < ChaptersData.Length; i++)
                    ChaptersData[i].Load();
                
                // Defaults to false when the key has never been written.
                unlockAllLevels = PlayerPrefsHelper.GetBool(UnlockAllLevelsKEY,false);
            }

            public void Init()
            {

            }

            /// <summary>
            /// Slot 0 holds the "NULL" placeholder, so chapter i appears at position i + 1. Three
            /// chapters produce four names.
            /// </summary>
            public string[] ChapterNames
            {
                get
                {
                    var names = new string[ChaptersData.Length + 1];
                    names[0] = "NULL";
                    for (int i = 0; i < ChaptersData.Length; i++)
                        names[i + 1] = ChaptersData[i].name;

                    return names;
                }
            }
            
            /// <summary>
            /// Counts levels in all chapters with exactly 3 stars. The 2-star and 1-star counters
            /// below follow the same pattern, so levels with any other star count are in none of
            /// the three totals.
            /// </summary>
            public int GetThreeStars
            {
                get
                {
                    int count = 0;

                    for (int j = 0; j < ChaptersData.Length; j++)
                        for (int i = 0; i < ChaptersData[j].levels.Length; i++)
                            if (ChaptersData[j].levels[i].stars == 3)
                                count++;

                    return count;
                }
            }

            public int GetTwoStars
            {
                get
                {
                    int count = 0;

                    for (int j = 0; j < ChaptersData.Length; j++)
                        for (int i = 0; i < ChaptersData[j].levels.Length; i++)
                            if (ChaptersData[j].levels[i].stars == 2)
                                count++;

                    return count;
                }
            }
            
            public int GetOneStars
            {
                get
                {
                    int count = 0;

                    for (int j = 0; j < ChaptersData.Length; j++)
                        for (int i = 0; i < ChaptersData[j].levels.Length; i++)
                            if (ChaptersData[j].levels[i].stars == 1)
                                count++;

                    return count;
                }
            }

            /// <summary>
            /// Sets the in-memory flag and its PlayerPrefs value in one statement, so the two
            /// cannot diverge.
            /// </summary>
            public void UnlockAllLevels()
            {
                PlayerPrefsHelper.SetBool(UnlockAllLevelsKEY, unlockAllLevels = true);
            }
            
            /// <summary>
            /// Copies visibility, progress step and per-level progress into the JSON shape. Level
            /// configuration such as names and rewards stays out of it.
            /// </summary>
            public string Json
            {
                get
                {
                    var jsonClass = new JsonClass();

                    jsonClass.unlockAllLevels = unlockAllLevels;
                    jsonClass.ChaptersData = new JsonClass.ChapterDataClass[ChaptersData.Length];
                    for (int i = 0; i < ChaptersData.Length; i++)
                    {
                        jsonClass.ChaptersData[i] = new JsonClass.ChapterDataClass();
                        
                        jsonClass.ChaptersData[i].visible = ChaptersData[i].visible;
                        jsonClass.ChaptersData[i].completeProgressStep = ChaptersData[i].completeProgressStep;
                        
                        jsonClass.ChaptersData[i].levels = new JsonClass.ChapterDataClass.LevelDataClass[ChaptersData[i].levels.Length];
                        for (int j = 0; j < ChaptersData[i].levels.Length; j++)
                        {
                            jsonClass.ChaptersData[i].levels[j] = new JsonClass.ChapterDataClass.LevelDataClass();
                            
                            jsonClass.ChaptersData[i].levels[j].done = ChaptersData[i].levels[j].done;
                            jsonClass.ChaptersData[i].levels[j].stars = ChaptersData[i].levels[j].stars;
                            
                            jsonClass.ChaptersData[i].levels[j].goldCount = ChaptersData[i].levels[j].goldCount;
                            jsonClass.ChaptersData[i].levels[j].silverCount = ChaptersData[i].levels[j].silverCount;
                            jsonClass.ChaptersData[i].levels[j].bronzeCount = ChaptersData[i].levels[j].bronzeCount;
                            
                            jsonClass.ChaptersData[i].levels[j].playedCount = ChaptersData[i].levels[j].playedCount;
                            
                            jsonClass.ChaptersData[i].levels[j].remainingCoinReward = ChaptersData[i].levels[j].remainingCoinReward;
                            jsonClass.ChaptersData[i].levels[j].xpRewardNow = ChaptersData[i].levels[j].xpRewardNow;
                        }
                    }
                    
                    return JsonUtility.ToJson(jsonClass);
                }
                set
                {
                    // Input that JsonUtility cannot parse gives null, and nothing is applied in
                    // that case.
                    var jsonClass = JsonUtility.FromJson<JsonClass>(value);
                
                    if(jsonClass == null) return;

                    unlockAllLevels = jsonClass.unlockAllLevels;

                    // Chapters and levels are applied by position, so the configured arrays must
                    // be at least as long as the stored ones and in the same order.
                    for (int i = 0; i < jsonClass.ChaptersData.Length; i++)
                    {
                        ChaptersData[i].visible = jsonClass.ChaptersData[i].visible;
                        ChaptersData[i].completeProgressStep = jsonClass.ChaptersData[i].completeProgressStep;
                        
                        for (int j = 0; j < jsonClass.ChaptersData[i].levels.Length; j++)
                        {
                            ChaptersData[i].levels[j].done = jsonClass.ChaptersData[i].levels[j].done;
                            ChaptersData[i].levels[j].stars = jsonClass.ChaptersData[i].levels[j].stars;
                            
                            ChaptersData[i].levels[j].goldCount = jsonClass.ChaptersData[i].levels[j].goldCount;
                            ChaptersData[i].levels[j].silverCount = jsonClass.ChaptersData[i].levels[j].silverCount;
                            ChaptersData[i].levels[j].bronzeCount = jsonClass.ChaptersData[i].levels[j].bronzeCount;
                            
                            ChaptersData[i].levels[j].playedCount = jsonClass.ChaptersData[i].levels[j].playedCount;
                            
                            ChaptersData[i].levels[j].remainingCoinReward = jsonClass.ChaptersData[i].levels[j].remainingCoinReward;
                            ChaptersData[i].levels[j].xpRewardNow = jsonClass.ChaptersData[i].levels[j].xpRewardNow;
                        }
                    }
                }
            }

            /// <summary>
            /// Section key paired with the JSON in GetData.
            /// </summary>
            public const string JsonKEY = "DB_Chapter";
            public ExtraData GetData => new ExtraData() {key = JsonKEY, value = Json};


            #endregion
            
        }
        #endregion
    }
}
