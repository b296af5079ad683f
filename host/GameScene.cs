/*
 * Builds the game's scene in memory and starts it. Boot makes each root object inactive, adds its
 * components and applies each component's JSON from Resources. It then walks every serialized
 * field through Wire, WireFields, WireValue and Placeholder, filling missing references with
 * linked objects, existing scene components, blank prefabs or new child objects, as the lookup
 * tables direct. Next it builds the Resources prefabs, patches their optional parts and
 * placeholder points, and hands the roots to Engine. The list sceneComponents, filled while roots
 * are made and read while fields are wired, is shared state, so roots must all exist before any
 * wiring starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.Host
{
    /// <summary>The game's one scene, as Unity would load it: its root objects, their wired references
    /// (blank placeholders where the scene holds art or child objects) and the inspector data
    /// (Resources/&lt;component type&gt;.json applied to that component), then Awake.
    /// The host and the tests boot the game through this class.</summary>
    public static class GameScene
    {
        /// <summary>
        /// The assembly that holds the game's own types, reached through one of them. WireValue,
        /// Placeholder and ResourcePrefabs use it to tell game types from engine types.
        /// </summary>
        public static readonly Assembly GameAssembly = typeof(InputFieldPersianFixer).Assembly;

        /// <summary>The scene's root objects: one per manager or page component the code reaches.</summary>
        static readonly List<KeyValuePair<string, Type[]>> roots = new List<KeyValuePair<string, Type[]>>
        {
            Root("GarageScene", typeof(Core.Managers.SceneRootManager)),
            Root("InGameScene", typeof(Core.Managers.SceneRootManager)),
            Root("MissionScene", typeof(Core.Managers.SceneRootManager)),
            Root("FreeRideScene", typeof(Core.Managers.SceneRootManager)),
            Root("TimeTrialScene", typeof(Core.Managers.SceneRootManager)),
            Root("DatabaseManager", typeof(DatabaseManager)),
            Root("ServerManager", typeof(Core.Server.ServerManager)),
            Root("AnalyticsManager", typeof(Core.Managers.AnalyticsManager)),
            Root("TimeAnticheat", typeof(Core.TimeAnticheat)),
            Root("AudioManager", typeof(AudioManager)),
            Root("CoroutineManager", typeof(Core.Managers.CoroutineManager)),
            Root("AdsManager", typeof(AdsManager)),
            Root("IAPManager", typeof(IAPManager)),
            Root("OfferManager", typeof(Core.Managers.OfferManager)),
            Root("GameManager", typeof(Core.Managers.GameManager)),
            Root("GarageCamera", typeof(Camera), typeof(SleekRender.SleekRenderPostProcess), typeof(CameraGarageController)),
            Root("PlayerCar", typeof(Animator), typeof(Health), typeof(Core.Pool.PoolPackActivator), typeof(VehicleCarPlayerManager), typeof(Collider)),
            Root("VehicleCamera", typeof(Camera), typeof(SleekRender.SleekRenderPostProcess), typeof(VehicleCameraController)),
            Root("MiniMapManager", typeof(UI.MiniMap.MiniMapManager)),
            Root("InGameScene/Objects/Traffic", typeof(TSTrafficSpawnerSimple)),
            Root("InGameScene/Objects/StreetLamp", typeof(MeshRenderer), typeof(MeshFilter), typeof(Core.Managers.QualityController)),
            Root("InGameScene/Objects/RoadPack", typeof(Core.Pool.RoadPackController)),
            Root("TrafficLanes", typeof(TSMainManager)),
            Root("ColleagueManager", typeof(Core.Managers.ColleagueManager)),
            Root("Console", typeof(Console)),
            Root("BackEventManager", typeof(UI.BackEventManager)),
            Root("Canvas", typeof(RectTransform), typeof(UI.BaseController)),
            Root("UIHelper", typeof(UI.UIHelper)),
            Root("HintManager", typeof(RectTransform), typeof(UI.HintManager)),
            Root("NewItemUnlocked", typeof(RectTransform), typeof(UI.NewItemUnlocked)),
            Root("MainMenu", typeof(RectTransform), typeof(UI.MainPageController)),
            Root("Garage", typeof(RectTransform), typeof(Animator), typeof(UI.GarageMenuController)),
            Root("Colleague", typeof(RectTransform), typeof(Animator), typeof(UI.ColleaguePage)),
            Root("Exhibition", typeof(RectTransform), typeof(Animator), typeof(UI.ExhibitionPage)),
            Root("Map", typeof(RectTransform), typeof(UI.MapPageController)),
            Root("GunStore", typeof(RectTransform), typeof(Animator), typeof(UI.GunStorePageController)),
            Root("Profile", typeof(RectTransform), typeof(Animator), typeof(UI.ProfilePageController)),
            Root("Shop", typeof(RectTransform), typeof(Animator), typeof(UI.ShopPageController)),
            Root("HUD", typeof(RectTransform), typeof(UI.VehicleControlHUDController)),
            Root("HUD/HUDFXManager", typeof(RectTransform), typeof(UI.FX.HUDFXManager)),
            Root("MissionState", typeof(RectTransform), typeof(UI.MissionStatePageController)),
            Root("RegisterLogin", typeof(RectTransform), typeof(Animator), typeof(UI.LoginRegisterPageController)),
            Root("CheatCode", typeof(RectTransform), typeof(Animator), typeof(UI.CheatCodePageController)),
            Root("Quiz", typeof(RectTransform), typeof(Animator), typeof(UI.QuizGameController)),
            Root("Dialog", typeof(RectTransform), typeof(UI.DialogManager)),
            Root("Setting", typeof(RectTransform), typeof(Animator), typeof(UI.SettingPageController)),
            Root("ForceUpdate", typeof(RectTransform), typeof(Animator), typeof(UI.ForceUpdatePageController)),
            Root("Snapshot", typeof(RectTransform), typeof(UI.SnapshotPageController)),
            Root("PopUp", typeof(RectTransform), typeof(UI.PopUpController)),
            Root("PopUpInfo", typeof(RectTransform), typeof(UI.PopUpInfoController)),
            Root("PopUpInsert", typeof(RectTransform), typeof(UI.PopUpInsertController)),
            Root("PopUpList", typeof(RectTransform), typeof(UI.PopUpListController)),
            Root("WheelOfFortune", typeof(RectTransform), typeof(UI.WheelOfFortunePopUpController)),
            Root("NativeAdPopUp", typeof(RectTransform), typeof(UI.NativeAdPopUpController)),
            Root("VideoRewardPopup", typeof(RectTransform), typeof(VideoRewardPopupController)),
            Root("TestServer", typeof(Core.Server.TestServer)),
            Root("AdsManagerTEST", typeof(RectTransform), typeof(AdsManagerTEST)),
        };

        /// <summary>Prefab fields (declaring type.field) and the components their prefab carries; any other
        /// GameObject field named like a prefab gets an empty prefab.</summary>
        static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
        {
            { "ShopItemsDataClass.itemPrefab", new[] { typeof(Button), typeof(UI.ItemGarageController) } },
            { "ItemDataManager.prefabItem", new[] { typeof(Button), typeof(UI.ItemMapController) } },
            { "StatisticDataClass.itemPrefab", new[] { typeof(UI.StatisticItemController) } },
            { "LeaderboardDataClass.itemPrefab", new[] { typeof(UI.LeaderboardItemController) } },
            { "ExhibitionPage.itemPrefab", new[] { typeof(Button) } },
            { "ColleaguePage.itemPrefab", new[] { typeof(Button) } },
            { "PopUpListController.itemPrefab", new Type[0] },
            { "Health.smokePrefab", new[] { typeof(ParticleSystem) } },
            { "TargetClass.targetPrefab", new[] { typeof(Health) } },
            { "GameManager.rainPrefab", new Type[0] },
            { "GameManager.snowPrefab", new Type[0] },
            { "GameManager.skyboxRootPrefab", new Type[0] },
        };

        /// <summary>Inspector values (JSON) of those prefabs' own components: a level's target is an enemy.</summary>
        static readonly Dictionary<string, string> prefabData = new Dictionary<string, string>
        {
            { "TargetClass.targetPrefab", "{\"vehicleType\": 1}" },
        };

        /// <summary>Scene objects (declaring type.field) that carry more components than the field's type.</summary>
        static readonly Dictionary<string, Type[]> parts = new Dictionary<string, Type[]>
        {
            { "TimeTrialPanelClass.btn", new[] { typeof(Animator) } },
            { "MapPageController.allPanelItemAnimator", new[] { typeof(Button) } },
            { "GunStorePageController.lockPanel", new[] { typeof(Button) } },
            { "GarageMenuController.lockPanel", new[] { typeof(Button) } },
            { "InfoSliderClass.offsetValueAfterUpgradeTxt", new[] { typeof(Animator) } },
            { "HealthPanelClass.timerTxt", new[] { typeof(Animator) } },
            { "GameDataClass.panelItemAnimator", new[] { typeof(Button) } },
            { "GameDataUIbutton.itemsAnimator", new[] { typeof(Button), typeof(Image) } },
            { "ItemDataManager.parent", new[] { typeof(VerticalLayoutGroup) } },
            { "CarLightsClass.FrontRealLight", new[] { typeof(Light) } },
            { "VehicleControlHUDController.aimTarget", new[] { typeof(Image) } },
            { "FooterClass.nextBtn", new[] { typeof(Button) } },
            { "QuizGameController.answerBtns", new[] { typeof(Text) } },
            { "VehicleCarPlayerManager.vehicleMesh", new[] { typeof(Animator) } },
            { "VehicleControlHUDController.ColleagueButton", new[] { typeof(Animator) } },
            { "LoginRegisterPageController.usernameInput", new[] { typeof(InputFieldPersianFixer) } },
            { "LoginRegisterPageController.inviteCodeInput", new[] { typeof(InputFieldPersianFixer) } },
            { "CheatCodePageController.codeInput", new[] { typeof(InputFieldPersianFixer) } },
            { "PopUpInsertController.input", new[] { typeof(InputFieldPersianFixer) } },
            { "VehicleControlHUDController.airColleagueButton", new[] { typeof(Animator) } },
        };

        /// <summary>Scene objects (declaring type.field) that sit under another object of the same owner, by its path
        /// from the owner (the last one made of the first name), so that they show and hide with it.</summary>
        static readonly Dictionary<string, string> under = new Dictionary<string, string>
        {
            { "GunStorePageController.lockLevelNeeded", "lockPanel" },
            { "GunStorePageController.priceTxt", "pricePanel" },
            { "UpgradePanelDataClass.priceTxt", "pricePanel" },
            { "ColleagueItem.countTxt", "counterPannel" },
            { "ColleagueItem.levelNeededTxt", "lockPannel" },
            { "GarageMenuController.lockLevelNeeded", "lockPanel" },
            { "GarageMenuController.priceTxt", "pricePanel" },
            { "ItemGarageController.priceTxt", "pricePanel" },
            { "HealthPanelClass.timerTxt", "root" },
            { "HealthPanelClass.defaultPanel", "root" },
            { "HealthPanelClass.increaseRepairPanel", "root" },
            { "HealthPanelClass.increaseRepairTimePriceTxt", "root/increaseRepairPanel" },
            { "HealthPanelClass.fullRepairPanel", "root" },
            { "HealthPanelClass.repairNowPriceTxt", "root/fullRepairPanel" },
            { "ExhibitionItem.priceTxt", "priceRoot" },
            { "ExhibitionItem.lvlNeededTxt", "lockRoot" },
            { "ExhibitionItem.repairingTimeTxt", "fixRoot" },
            { "RewardPanelClass.earnedCoinTxt", "earnedCoinPanel" },
            { "RewardPanelClass.earndXPTxt", "earndXPPanel" },
            { "LevelInfoClass.rewardTxt", "rewardPanel" },
            { "LevelInfoClass.recordHeader", "Records" },
            { "LevelInfoClass.GoldTime", "Records" },
            { "LevelInfoClass.SilverTime", "Records" },
            { "LevelInfoClass.BoronzTime", "Records" },
            { "TimeTrialPanelClass.timeToPlayTxt", "timeToPlayPanel" },
            { "OutOfArenaDataClass.timerTxt", "animator" },
            { "OutOfArenaDataClass.cautionTxt", "animator" },
            { "VehicleControlHUDController.healthCounter", "healthAnimator" },
            { "ContinueClass.timerTxt", "animator" },
            { "ContinueClass.gemTxt", "animator" },
            { "ShowMessageInfoClass.txt", "animator" },
            { "ArrowManagerClass.targetCounterTxt", "Arrow" },
            { "HUDFXManager.driftCounter", "driftAnimator" },
            { "HUDFXManager.driftTitle", "driftAnimator" },
            { "HUDFXManager.jumplengthCounter", "jumpAnimator" },
            { "HUDFXManager.jumplengthTitle", "jumpAnimator" },
            { "HUDFXManager.speedCounter", "speedAnimator" },
            { "HUDFXManager.speedTitle", "speedAnimator" },
            { "HUDFXManager.overTakeCounterTxt", "overTakeAnimator" },
            { "HUDFXManager.overTakeTitle", "overTakeAnimator" },
            { "HUDFXManager.xpCounter", "xpAnimator" },
        };

        /// <summary>Arrays of scene objects (declaring type.field) and how many the scene holds.</summary>
        static readonly Dictionary<string, int> arrays = new Dictionary<string, int>
        {
            { "VehicleController.carCameraViews", 2 },
            { "GarageMenuController.upgradeItems", 7 },
            { "GarageMenuController.shieldUpgradeItems", 5 },
            { "GarageMenuController.customizeItems", 11 },
            { "CameraGarageController.staticPoints", 2 },
            { "GameDataClass.itemitemGamesButton", 2 },
            { "VehicleControlHUDController.alarmEffects", 1 },
            { "SpriteListClass.sprs", 4 },
            { "SpecialWeatherManager.particles", 2 },
            { "QuizGameController.answerBtns", 3 },
            { "HitEffectDataClass.SFXClips", 1 },
            { "CharacterDataClass.sfxReload", 1 },
            { "CinematicController.Cameras", 1 },
        };

        /// <summary>References (declaring type.field) to another object of the scene, by its path.</summary>
        static readonly Dictionary<string, string> links = new Dictionary<string, string>
        {
            { "VehicleCameraController.target", "PlayerCar" },
            { "CameraViews.ViewLocation", "PlayerCar/carCameraViews" },
        };

        /// <summary>Arrays of data classes (declaring type.field) whose elements are each an object of the scene of
        /// their own, named after the field and the index (e.g. Shop/Items0), holding that element's references.</summary>
        static readonly HashSet<string> rows = new HashSet<string>
        {
            "ShopPageController.Items",
        };

        /// <summary>Types (component or data class) whose field (a GameObject `root` or an Animator) is the panel
        /// that holds their other scene objects, so hiding the panel hides them.</summary>
        static readonly Dictionary<string, string> panels = new Dictionary<string, string>
        {
            { "NativeAdPopUpController", "root" },
            { "NativeAdMessageClass", "root" },
            { "RewardPanelClass", "root" },
            { "SnapshotPageController", "root" },
            { "XPPanelClass", "root" },
            { "BisimManagerClass", "animator" },
            { "InfoManagerClass", "animator" },
        };

        /// <summary>Scene objects (declaring type.field) that sit deeper than their owner's child: the path of
        /// the objects between, made for each one.</summary>
        static readonly Dictionary<string, string> holders = new Dictionary<string, string>
        {
            { "GameDataUIbutton.itemsProgressBar", "Progress/Frame" },
            { "VehicleControlHUDController.alarmEffects", "SirenGroup" },
            { "VehicleControlHUDController.nitroBtn", "NitroGroup" },
            { "DialogManager.img", "ImageFrame" },
            { "DialogManager.charPic", "Portrait" },
            { "DialogManager.messageTxt", "Bubble" },
            { "VehicleControlHUDController.cinematicSkipBtn", "CinematicSkip" },
            { "ShopPageController.rewardWatchVideoTxt", "VideoTimer" },
            { "ArrowManagerClass.spr", "Arrow" },
        };

        /// <summary>Components on the innermost object of a holder path (declaring type.field).</summary>
        static readonly Dictionary<string, Type[]> holderParts = new Dictionary<string, Type[]>
        {
            { "DialogManager.img", new[] { typeof(Animator) } },
            { "ArrowManagerClass.spr", new[] { typeof(Animator) } },
        };

        /// <summary>References (declaring type.field) the scene or a prefab leaves empty: optional parts the code
        /// tests before use (a cutscene, an escape target, an enemy's path).</summary>
        static readonly HashSet<string> blanks = new HashSet<string>
        {
            "TargetClass.AgentPath", "TargetClass.enemyAI", "TargetClass.carController", "TargetDataClass.extraTarget",
            "EscapeDataClass.targetPrefab", "GeneralPropertyClass.forceCinematicIntro", "GeneralPropertyClass.forceCinematicMiddle",
            "GeneralPropertyClass.forceCinematicEndSuccess", "GeneralPropertyClass.forceCinematicEndFail",
            "GeneralPropertyClass.middleCutscenePoint", "GeneralPropertyClass.ParentClass",
            "ColleagueManager.airCollegue", "GeneralPropertyClass.endCutscenePoint",
            "MessageClass.voice", "MessageClass.img",
            "TriggerController.ChangeMusicClip", "TriggerController.changePlayerLocation", "TriggerController.changeEnemyLocation", "CinematicPlayer.prefab",
        };

        /// <summary>Prefabs the code loads from Resources, one per JSON file in Resources/&lt;folder&gt; (or the one file
        /// Resources/&lt;path&gt;.json): a blank prefab named after the file, carrying these components, the file applied
        /// to them, its references wired.</summary>
        static readonly Dictionary<string, Type[]> resourcePrefabs = new Dictionary<string, Type[]>
        {
            { "Levels", new[] { typeof(Core.Managers.LevelManager) } },
            { "Guns", new Type[0] },
            { "TimeTrial", new[] { typeof(Core.Managers.TimeTrialManager) } },
            { "FreeRide", new[] { typeof(Core.Managers.FreeRideManager) } },
            { "Cinematics", new[] { typeof(Animator), typeof(CinematicController) } },
            { "Enemies", new[] { typeof(Rigidbody), typeof(Health), typeof(EnemyCarController), typeof(EnemyAIController), typeof(UI.MiniMap.MiniMapItemController) } },
            { "Colleague/PatrolCar", new[] { typeof(Rigidbody), typeof(EnemyCarController), typeof(EnemyAIController), typeof(Core.Pool.PoolPackActivator) } },
            { "Colleague/Helicopter", new[] { typeof(AudioSource), typeof(Core.Managers.AirColleagueController) } },
        };

        /// <summary>Optional parts (a field path on a Resources prefab's component) one prefab of a Resources
        /// folder has and the others leave empty: the Resources prefab it holds (a level's cutscene).</summary>
        static readonly Dictionary<string, string> resourceParts = new Dictionary<string, string>
        {
            { "Levels/Level3:LevelManager.GeneralProperty.forceCinematicIntro", "Cinematics/Intro" },
            { "Levels/Level3:LevelManager.TargetData.Targets[0].targetPrefab", "Enemies/Suspect" },
            { "Levels/Level5:LevelManager.PursuitData.suspectEnemy.targetPrefab", "Enemies/Suspect" },
            { "Levels/Level6:LevelManager.EscapeData.targetPrefab", "Enemies/Suspect" },
            { "FreeRide/City2:FreeRideManager.mission.suspectPrefabs[0]", "Enemies/Suspect" },
        };

        /// <summary>Where the placeholders (a field path as above) of one Resources prefab sit in it: a pursuit's
        /// suspect, its stop and the player's destination, an escape's chaser and destination, a ride's suspect.</summary>
        static readonly Dictionary<string, Vector3> resourcePoints = new Dictionary<string, Vector3>
        {
            { "Levels/Level5:LevelManager.PursuitData.suspectEnemy.spawnPoint", new Vector3(0, 0, 15) },
            { "Levels/Level5:LevelManager.PursuitData.enemyTargets[0]", new Vector3(0, 0, 100) },
            { "Levels/Level5:LevelManager.PursuitData.playerDestination", new Vector3(0, 0, 20) },
            { "Levels/Level6:LevelManager.EscapeData.spawnPoint", new Vector3(0, 0, -20) },
            { "Levels/Level6:LevelManager.EscapeData.destination", new Vector3(0, 0, 300) },
            { "FreeRide/City2:FreeRideManager.mission.spawnPoints[0]", new Vector3(0, 0, 220) },
        };

        /// <summary>Children each prefab of a Resources folder (or one prefab, folder/file) holds (the code reaches them
        /// by index); a child's values are under its name in the prefab's file.</summary>
        static readonly Dictionary<string, string[]> resourcePrefabChildren = new Dictionary<string, string[]>
        {
            { "Guns", new[] { "Mesh" } },
            { "TimeTrial", new[] { "Finish" } },
            { "Levels/Level1", new[] { "Coins", "Spoiler", "HealthKit", "Radio", "Director", "Slowmotion", "Brake", "Fail" } },
        };

        /// <summary>Components on those children (folder/child).</summary>
        static readonly Dictionary<string, Type[]> resourcePrefabChildParts = new Dictionary<string, Type[]>
        {
            { "TimeTrial/Finish", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Coins", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Spoiler", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/HealthKit", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Radio", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Director", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Slowmotion", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Brake", new[] { typeof(Collider), typeof(TriggerController) } },
            { "Levels/Fail", new[] { typeof(Collider), typeof(TriggerController) } },
        };

        /// <summary>Events wired in the inspector on those children (folder/child: the component's event field, then
        /// the method of the prefab's own component it calls).</summary>
        static readonly Dictionary<string, string[]> resourcePrefabEvents = new Dictionary<string, string[]>
        {
            { "TimeTrial/Finish", new[] { "TriggerController.Events", "TimeTrialManager.Win" } },
        };

        /// <summary>Buttons of root objects (root/button) wired in the inspector to a public method (Type.Method) of
        /// a component on that root.</summary>
        static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
        {
            { "WheelOfFortune/closeBtn", "WheelOfFortunePopUpController.Hide" },
        };

        /// <summary>Tags of root objects.</summary>
        static readonly Dictionary<string, string> tags = new Dictionary<string, string>
        {
            { "PlayerCar", VehicleCarPlayerManager.Tag },
            { "VehicleCamera", "MainCamera" },
        };

        /// <summary>
        /// A params helper so each entry in roots reads as the object's path followed by its
        /// components.
        /// </summary>
        static KeyValuePair<string, Type[]> Root(string name, params Type[] components) { return new KeyValuePair<string, Type[]>(name, components); }

        /// <summary>
        /// Every component added to a root object during Boot, in the order of roots. Boot clears
        /// it, and Placeholder searches it to reuse the scene's instance of a game type.
        /// </summary>
        static readonly List<Component> sceneComponents = new List<Component>();

        /// <summary>Loads the scene: a fresh start of the game on the saved data.</summary>
        public static void Boot()
        {
            // Engine.Reset runs before anything is created, so this boot builds on a fresh engine.
            Engine.Reset();
            Console.show = false; // a static of the game's: a fresh start begins with the debug console hidden
            // Cleared here so components from an earlier Boot are never offered as scene
            // instances.
            sceneComponents.Clear();
            // The roots in creation order. Wiring, buttons and LoadScene all use this list instead
            // of searching the scene.
            var created = new List<GameObject>();
            // Roots are made in list order. A root with a path needs its parent made first:
            // InGameScene/Objects/Traffic relies on InGameScene, and on the Objects child that
            // ScenePart adds to it, earlier in this loop.
            foreach (var root in roots)
            {
                // The object takes the last path segment as its name. For
                // InGameScene/Objects/Traffic the slash is at 19, the name is Traffic and the
                // parent path is InGameScene/Objects. For GarageScene the slash is -1, so
                // Substring(0) gives the whole key and no parent is set.
                int slash = root.Key.LastIndexOf('/');
                var go = new GameObject(root.Key.Substring(slash + 1));
                // Kept inactive while components, data and references are filled in, so Awake on
                // the added components does not run before they are ready.
                go.SetActive(false);
                if (tags.TryGetValue(root.Key, out string tag)) go.tag = tag;
                // SetParent with false keeps the child's local values.
                if (slash > 0) go.transform.SetParent(Commands.Find(root.Key.Substring(0, slash)).transform, false);
                // Every added component is recorded, whatever its type, so later wiring can find
                // it as the scene's instance.
                foreach (var type in root.Value) sceneComponents.Add(go.AddComponent(type));
                // Each of the five scene roots gets its Objects child and its type set before
                // wiring.
                foreach (var part in go.GetComponents<Core.Managers.SceneRootManager>()) ScenePart(part);
                // A page takes its PagesEnum value from the root's name only when the name parses
                // as one. Otherwise the page field keeps whatever it had.
                foreach (var page in go.GetComponents<UI.MonoBehaviourUI>())
                    if (Enum.TryParse(root.Key, out UI.PagesEnum value)) page.page = value;
                foreach (var component in go.GetComponents<MonoBehaviour>())
                {
                    // The inspector data is found by component type name alone. All five
                    // SceneRootManager roots therefore read the same file, and a type with no file
                    // keeps its defaults.
                    var data = Resources.Load<TextAsset>(component.GetType().Name);
                    if (data != null) JsonUtility.FromJsonOverwrite(data.text, component);
                }
                created.Add(go);
            }
            // Wiring starts only after every root and its components exist, so Placeholder can
            // reuse any root's component, whatever its place in the list.
            foreach (var go in created) Wire(go, 0);
            // Buttons are added after wiring, so Wire never visits these children and their click
            // event keeps only the listener added here.
            foreach (var button in buttons)
            {
                string[] path = button.Key.Split('/');
                // First throws when no root has that name, so each key in buttons must start with
                // a name from roots.
                var root = created.First(go => go.name == path[0]);
                // For WheelOfFortune/closeBtn this makes closeBtn under WheelOfFortune. The Image
                // gives the Button a graphic.
                var child = new GameObject(path[1], typeof(RectTransform), typeof(Image), typeof(Button));
                child.transform.SetParent(root.transform, false);
                // m_OnClick is the Button's own event field, the one the inspector stores. The
                // listener calls the named method on the root's component, here
                // WheelOfFortunePopUpController.Hide.
                WireEvent(child, root, "Button.m_OnClick", button.Value);
            }
            // Resources prefabs are built after the scene is wired, so their placeholders can
            // reuse scene components. They must be registered before the parts and points below
            // load them by path.
            foreach (var folder in resourcePrefabs) ResourcePrefabs(folder.Key, folder.Value);
            // The loaded prefab replaces whatever the field held. The path, such as
            // Cinematics/Intro or Enemies/Suspect, must be one registered by ResourcePrefabs.
            foreach (var part in resourceParts) ResourcePart(part.Key, (prefab, held) => Resources.Load<GameObject>(part.Value));
            foreach (var point in resourcePoints) ResourcePart(point.Key, (prefab, held) =>
            {
                // An existing Transform in the field is reused. Otherwise a new object is named
                // after the last field segment with any index removed: enemyTargets[0] gives
                // enemyTargets, and spawnPoint stays spawnPoint.
                var at = held as Transform ?? new GameObject(point.Key.Substring(point.Key.LastIndexOf('.') + 1).Split('[')[0]).transform;
                // Parented to the Resources prefab so the point travels with it.
                at.SetParent(prefab.transform, false);
                // The position is local to the prefab. For Level5's suspect spawnPoint it is 15
                // units ahead on z.
                at.localPosition = point.Value;
                return at;
            });
            // Only now are the roots handed over as the loaded scene, and Engine.Step runs one
            // step of it.
            Engine.LoadScene(created);
            Engine.Step();
        }

        /// <summary>
        /// Wires every component on the object except its Transform or RectTransform. Depth counts
        /// how many placeholder levels lie above this object.
        /// </summary>
        static void Wire(GameObject go, int depth)
        {
            foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
                WireFields(c, go, depth, 0);
        }

        /// <summary>
        /// Fills the serialized fields of a component or nested data object. Nesting counts how
        /// many data objects deep the walk is: levels 0 to 3 are wired and deeper ones are left
        /// alone.
        /// </summary>
        static void WireFields(object target, GameObject owner, int depth, int nesting)
        {
            if (nesting > 3) return;
            // Looks up a panel field by the runtime type's name and finds it whether it is public
            // or private.
            FieldInfo panel = panels.TryGetValue(target.GetType().Name, out string panelField) ? target.GetType().GetField(panelField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) : null;
            // The panel field is wired before the others, so it exists when the remaining
            // placeholders are parented to it.
            if (panel != null)
            {
                panel.SetValue(target, WireValue(panel.GetValue(target), panel.FieldType, panel.DeclaringType.Name + "." + panelField, owner, depth, nesting));
                // From here on, owner is the panel's GameObject, or the Animator's GameObject for
                // an Animator panel. For RewardPanelClass, earnedCoinPanel and the rest are then
                // made under root, so hiding root hides them.
                owner = panel.GetValue(target) as GameObject ?? ((Component)panel.GetValue(target)).gameObject;
            }
            // Only the fields Serializer reports as serialized are visited, in its order. Under
            // and panel lookups depend on that order.
            foreach (FieldInfo field in Serializer.SerializedFields(target.GetType()))
            {
                // Keys use the declaring type, so an inherited field is listed under its base
                // class, as MonoBehaviourUI.animator is for every page.
                string key = field.DeclaringType.Name + "." + field.Name;
                // Blank fields keep their current value, often null, and get no placeholder.
                if (blanks.Contains(key)) continue;
                object value = field.GetValue(target);
                // Arrays are only lengthened, never cut. If JSON gives
                // GarageMenuController.upgradeItems 3 elements, a 7-long array takes those 3, and
                // the last 4 start empty and are wired below. A null field is not an Array and is
                // left to WireValue.
                if (arrays.TryGetValue(key, out int length) && value is Array shorter && shorter.Length < length)
                {
                    var longer = Array.CreateInstance(field.FieldType.GetElementType(), length);
                    shorter.CopyTo(longer, 0);
                    // The longer array is stored on the target and also becomes value, so the loop
                    // below wires it.
                    field.SetValue(target, value = longer);
                }
                if (value is Array array)
                {
                    // Each element is wired under the array's key. For a key in rows, each element
                    // gets its own child, Items0, Items1 and so on, under the owner, so the
                    // element's references are kept apart.
                    for (int i = 0; i < array.Length; i++) array.SetValue(WireValue(array.GetValue(i), array.GetType().GetElementType(), key, rows.Contains(key) ? Row(owner, field.Name + i) : owner, depth, nesting), i);
                }
                else field.SetValue(target, WireValue(value, field.FieldType, key, owner, depth, nesting));
            }
        }

        /// <summary>A reference the scene would hold: a placeholder where it is missing, nested data wired inside.</summary>
        static object WireValue(object value, Type type, string key, GameObject owner, int depth, int nesting)
        {
            // Unity's bool conversion also treats destroyed objects as missing. A live reference,
            // such as one from JSON, is kept as is.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                return value == null || !(UnityEngine.Object)value ? Placeholder(type, key, owner, depth) : value;
            // The walk goes into a value only when it is one of the game's own structs or
            // serializable classes and not a collection. Engine structs such as Vector3 are
            // skipped by the assembly check.
            if (value != null && type.Assembly == GameAssembly && !(value is System.Collections.IEnumerable) && (type.IsValueType || type.IsSerializable))
                WireFields(value, owner, depth, nesting + 1);
            // A struct is wired as a boxed copy. Returning that box lets the caller store the
            // wired copy back in the field.
            return value;
        }

        /// <summary>The owner's child at that path, its first name being the last child made of that name.</summary>
        static Transform Under(GameObject owner, string path)
        {
            // Splitting at the first slash only: root/fullRepairPanel gives root and
            // fullRepairPanel.
            string[] names = path.Split(new[] { '/' }, 2);
            // Last throws when no child has that name, so the named sibling's field must be wired
            // first. Last picks the newest copy: with ArrowManagerClass, spr's holder Arrow is the
            // one targetCounterTxt goes under if spr comes first.
            Transform first = owner.transform.Cast<Transform>().Last(t => t.name == names[0]);
            // The rest of the path is searched below that child with Transform.Find.
            return names.Length > 1 ? first.Find(names[1]) : first;
        }

        /// <summary>A child object holding one element of an array of data classes.</summary>
        static GameObject Row(GameObject owner, string name)
        {
            var row = new GameObject(name);
            row.transform.SetParent(owner.transform, false);
            // Under a UI owner the row gets a RectTransform, which takes the place of its
            // Transform, so it lays out like its siblings.
            if (owner.transform is RectTransform) row.AddComponent<RectTransform>();
            return row;
        }

        /// <summary>The scene's instance of the type if there is one, else a child object named after the field
        /// with a component of that type, or a blank asset.</summary>
        static UnityEngine.Object Placeholder(Type type, string key, GameObject owner, int depth)
        {
            // The field name, e.g. nitroBtn from VehicleControlHUDController.nitroBtn. It names
            // the new child or asset.
            string name = key.Substring(key.LastIndexOf('.') + 1);
            // The checks run in order, and the first that applies wins: a link, a prefab, a scene
            // instance, the page's own Animator, then a new child or asset.
            if (links.TryGetValue(key, out string path))
            {
                var linked = Commands.Find(path);
                // The linked object is returned as the field's type: the GameObject, its
                // transform, or a component from it. VehicleCameraController.target gets PlayerCar
                // this way.
                return type == typeof(GameObject) ? (UnityEngine.Object)linked : typeof(Transform).IsAssignableFrom(type) ? linked.transform : linked.GetComponent(type);
            }
            // Listed prefab fields get their components. Any other GameObject field whose name
            // contains prefab, in any case, gets an empty prefab, since prefabParts is then null.
            if (prefabs.TryGetValue(key, out var prefabParts) || (type == typeof(GameObject) && name.ToLower().Contains("prefab")))
                return Prefab(type, key, prefabParts ?? new Type[0]);
            // Only game types are shared. A field typed as a base class takes the first matching
            // instance in roots order, so a SceneRootManager field gets GarageScene's. Engine
            // types such as Camera always get a new child.
            var existing = type.Assembly == GameAssembly ? sceneComponents.FirstOrDefault(type.IsInstanceOfType) : null;
            if (existing != null) return existing;
            // A page's inherited animator field uses the Animator on its own root, as Garage and
            // Shop carry one.
            var own = key == "MonoBehaviourUI.animator" ? owner.GetComponent(type) : null;
            if (own != null) return own;
            // Objects made here are wired one level deeper, so creation stops two levels below a
            // root. A root's field makes a child wired at depth 1, that child's field makes a
            // grandchild wired at depth 2, and the grandchild's reference fields stay null.
            if (type.IsAbstract || depth >= 2) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(name);
                // Parent choice: the named sibling from under, else the owner. Then any holder
                // path is built below it. DialogManager.img gets a new ImageFrame under the owner,
                // and the img child goes inside it.
                var holder = under.TryGetValue(key, out string parent) ? Under(owner, parent) : owner.transform;
                // Holder objects are made fresh for each field, even when two fields name the same
                // path.
                if (holders.TryGetValue(key, out string between))
                    foreach (string part in between.Split('/'))
                    {
                        var next = new GameObject(part);
                        next.transform.SetParent(holder, false);
                        holder = next.transform;
                    }
                // holderParts go on the innermost holder, not on the child. The ImageFrame made
                // for DialogManager.img gets the Animator.
                if (holderParts.TryGetValue(key, out var around)) foreach (var part in around) holder.gameObject.AddComponent(part);
                child.transform.SetParent(holder, false);
                // A RectTransform is used whenever the owner is UI, even when a holder sits
                // between them.
                if (owner.transform is RectTransform) child.AddComponent<RectTransform>();
                // Fields typed GameObject or Transform get their extra parts here, before
                // returning below. Component fields get theirs after their own component is added.
                if (!typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))
                    if (parts.TryGetValue(key, out var objectParts)) foreach (var part in objectParts) child.AddComponent(part);
                if (type == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(type)) return child.AddComponent(type);
                // The field's own component is added first and the listed parts after it. Each
                // element of QuizGameController.answerBtns gets its child with this component plus
                // a Text.
                var component = child.AddComponent(type);
                if (parts.TryGetValue(key, out var extra)) foreach (var part in extra) child.AddComponent(part);
                // A Selectable with no image gets the child's Image, or a new one, so its graphic
                // is set.
                if (component is Selectable control && control.image == null) control.image = child.GetComponent<Image>() ?? child.AddComponent<Image>();
                // The new child's components are wired one level deeper, which the depth check
                // above counts.
                Wire(child, depth + 1);
                return component;
            }
            // Any other Object type, an asset rather than a scene object, is constructed directly.
            // True allows a non-public constructor.
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>A blank prefab asset (outside the scene) with the components the code finds on its copies.</summary>
        static UnityEngine.Object Prefab(Type type, string key, Type[] parts)
        {
            // Prefabs always carry a RectTransform and are named after the field, e.g. itemPrefab.
            var go = new GameObject(key.Substring(key.LastIndexOf('.') + 1), typeof(RectTransform));
            // Inactive while being filled, as with the roots.
            go.SetActive(false);
            foreach (var part in parts) go.AddComponent(part);
            // Prefab JSON goes to every MonoBehaviour on it. TargetClass.targetPrefab's Health
            // gets vehicleType 1 this way.
            if (prefabData.TryGetValue(key, out string data)) foreach (var part in go.GetComponents<MonoBehaviour>()) JsonUtility.FromJsonOverwrite(data, part);
            // A GameObject field gets no typed component. Other fields reuse a listed part of that
            // type or add one.
            var component = type == typeof(GameObject) ? null : go.GetComponent(type) ?? go.AddComponent(type);
            // Wired at depth 1, so a prefab's placeholders get children whose own references stay
            // empty.
            Wire(go, 1);
            // Activated only after AsPrefab, so the prefab is active from then on.
            go.AsPrefab().SetActive(true);
            // The field gets the typed component, or the object itself for a GameObject field.
            return component != null ? component : (UnityEngine.Object)go;
        }

        /// <summary>
        /// Builds and registers one prefab per JSON file under the folder. When no folder exists,
        /// it uses the single file named folder.json.
        /// </summary>
        static void ResourcePrefabs(string folder, Type[] parts)
        {
            // Resolved from the app's base directory. For Colleague/PatrolCar there is no such
            // folder, so Colleague/PatrolCar.json is the one file.
            string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            bool one = !System.IO.Directory.Exists(dir);
            // When neither a folder nor a file exists, nothing is registered for this key.
            if (one && !System.IO.File.Exists(dir + ".json")) return;
            // Files are sorted by ordinal order, so prefabs are built in the same order on every
            // system.
            foreach (string file in one ? new[] { dir + ".json" } : System.IO.Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal).ToArray())
            {
                // The file name without .json, e.g. Level3, names the prefab and its Resources
                // path.
                string name = System.IO.Path.GetFileNameWithoutExtension(file);
                var go = new GameObject(name);
                // Inactive while being filled, as with the roots.
                go.SetActive(false);
                string json = System.IO.File.ReadAllText(file);
                foreach (var part in parts)
                {
                    // An engine part's values from the file are the asset's (an Animator's clip length), set as the
                    // imported asset holds them; Unity's JSON overwrites only the game's own types.
                    if (part.Assembly == GameAssembly) JsonUtility.FromJsonOverwrite(json, go.AddComponent(part));
                    else Newtonsoft.Json.JsonConvert.PopulateObject(json, go.AddComponent(part));
                }
                // Children are looked up for the whole folder first, e.g. Guns, then for the one
                // file, e.g. Levels/Level1. Only Level1 of the Levels files gets the eight
                // children.
                if (resourcePrefabChildren.TryGetValue(folder, out var children) || resourcePrefabChildren.TryGetValue(folder + "/" + name, out children))
                    foreach (string child in children)
                    {
                        var part = new GameObject(child);
                        part.transform.SetParent(go.transform, false);
                        // Child parts are keyed by folder and child name, not by file, so
                        // Levels/Coins would serve any level that has a Coins child.
                        if (resourcePrefabChildParts.TryGetValue(folder + "/" + child, out var childParts)) foreach (var type in childParts) part.AddComponent(type);
                        // A child's values sit under its name in the prefab's JSON. When that key
                        // is missing, its components keep their defaults.
                        var values = Newtonsoft.Json.Linq.JObject.Parse(json)[child];
                        if (values != null) foreach (var own in part.GetComponents<MonoBehaviour>()) JsonUtility.FromJsonOverwrite(values.ToString(), own);
                        // For TimeTrial/Finish, the TriggerController's Events field calls Win on
                        // the TimeTrialManager of the same prefab.
                        if (resourcePrefabEvents.TryGetValue(folder + "/" + child, out var wiring)) WireEvent(part, go, wiring[0], wiring[1]);
                    }
                // Resources prefabs are wired at depth 0, like the roots.
                Wire(go, 0);
                go.AsPrefab().SetActive(true);
                // Registered as folder/name, e.g. Levels/Level3, or as the bare key for a single
                // file, e.g. Colleague/PatrolCar. These are the paths that resourceParts and
                // resourcePoints load.
                Resources.Add(one ? folder : folder + "/" + name, go);
            }
        }

        /// <summary>Sets a field path (Component.field.array[i].field, or an element, the array made longer if it
        /// ends before) on a Resources prefab to what value makes of the one it holds.</summary>
        static void ResourcePart(string key, Func<GameObject, object, object> value)
        {
            // For Levels/Level5:LevelManager.PursuitData.enemyTargets[0], this gives the prefab
            // path Levels/Level5 and the names LevelManager, PursuitData and enemyTargets[0].
            string[] at = key.Split(':');
            string[] names = at[1].Split('.');
            var prefab = Resources.Load<GameObject>(at[0]);
            // The first name selects a component on the prefab by its type name. First throws if
            // none matches.
            object target = prefab.GetComponents<Component>().First(c => c.GetType().Name == names[0]);
            for (int i = 1; i < names.Length; i++)
            {
                // enemyTargets[0] splits into enemyTargets, 0 and an empty string. A plain name
                // gives one part, so the length tells an indexed segment from a plain one.
                string[] indexed = names[i].Split('[', ']');
                // The field is looked up on the runtime type, public or private.
                FieldInfo field = target.GetType().GetField(indexed[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object held = field.GetValue(target);
                // An index on the last segment sets one element and keeps the rest of the array.
                if (indexed.Length > 1 && i == names.Length - 1)
                {
                    int n = int.Parse(indexed[1]);
                    var array = (Array)held;
                    // An index past the end lengthens the array to index plus one, keeping what it
                    // held. An empty array with [0] becomes length 1.
                    if (n >= array.Length)
                    {
                        var longer = Array.CreateInstance(array.GetType().GetElementType(), n + 1);
                        array.CopyTo(longer, 0);
                        field.SetValue(target, array = longer);
                    }
                    // The callback gets the prefab and the element's current value, so a point can
                    // reuse a Transform already there.
                    array.SetValue(value(prefab, array.GetValue(n)), n);
                }
                else if (i == names.Length - 1) field.SetValue(target, value(prefab, held));
                else target = indexed.Length > 1 ? ((Array)held).GetValue(int.Parse(indexed[1])) : held;
            }
        }

        /// <summary>An event (Type.field) of a component on the object, wired in the inspector to a public method
        /// (Type.Method) of a component on the target object.</summary>
        static void WireEvent(GameObject on, GameObject target, string eventField, string method)
        {
            // Both arguments are Type.member pairs: TriggerController.Events and
            // TimeTrialManager.Win split into their two names.
            string[] source = eventField.Split('.'), called = method.Split('.');
            var component = on.GetComponents<Component>().First(c => c.GetType().Name == source[0]);
            // The event is read from the field, private or public, so the listener lands on the
            // instance the component already holds.
            var unityEvent = (UnityEngine.Events.UnityEvent)component.GetType().GetField(source[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(component);
            var receiver = target.GetComponents<Component>().First(c => c.GetType().Name == called[0]);
            // Added as a persistent listener, the kind the inspector stores. CreateDelegate binds
            // the named method on the receiver as a no-argument action, and throws if the method
            // does not fit.
            UnityEditor.Events.UnityEventTools.AddPersistentListener(unityEvent, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), receiver, called[1]));
        }

        /// <summary>A part of the scene (garage, city, a game mode): its objects under "Objects", shown for the garage only.</summary>
        static void ScenePart(Core.Managers.SceneRootManager part)
        {
            // The enum value comes from the root's name with Scene removed: GarageScene gives
            // Garage and FreeRideScene gives FreeRide. Enum.Parse throws if the rest is not a
            // value.
            var type = (Core.Managers.SceneRootManager.SceneRootEnum)Enum.Parse(typeof(Core.Managers.SceneRootManager.SceneRootEnum), part.name.Replace("Scene", ""));
            var objects = new GameObject("Objects");
            objects.transform.SetParent(part.transform, false);
            // Only the garage's Objects start active. Every other part's objects stay hidden until
            // shown.
            objects.SetActive(type == Core.Managers.SceneRootManager.SceneRootEnum.Garage);
            // The private type and root fields are set by reflection, before the JSON and wiring
            // pass reaches this component.
            typeof(Core.Managers.SceneRootManager).GetField("type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, type);
            typeof(Core.Managers.SceneRootManager).GetField("root", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, objects);
        }
    }
}
