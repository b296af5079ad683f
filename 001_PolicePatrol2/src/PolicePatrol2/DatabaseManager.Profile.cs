/*
 * Keeps the player's account details, settings and flags, and stores them in PlayerPrefs under
 * fixed keys, with the forced-ads flag in ObscuredPrefs. Each setter method changes one value and
 * then calls Save, which rewrites every key at once. Load reads each key with the field's current
 * value as the fallback, so a key that was never written leaves the field's initializer in place.
 * The install time is kept apart: SaveInstalledDayTime writes it, and GetInstalledDayTime turns it
 * into a day count.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        /// <summary>
        /// The player's account and settings.
        /// </summary>
        [Serializable]
        public partial class ProfileDataClass : DBItem
        {
            public enum QualityTypeEnum
            {
                /// <summary>
                /// These numbers are what Save writes and Load casts back, so renumbering them
                /// changes what a saved setting means.
                /// </summary>
                Low = 0, Normal = 1, High = 2
            }

            private const string UsernameKEY = "Profile_Username";
            private const string NameKEY = "Profile_Name";
            private const string PasswordKEY = "Profile_Password";
            private const string EmailKEY = "Profile_Email";
            private const string CityKEY = "Profile_City";
            private const string GenderKEY = "Profile_Gender";
            private const string AgeKEY = "Profile_Age";
            private const string RemainingVideoForGemKEY = "Profile_RemainingVideoForGem";
            private const string LoginedKEY = "Profile_Logined";
            private const string AskedForRatingUsKEY = "Profile_AskedForRatingUs";
            private const string QualityTypeKEY = "Profile_QualityType";
            private const string SFXVolumeKEY = "Profile_SFXVolume";
            private const string MusicVolumeKEY = "Profile_MusicVolume";
            private const string VoiceVolumeKEY = "Profile_VoiceVolume";
            /// <summary>
            /// Kept in ObscuredPrefs: it is the paid removal of forced ads.
            /// </summary>
            private const string NoForceAdsKEY = "NoForceAds";
            /// <summary>
            /// Unlike the other keys it has no "Profile_" prefix, and Save and Load never touch it.
            /// </summary>
            private const string InstalledTimeKEY = "InstalledTime";

            /// <summary>
            /// These public strings can be edited directly, but they reach PlayerPrefs only when
            /// some Save call runs, for example through one of the setters below.
            /// </summary>
            public string username;
            public string name;
            public string password;
            /// <summary>
            /// The profile page fills these from its pop-ups; empty until then.
            /// </summary>
            public string email;
            public string city;
            public string gender;
            public string age;

            /// <summary>
            /// Scales the chance of a forced ad.
            /// </summary>
            public float ForceAdFactor = 1f;

            /// <summary>
            /// Like ForceAdFactor, this is neither written by Save nor read by Load.
            /// </summary>
            public bool showFPSInGame;

            /// <summary>
            /// Only ApplyLogined and Load change this.
            /// </summary>
            public bool Logined { get; private set; }

            public bool askedForRatingUs { get; private set; }

            /// <summary>
            /// ObscuredBool keeps the flag obscured in memory, and it is stored through
            /// ObscuredPrefs as well.
            /// </summary>
            public ObscuredBool noForceAds { get; private set; }

            public QualityTypeEnum QualityType { get; private set; } = QualityTypeEnum.Normal;

            /// <summary>
            /// Reward videos still to watch before the shop pays its gem.
            /// </summary>
            public int remainingVideoForGem { get; private set; } = 5;

            /// <summary>
            /// Volumes from 0 to 1.
            /// </summary>
            public float SFXVolume { get; private set; } = 1f;

            public float MusicVolume { get; private set; } = 1f;

            public float VoiceVolume { get; private set; } = 1f;

            public void ApplyLogined()
            {
                Logined = true;
                // Save writes every field, so this call also stores any string fields edited
                // directly since the last save.
                Save();
            }

            /// <summary>
            /// The paid removal of forced ads.
            /// </summary>
            public void RemoveForceAds()
            {
                noForceAds = true;
                Save();
            }

            public void SetQualityType(QualityTypeEnum quality)
            {
                QualityType = quality;
                Save();
            }

            /// <summary>
            /// Stores the count exactly as given, with no clamping.
            /// </summary>
            public void SetVideoShownForGem(int remaining)
            {
                remainingVideoForGem = remaining;
                Save();
            }

            public void AskedForRateUs()
            {
                askedForRatingUs = true;
                Save();
            }

            /// <summary>
            /// Gives callers outside the class the raw key for the install time.
            /// </summary>
            public string GetInstalledTimeKey()
            {
                return InstalledTimeKEY;
            }

            public void SaveInstalledDayTime()
            {
                // PlayerPrefs has no long setter, so the ToBinary value is stored as a string.
                // Each call overwrites the previous value, which restarts the day count.
                PlayerPrefs.SetString(InstalledTimeKEY, DateTime.Now.ToBinary().ToString());
            }

            /// <summary>
            /// Whole days since the install time was saved; 0 before it is.
            /// </summary>
            public int GetInstalledDayTime
            {
                get
                {
                    if (!long.TryParse(PlayerPrefs.GetString(InstalledTimeKEY, ""), out long installed))
                        return 0;
                    // The cast truncates toward zero: a time saved 2.9 days ago gives 2. If the
                    // device clock is earlier than the saved time, the result can be negative.
                    return (int)(DateTime.Now - DateTime.FromBinary(installed)).TotalDays;
                }
            }

            public void Init()
            {
            }

            public void Save()
            {
                PlayerPrefs.SetString(UsernameKEY, username);
                PlayerPrefs.SetString(NameKEY, name);
                PlayerPrefs.SetString(PasswordKEY, password);
                PlayerPrefs.SetString(EmailKEY, email);
                PlayerPrefs.SetString(CityKEY, city);
                PlayerPrefs.SetString(GenderKEY, gender);
                PlayerPrefs.SetString(AgeKEY, age);
                PlayerPrefs.SetInt(RemainingVideoForGemKEY, remainingVideoForGem);
                PlayerPrefsHelper.SetBool(LoginedKEY, Logined);
                PlayerPrefsHelper.SetBool(AskedForRatingUsKEY, askedForRatingUs);
                PlayerPrefs.SetInt(QualityTypeKEY, (int)QualityType);
                PlayerPrefs.SetFloat(SFXVolumeKEY, SFXVolume);
                PlayerPrefs.SetFloat(MusicVolumeKEY, MusicVolume);
                PlayerPrefs.SetFloat(VoiceVolumeKEY, VoiceVolume);
                // The flag is written as 1 or 0.
                ObscuredPrefs.SetInt(NoForceAdsKEY, noForceAds ? 1 : 0);
            }

            /// <summary>
            /// Values never saved keep what they hold.
            /// </summary>
            public void Load()
            {
                username = PlayerPrefs.GetString(UsernameKEY, username);
                name = PlayerPrefs.GetString(NameKEY, name);
                password = PlayerPrefs.GetString(PasswordKEY, password);
                email = PlayerPrefs.GetString(EmailKEY, email);
                city = PlayerPrefs.GetString(CityKEY, city);
                gender = PlayerPrefs.GetString(GenderKEY, gender);
                age = PlayerPrefs.GetString(AgeKEY, age);
                remainingVideoForGem = PlayerPrefs.GetInt(RemainingVideoForGemKEY, remainingVideoForGem);
                Logined = PlayerPrefsHelper.GetBool(LoginedKEY, Logined);
                askedForRatingUs = PlayerPrefsHelper.GetBool(AskedForRatingUsKEY, askedForRatingUs);
                // The enum's current value, as an int, is the fallback.
                QualityType = (QualityTypeEnum)PlayerPrefs.GetInt(QualityTypeKEY, (int)QualityType);
                SFXVolume = PlayerPrefs.GetFloat(SFXVolumeKEY, SFXVolume);
                MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKEY, MusicVolume);
                VoiceVolume = PlayerPrefs.GetFloat(VoiceVolumeKEY, VoiceVolume);
                // Only a stored 1 counts as true, and the fallback is the current flag encoded the
                // same way.
                noForceAds = ObscuredPrefs.GetInt(NoForceAdsKEY, noForceAds ? 1 : 0) == 1;
            }
        }
    }
}
