/*
 * Turns game calls into GameAnalytics events through thin wrappers that keep no state of their
 * own. Every currency method funnels into Resource with a fixed currency name and flow direction,
 * while level, time trial and ability calls go straight to the SDK with their strings passed as
 * given or joined with colons. Its base keeps the object across scene loads once it holds the
 * Instance slot, so one Instance serves every scene.
 */
using GameAnalyticsSDK;

namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// Reports the game's economy, progress and ability use to GameAnalytics. Currency changes are
    /// resource events, levels and time trials are progression events, and the rest are design
    /// events.
    /// </summary>
    public class AnalyticsManager : MonoBehaviourSingltonPersistantFull<AnalyticsManager>
    {
        /// <summary>
        /// What a currency was earned from or spent on.
        /// </summary>
        public enum ResourceItems
        {
            /// <summary>
            /// Sent by member name as the resource event's item type, so renaming a member changes
            /// the reported category while reordering members does not.
            /// </summary>
            Test,
            LevelReward,
            AdReward,
            IAP,
            CheatCode,
            Profile,
            Car,
            UnlockCar,
            Upgrade,
            Shield,
            Costumize,
            Repair,
            Gun,
            GunUpgrade
        }

        /// <summary>
        /// The exact item, pack or mission behind a resource event.
        /// </summary>
        public enum ResourceID
        {
            /// <summary>
            /// Reported by member name as the item id, as with ResourceItems; which id goes with
            /// which item is left to each caller and is not checked here.
            /// </summary>
            Test,
            Station_A,
            Station_B,
            Station_C,
            Station_D,
            Station_E,
            Station_F,
            Station_G,
            License_A,
            License_B,
            License_C,
            License_D,
            UnForceAd,
            IAP_600K,
            IAP_1M,
            IAP_2_5M,
            IAP_7M,
            IAP_20M,
            IAP_Gem100,
            IAP_SpecialPack1,
            IAP_SpecialPack2,
            IAP_SpecialPack3,
            IAP_AdRemove,
            IAP_OfferNewUser,
            IAP_General,
            Cheatcode,
            Profile,
            Samand,
            Peugeot206,
            Persia,
            Xantia,
            Maxima,
            Megane,
            Vitara,
            Elegance,
            Cerato,
            BMWM3,
            LandCruiser,
            BenzC,
            AudiTT,
            Porsche,
            L90,
            LandCruiser97,
            UnlockCar,
            Engine,
            ECU,
            BrakeDisk,
            TurboCharge,
            GearBox,
            Nitro,
            Tier,
            FrontGuard,
            SideGuard,
            BackGuard,
            BulletProofGlass,
            PowerCage,
            BodyColor,
            Ring,
            RingColor,
            Spoiler,
            CarHeight,
            Exhaust,
            MirrorWindow,
            Siren,
            SirenColor,
            ShieldColor,
            Horn,
            Repair,
            Gun_1,
            Gun_2,
            Gun_3,
            Gun_4,
            Gun_5,
            Gun_6,
            Gun_7,
            Gun_8,
            UnlockGun,
            GunUpgrade
        }

        /// <summary>
        /// The currency names used by the resource events; TimeTrial instead serves as the
        /// progression chapter for every time trial.
        /// </summary>
        private const string Coin = "Coin";
        private const string Gem = "Gem";
        private const string Mechanic = "Mechanic";
        private const string Xp = "Xp";
        private const string TimeTrial = "TimeTrial";

        /// <summary>
        /// Each method fixes the flow and currency, so ResourceCoinSink(500, Upgrade, Engine)
        /// reports a Sink of 500 Coin with item type "Upgrade" and id "Engine".
        /// </summary>
        public void ResourceCoinSource(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Source, Coin, amount, item, id); }
        public void ResourceCoinSink(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Sink, Coin, amount, item, id); }
        public void ResourceGemSource(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Source, Gem, amount, item, id); }
        public void ResourceGemSink(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Sink, Gem, amount, item, id); }
        public void ResourceMechanicSource(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Source, Mechanic, amount, item, id); }
        public void ResourceMechanicSink(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Sink, Mechanic, amount, item, id); }
        /// <summary>
        /// Xp has a source but no sink method, so XP can only be reported as earned.
        /// </summary>
        public void ResourceXpSource(int amount, ResourceItems item, ResourceID id) { Resource(GAResourceFlowType.Source, Xp, amount, item, id); }

        public void ProgressLevelsStart(string chapter, string level)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, chapter, level);
        }

        /// <summary>
        /// score is the level's result degree (stars).
        /// </summary>
        public void ProgressLevelsComplete(string chapter, string level, int score)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, chapter, level, score);
        }

        public void ProgressLevelsFail(string chapter, string level)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, chapter, level);
        }

        /// <summary>
        /// GameAnalytics has no quit status, so leaving a level is a design event.
        /// </summary>
        public void ProgressLevelsQuit(string chapter, string level)
        {
            // The parts are joined with colons, so chapter "A" and level "3" give the design event
            // "Quit:A:3".
            GameAnalytics.NewDesignEvent("Quit:" + chapter + ":" + level);
        }

        /// <summary>
        /// Time trials use TimeTrial as their first progression part and the level as the second,
        /// and their completion carries no score, unlike ProgressLevelsComplete.
        /// </summary>
        public void ProgressTimeTrialStart(string level)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, TimeTrial, level);
        }

        public void ProgressTimeTrialComplete(string level)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, TimeTrial, level);
        }

        public void ProgressTimeTrialFail(string level)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, TimeTrial, level);
        }

        /// <summary>
        /// The ability string is appended as given, so an ability name that contains a colon adds
        /// another part to the event id.
        /// </summary>
        public void EventUsingAbility(string ability)
        {
            GameAnalytics.NewDesignEvent("UsingAbility:" + ability);
        }

        public void EventCarAccident()
        {
            GameAnalytics.NewDesignEvent("CarAccident");
        }

        private static void Resource(GAResourceFlowType flow, string currency, int amount, ResourceItems item, ResourceID id)
        {
            // The enums go out by name through ToString, and amount is passed on unchanged; the
            // flow type chosen by the public wrapper is what marks earning or spending.
            GameAnalytics.NewResourceEvent(flow, currency, amount, item.ToString(), id.ToString());
        }
    }
}
