/*
 * Builds the visible vehicle from the vehicle database by spawning body, doors, windows, mirrors,
 * exhaust, shields, siren, wheels, spoiler and brake-light prefabs under serialized anchor points,
 * destroying each earlier instance first. Init uses a record's regular prefabs, and InitPreview
 * uses its preview variants plus a horn. Both write the same instance fields, and previewShow
 * tells which one ran last. When the root carries VehicleCarPlayerManager, Init hands the new
 * nitro controllers, siren and lamp meshes to that singleton. In the garage, which Init decides by
 * reading GameManager.inGame, parts get convex colliders and the lamps light after a delay. Siren
 * and nitro previews play through coroutines.
 */
namespace PolicePatrol2 {
    using Core.Managers;
    using UnityEngine;

    public class VehicleMeshController : MonoBehaviour {
        #region Body

        /// <summary>
        /// Each serialized Transform is an anchor assigned in the inspector. The unserialized
        /// GameObject next to it holds the instance spawned under that anchor by the latest Init or
        /// InitPreview. That field is null until the first build, and the next build destroys and
        /// replaces it.
        /// </summary>
        [SerializeField] private Transform bodyPoint;
        private GameObject body;
        /// <summary>
        /// Material given to the body. Doors, mirrors, the spoiler and the Init windows read it
        /// after the body step, so the body step must run first. It is only reassigned when a body
        /// prefab exists and gets instantiated; otherwise it keeps the value from an earlier call.
        /// </summary>
        private Material bodyMaterial;

        [Space(8)]
        [SerializeField] private Transform doorBLPoint;
        private GameObject doorBL;
        [SerializeField] private Transform windowBLPoint;
        private GameObject windowBL;

        [SerializeField] private Transform doorBRPoint;
        private GameObject doorBR;
        [SerializeField] private Transform windowBRPoint;
        private GameObject windowBR;

        [SerializeField] private Transform doorFLPoint;
        private GameObject doorFL;
        [SerializeField] private Transform windowFLPoint;
        private GameObject windowFL;
        [SerializeField] private Transform mirrorWindowLPoint;
        private GameObject mirrorWindowL;

        [SerializeField] private Transform doorFRPoint;
        private GameObject doorFR;
        [SerializeField] private Transform windowFRPoint;
        private GameObject windowFR;
        [SerializeField] private Transform mirrorWindowRPoint;
        private GameObject mirrorWindowR;

        [Space(8)]
        [SerializeField] private Transform exhaustPoint;
        private GameObject exhaust;
        /// <summary>
        /// Component on the current exhaust instance whose nitroPoints mark where nitro effects are
        /// spawned. Init fills it, and PlayPreviewNitro reads it again from exhaust, so it also
        /// follows a preview exhaust.
        /// </summary>
        private PlayerExhaustController exhaustController;

        [SerializeField] private Transform shieldBackPoint;
        private GameObject shieldBack;
        [SerializeField] private Transform shieldFrontPoint;
        private GameObject shieldFront;
        [SerializeField] private Transform shieldMiddlePoint;
        private GameObject shieldMiddle;

        [SerializeField] private Transform sirenPoint;
        private GameObject siren;
        /// <summary>
        /// Only InitPreview creates or destroys this, and it parents it under bodyPoint. Init
        /// neither builds nor removes it.
        /// </summary>
        private GameObject horn;

        [SerializeField] private Transform spoilerPoint;
        private GameObject spoiler;

        [Space(8)]
        [SerializeField] private Transform wheelBL;
        private GameObject ringBL;
        private GameObject tireBL;
        [SerializeField] private Transform wheelBR;
        private GameObject ringBR;
        private GameObject tireBR;
        [SerializeField] private Transform wheelFL;
        private GameObject ringFL;
        private GameObject tireFL;
        [SerializeField] private Transform wheelFR;
        private GameObject ringFR;
        private GameObject tireFR;

        /// <summary>
        /// Driver model toggled by ChangeCharacterState. It may be left unassigned, because that
        /// method checks it first.
        /// </summary>
        [SerializeField] private GameObject characterRoot;

        [Space(10)]
        private GameObject brakeLightMeshL;
        [Space(10)]
        private GameObject brakeLightMeshR;

        /// <summary>
        /// Both brake-light meshes are spawned under this single anchor. The right one is told
        /// apart only by its negated X scale.
        /// </summary>
        [SerializeField] private Transform brakeLightMeshPoint;

        /// <summary>
        /// Moved to the record's rear light offsets whenever the lamp meshes are rebuilt. Either
        /// one may be left unassigned.
        /// </summary>
        [SerializeField] private Transform brakeLightL;

        [SerializeField] private Transform brakeLightR;

        // Materials
        private Material ringMaterial;
        /// <summary>
        /// These hold the last siren, horn and shield materials taken from the record. Each is
        /// assigned in the same test that applies it to a renderer.
        /// </summary>
        private Material sirenMaterial;
        private Material hornMaterial;
        private Material shieldMaterial;

        #endregion

        #region Internal_Variables

        /// <summary>
        /// Set to false by Init and true by InitPreview, so other code can tell which set of
        /// prefabs is currently built. Only this class can change it.
        /// </summary>
        public bool previewShow {
            get; private set;
        }

        #endregion

        #region Main_Methods

        /// <summary>
        /// Builds the vehicle whose sorted index the database currently marks as selected, read at
        /// the moment of the call.
        /// </summary>
        public void Init() {
            Init(DatabaseManager.Instance.VehiclesData.indexSelected);
        }

        /// <summary>
        /// Rebuilds every part for VehiclesSorted[index] from the regular, non-preview prefabs.
        /// Each part follows one pattern: destroy the old instance, read the prefab into the same
        /// field, and if that prefab is non-null, swap the field for an instance under the part's
        /// anchor. A null prefab leaves the field null and that part absent.
        /// </summary>
        public void Init(int index) {
            // garageState is recomputed only here. InitPreview and the coroutines reuse the value
            // from the latest Init, and it stays false until Init first runs.
            garageState = !GameManager.inGame;

            previewShow = false;
            // index is a position in the sorted list and must be in range. An out-of-range index
            // throws here, before any old part is destroyed.
            DatabaseManager.VehiclesDataClass.VehicleDataClass veh = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index];

            // Only the Y of this object's local position changes, to the vehicle's root height
            // offset; X and Z keep their current values.
            transform.localPosition = new Vector3(transform.localPosition.x, veh.RootHeightOffset, transform.localPosition.z);
            // The record's Init runs before any of its getters are read below. InitPreview skips
            // this call.
            veh.Init();

            // Body
            bodyPoint.transform.localPosition = new Vector3(bodyPoint.transform.localPosition.x, veh.CarHeightCustomize.GetHeightOffsetBody, bodyPoint.transform.localPosition.z);

            // Unity's bool conversion is false both for null and for an already destroyed object,
            // so this check also holds on the first call. Destroy takes effect at the end of the
            // frame, so old and new parts coexist until then.
            if (body)
                Destroy(body);
            // The field first receives the record's prefab, and the inner assignment then replaces
            // it with the spawned instance. This way, a later call destroys only the instance and
            // never the prefab asset.
            if ((body = veh.GetVehicle)) {
                body = GameObjectHelper.InstantiateLocal(body, bodyPoint.transform, Vector3.zero, Quaternion.identity);
                if (body) {
                    if ((bodyMaterial = veh.GetBodyColorPrefab)) {
                        // Only the first MeshRenderer and the first SkinnedMeshRenderer found in
                        // the hierarchy get the body material. Any further renderers keep the
                        // materials of the prefab.
                        body.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                        if (body.GetComponentInChildren<SkinnedMeshRenderer>())
                            body.GetComponentInChildren<SkinnedMeshRenderer>().material = bodyMaterial;

                        // In the garage, the body gets a convex MeshCollider whose sharedMesh is
                        // then set to the record's collision mesh. Because this sits inside the
                        // material test, a body without a body material gets no collider.
                        if (garageState) {
                            body.AddComponent<MeshCollider>().convex = true;
                            body.GetComponent<MeshCollider>().sharedMesh = veh.GetCollisionMesh;
                        }
                    }
                }
            }

            // DoorBL
            if (doorBL)
                Destroy(doorBL);
            // Doors follow the body's pattern. They take bodyMaterial when it is set and, in the
            // garage, a convex MeshCollider for which no collision mesh is assigned here.
            if ((doorBL = veh.GetDoorBL)) {
                doorBL = GameObjectHelper.InstantiateLocal(doorBL, doorBLPoint);
                if (bodyMaterial)
                    doorBL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorBL.AddComponent<MeshCollider>().convex = true;
            }
            // DoorBR
            if (doorBR)
                Destroy(doorBR);
            if ((doorBR = veh.GetDoorBR)) {
                doorBR = GameObjectHelper.InstantiateLocal(doorBR, doorBRPoint);
                if (bodyMaterial)
                    doorBR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorBR.AddComponent<MeshCollider>().convex = true;
            }

            // DoorFL
            if (doorFL)
                Destroy(doorFL);
            if ((doorFL = veh.GetDoorFL)) {
                doorFL = GameObjectHelper.InstantiateLocal(doorFL, doorFLPoint);
                if (bodyMaterial)
                    doorFL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorFL.AddComponent<MeshCollider>().convex = true;
            }
            // DoorFR
            if (doorFR)
                Destroy(doorFR);
            if ((doorFR = veh.GetDoorFR)) {
                doorFR = GameObjectHelper.InstantiateLocal(doorFR, doorFRPoint);
                if (bodyMaterial)
                    doorFR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorFR.AddComponent<MeshCollider>().convex = true;
            }

            // WindowBL
            if (windowBL)
                Destroy(windowBL);
            // In Init, windows are painted with the body material like the doors, and they also
            // get garage colliders.
            if ((windowBL = veh.GetWindowBL)) {
                windowBL = GameObjectHelper.InstantiateLocal(windowBL, windowBLPoint);
                if (bodyMaterial)
                    windowBL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    windowBL.AddComponent<MeshCollider>().convex = true;
            }
            // WindowBR
            if (windowBR)
                Destroy(windowBR);
            if ((windowBR = veh.GetWindowBR)) {
                windowBR = GameObjectHelper.InstantiateLocal(windowBR, windowBRPoint);
                if (bodyMaterial)
                    windowBR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    windowBR.AddComponent<MeshCollider>().convex = true;
            }

            // WindowFL
            if (windowFL)
                Destroy(windowFL);
            if ((windowFL = veh.GetWindowFL)) {
                windowFL = GameObjectHelper.InstantiateLocal(windowFL, windowFLPoint);
                if (bodyMaterial)
                    windowFL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    windowFL.AddComponent<MeshCollider>().convex = true;
            }
            // WindowFR
            if (windowFR)
                Destroy(windowFR);
            if ((windowFR = veh.GetWindowFR)) {
                windowFR = GameObjectHelper.InstantiateLocal(windowFR, windowFRPoint);
                if (bodyMaterial)
                    windowFR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    windowFR.AddComponent<MeshCollider>().convex = true;
            }

            // MirrorWindowL
            if (mirrorWindowL)
                Destroy(mirrorWindowL);
            // Mirrors take the body material but never get a collider, in or out of the garage.
            if ((mirrorWindowL = veh.GetMirrorL)) {
                mirrorWindowL = GameObjectHelper.InstantiateLocal(mirrorWindowL, mirrorWindowLPoint);
                if (bodyMaterial)
                    mirrorWindowL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;
            }
            // MirrorWindowR
            if (mirrorWindowR)
                Destroy(mirrorWindowR);
            if ((mirrorWindowR = veh.GetMirrorR)) {
                mirrorWindowR = GameObjectHelper.InstantiateLocal(mirrorWindowR, mirrorWindowRPoint);
                if (bodyMaterial)
                    mirrorWindowR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;
            }

            // Exhaust
            if (exhaust)
                Destroy(exhaust);
            // The nitro setup below runs only when this object's root carries a
            // VehicleCarPlayerManager and that manager's singleton has a controller. Otherwise the
            // exhaust is spawned without nitro effects.
            if ((exhaust = veh.GetExhaustPrefab)) {
                exhaust = GameObjectHelper.InstantiateLocal(exhaust, exhaustPoint);
                exhaustController = exhaust.GetComponent<PlayerExhaustController>();
                if (transform.root.GetComponent<VehicleCarPlayerManager>() && VehicleCarPlayerManager.Instance.controller) {
                    // The controller's nitro array is replaced with one new controller per nitro
                    // point of this exhaust; for example, an exhaust with two nitroPoints gives a
                    // two-element array.
                    VehicleCarPlayerManager.Instance.controller.carParticles.nitroControllers = new PlayerNitroController[exhaustController.nitroPoints.Length];
                    for (int i = 0; i < exhaustController.nitroPoints.Length; i++) {
                        // Each nitro instance is parented to its point and then zeroed locally, so
                        // it sits exactly on the point whatever offset or rotation the prefab
                        // carries.
                        VehicleCarPlayerManager.Instance.controller.carParticles.nitroControllers[i] = Instantiate(veh.GetNitroPrefab, exhaustController.nitroPoints[i]).GetComponent<PlayerNitroController>();
                        VehicleCarPlayerManager.Instance.controller.carParticles.nitroControllers[i].transform.localPosition = Vector3.zero;
                        VehicleCarPlayerManager.Instance.controller.carParticles.nitroControllers[i].transform.localRotation = Quaternion.identity;
                        // The authored emission rate of the first instance is saved as
                        // ParticleEmmitMax before emission is zeroed, so the maximum survives for
                        // later use. All instances share the single value taken from element 0.
                        if (i == 0)
                            VehicleCarPlayerManager.Instance.controller.carParticles.ParticleEmmitMax = VehicleCarPlayerManager.Instance.controller.carParticles.nitroControllers[i].nitroParticle.emission.rateOverTime.constant;
                        // Particle system modules are handles into the system, so writing
                        // rateOverTime on this local copy silences the actual particles. Nitro
                        // therefore starts with no emission.
                        var emission = VehicleCarPlayerManager.Instance.controller.carParticles.nitroControllers[i].nitroParticle.emission;
                        emission.rateOverTime = 0;
                    }
                }
            }

            // Shield Back
            if (shieldBack)
                Destroy(shieldBack);
            // Shields are forced to unit local scale whatever the prefab's scale is. Even in this
            // non-preview build, they use the record's preview shield material.
            if ((shieldBack = veh.GetShieldBackPrefab)) {
                shieldBack = GameObjectHelper.InstantiateLocal(shieldBack, shieldBackPoint);
                shieldBack.transform.localScale = Vector3.one;
                if (shieldBack) {
                    // The assignment inside the test stores the record's shield material, and the
                    // renderer is only changed when that material is non-null.
                    if (shieldMaterial = veh.GetPreviewShieldColorPrefab) {
                        shieldBack.GetComponentInChildren<MeshRenderer>().material = shieldMaterial;
                    }
                }
            }

            // Shield Front
            if (shieldFront)
                Destroy(shieldFront);
            if ((shieldFront = veh.GetShieldFrontPrefab)) {
                shieldFront = GameObjectHelper.InstantiateLocal(shieldFront, shieldFrontPoint);
                shieldFront.transform.localScale = Vector3.one;
                if (shieldFront) {
                    if (shieldMaterial = veh.GetPreviewShieldColorPrefab) {
                        shieldFront.GetComponentInChildren<MeshRenderer>().material = shieldMaterial;
                    }
                }
            }

            // Shield Side
            if (shieldMiddle)
                Destroy(shieldMiddle);
            if ((shieldMiddle = veh.GetShieldSidePrefab)) {
                shieldMiddle = GameObjectHelper.InstantiateLocal(shieldMiddle, shieldMiddlePoint);
                shieldMiddle.transform.localScale = Vector3.one;
                if (shieldMiddle) {
                    if (shieldMaterial = veh.GetPreviewShieldColorPrefab) {
                        // The side shield may contain several renderers, so every MeshRenderer in
                        // it gets the shield material. The front and back pieces only change their
                        // first renderer.
                        foreach (var item in shieldMiddle.GetComponentsInChildren<MeshRenderer>())
                            item.material = shieldMaterial;
                    }
                }
            }

            // Siren
            if (siren)
                Destroy(siren);
            if ((siren = veh.GetSirenPrefab)) {
                // The siren is spawned at the anchor's origin with Vector3.up * 180 as its
                // rotation argument.
                siren = GameObjectHelper.InstantiateLocal(siren, sirenPoint, Vector3.zero, Vector3.up * 180);
                // On a root carrying VehicleCarPlayerManager, the singleton is given this siren's
                // PoliceSirenController. Unlike the nitro setup, this step does not test the
                // manager's controller.
                if (transform.root.GetComponent<VehicleCarPlayerManager>())
                    VehicleCarPlayerManager.Instance.siren = siren.GetComponent<PoliceSirenController>();

                if (siren) {
                    if ((sirenMaterial = veh.GetPreviewSirenColorPrefab)) {
                        siren.GetComponentInChildren<MeshRenderer>().material = sirenMaterial;
                    }
                }
            }

            // Ring
            ringMaterial = veh.GetRingColorPrefab;

            // Wheels
            wheelBL.localPosition = DatabaseManager.Instance.VehiclesData.RearWheelLPosition(index);
            // Each wheel anchor takes its position from VehiclesData for this index and the
            // record's TierScale as its scale. This happens before the tire and ring are spawned
            // under it.
            wheelBL.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // TireBL
            if (tireBL)
                Destroy(tireBL);
            // Left tires in Init are spawned with Vector3.up * 180 as rotation, while right tires
            // use the two-argument overload. Only the X scale comes from the tire upgrade; Y and Z
            // stay at 1.
            if ((tireBL = veh.GetTirePrefab)) {
                tireBL = GameObjectHelper.InstantiateLocal(tireBL, wheelBL, Vector3.zero, Vector3.up * 180);
                tireBL.transform.localScale = new Vector3(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetTireScaleX, 1, 1);
            }

            // RingBL
            if (ringBL)
                Destroy(ringBL);
            if ((ringBL = veh.GetRingPrefab)) {
                // Rings are mirrored across the wheels. Left rings use the negated ring offset and
                // Vector3.up * 180, and right rings use the offset as is with identity. With an
                // offset of (0.05, 0, 0), the left ring sits at (-0.05, 0, 0) and the right one at
                // (0.05, 0, 0) in wheel space.
                ringBL = GameObjectHelper.InstantiateLocal(ringBL, wheelBL, -DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingOffset, Vector3.up * 180);
                ringBL.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingScale;
                // The upgrade's ring scale is applied, and then its X is forced back to 1, so only
                // Y and Z change; for example, (1.2, 1.1, 1.1) ends as (1, 1.1, 1.1).
                ringBL.transform.localScale = new Vector3(1, ringBL.transform.localScale.y, ringBL.transform.localScale.z);
                if (ringMaterial) {
                    // The ring material goes onto the first MeshRenderer under the ring's first
                    // child. Ring prefabs therefore need at least one child, or GetChild(0)
                    // throws.
                    ringBL.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            // The rear right wheel repeats the left steps with its own position, a plain tire
            // spawn and the positive ring offset.
            wheelBR.localPosition = DatabaseManager.Instance.VehiclesData.RearWheelRPosition(index);
            wheelBR.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // TireBR
            if (tireBR)
                Destroy(tireBR);
            if ((tireBR = veh.GetTirePrefab)) {
                tireBR = GameObjectHelper.InstantiateLocal(tireBR, wheelBR);
                tireBR.transform.localScale = new Vector3(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetTireScaleX, 1, 1);
            }
            // RingBR
            if (ringBR)
                Destroy(ringBR);
            if ((ringBR = veh.GetRingPrefab)) {
                ringBR = GameObjectHelper.InstantiateLocal(ringBR, wheelBR, DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingOffset, Quaternion.identity);
                ringBR.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingScale;
                ringBR.transform.localScale = new Vector3(1, ringBR.transform.localScale.y, ringBR.transform.localScale.z);
                if (ringMaterial) {
                    ringBR.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            wheelFL.localPosition = DatabaseManager.Instance.VehiclesData.FrontWheelLPosition(index);
            wheelFL.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // tireFL
            if (tireFL)
                Destroy(tireFL);
            if ((tireFL = veh.GetTirePrefab)) {
                tireFL = GameObjectHelper.InstantiateLocal(tireFL, wheelFL, Vector3.zero, Vector3.up * 180);
                tireFL.transform.localScale = new Vector3(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetTireScaleX, 1, 1);
            }
            // RingFL
            if (ringFL)
                Destroy(ringFL);
            if ((ringFL = veh.GetRingPrefab)) {
                ringFL = GameObjectHelper.InstantiateLocal(ringFL, wheelFL, -DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingOffset, Vector3.up * 180);
                ringFL.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingScale;
                ringFL.transform.localScale = new Vector3(1, ringFL.transform.localScale.y, ringFL.transform.localScale.z);
                if (ringMaterial) {
                    ringFL.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            wheelFR.localPosition = DatabaseManager.Instance.VehiclesData.FrontWheelRPosition(index);
            wheelFR.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // TireFR
            if (tireFR)
                Destroy(tireFR);
            if ((tireFR = veh.GetTirePrefab)) {
                tireFR = GameObjectHelper.InstantiateLocal(tireFR, wheelFR);
                tireFR.transform.localScale = new Vector3(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetTireScaleX, 1, 1);
            }
            // RingFR
            if (ringFR)
                Destroy(ringFR);
            if ((ringFR = veh.GetRingPrefab)) {
                ringFR = GameObjectHelper.InstantiateLocal(ringFR, wheelFR, DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingOffset, Quaternion.identity);
                ringFR.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetRingScale;
                ringFR.transform.localScale = new Vector3(1, ringFR.transform.localScale.y, ringFR.transform.localScale.z);
                if (ringMaterial) {
                    ringFR.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            // Spoiler
            if (spoiler)
                Destroy(spoiler);
            // The spoiler takes the body material when there is one and never gets a collider.
            if ((spoiler = veh.GetSpoilerPrefab)) {
                spoiler = GameObjectHelper.InstantiateLocal(spoiler, spoilerPoint);
                if (bodyMaterial)
                    spoiler.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;
            }

            // Character
            ChangeCharacterState(true);

            // LampMesh
            if (lastIndexSelected != DatabaseManager.Instance.VehiclesData.indexSelected || lastIndexPreviewSelected != DatabaseManager.Instance.VehiclesData.indexPreviewSelected) {
                // This block only runs when the selected or preview index differs from the values
                // stored at the end of the previous call. Both trackers start at -1, so the first
                // call rebuilds unless the database indices are also -1. Otherwise the existing
                // lamp meshes and light positions stay as they are.
                if (brakeLightMeshL)
                    Destroy(brakeLightMeshL);
                if (brakeLightMeshR)
                    Destroy(brakeLightMeshR);

                // Both fields first take the same prefab, and then each is replaced by its own
                // instance under brakeLightMeshPoint. This gives two separate copies of one
                // prefab.
                if ((brakeLightMeshL = brakeLightMeshR = veh.GetLight)) {
                    brakeLightMeshR = GameObjectHelper.InstantiateLocal(brakeLightMeshR, brakeLightMeshPoint);
                    // The meshes start active only when the selected index is unchanged, that is,
                    // when only the preview index moved. For example, lastIndexSelected 2 with
                    // indexSelected 2 gives active, while indexSelected 3 gives inactive.
                    brakeLightMeshR.SetActive(lastIndexSelected == DatabaseManager.Instance.VehiclesData.indexSelected);
                    brakeLightMeshL = GameObjectHelper.InstantiateLocal(brakeLightMeshL, brakeLightMeshPoint);
                    brakeLightMeshL.SetActive(lastIndexSelected == DatabaseManager.Instance.VehiclesData.indexSelected);

                    // Negating X mirrors the right copy: a prefab scale of (1, 1, 1) becomes (-1,
                    // 1, 1). This is how one prefab serves both sides.
                    brakeLightMeshR.transform.localScale = new Vector3(-brakeLightMeshR.transform.localScale.x, brakeLightMeshR.transform.localScale.y, brakeLightMeshR.transform.localScale.z);

                    // On a car whose root has the manager and controller, the meshes are handed to
                    // the car lights and switched off, overriding the state set just above.
                    if (transform.root.GetComponent<VehicleCarPlayerManager>() && VehicleCarPlayerManager.Instance.controller) {
                        VehicleCarPlayerManager.Instance.controller.carLights.LampMeshLeft = brakeLightMeshL;
                        VehicleCarPlayerManager.Instance.controller.carLights.LampMeshRight = brakeLightMeshR;
                        brakeLightMeshL.SetActive(false);
                        brakeLightMeshR.SetActive(false);
                    }
                }

                if (brakeLightL)
                    brakeLightL.localPosition = veh.rearLightLOffset;
                if (brakeLightR)
                    brakeLightR.localPosition = veh.rearLightROffset;
            }

            // In the garage, every coroutine on this component is stopped, which also cuts short a
            // running siren or nitro preview, and then the lamps are lit. Coroutines cannot start
            // on an inactive object, so when this component is disabled, the lamps are set at once
            // with no delay or sound.
            if (garageState) {
                StopAllCoroutines();
                if (isActiveAndEnabled)
                    StartCoroutine(LightFlaresOn());
                else
                    LightFlaresOnActivate();
            }

            // The trackers are updated last, so the lamp test above always compares against the
            // values from the previous call.
            lastIndexSelected = DatabaseManager.Instance.VehiclesData.indexSelected;
            lastIndexPreviewSelected = DatabaseManager.Instance.VehiclesData.indexPreviewSelected;
        }

        /// <summary>
        /// Rebuilds the model for VehiclesSorted[index] from the record's preview prefabs and
        /// materials, following Init with these differences: the record's Init is not called,
        /// garageState is not recomputed, windows keep their prefab material, the exhaust gets no
        /// nitro setup, a horn is spawned, the siren is not handed to any manager, and left tires
        /// are mirrored by a negative X scale rather than a rotation.
        /// </summary>
        public void InitPreview(int index) {
            previewShow = true;
            DatabaseManager.VehiclesDataClass.VehicleDataClass veh = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index];

            transform.localPosition = new Vector3(transform.localPosition.x, veh.RootHeightOffset, transform.localPosition.z);

            // This uses the preview body height from the customize data instead of the regular
            // body height.
            bodyPoint.transform.localPosition = new Vector3(bodyPoint.transform.localPosition.x, veh.CarHeightCustomize.GetHeightOffsetBodyPreview, bodyPoint.transform.localPosition.z);

            // Body
            if (body)
                Destroy(body);
            if ((body = veh.GetVehicle)) {
                body = GameObjectHelper.InstantiateLocal(body, bodyPoint.transform);
                if (body) {
                    if ((bodyMaterial = veh.GetPreviewBodyColorPrefab)) {
                        body.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                        if (body.GetComponentInChildren<SkinnedMeshRenderer>())
                            body.GetComponentInChildren<SkinnedMeshRenderer>().material = bodyMaterial;

                        if (garageState) {
                            body.AddComponent<MeshCollider>().convex = true;
                            body.GetComponent<MeshCollider>().sharedMesh = veh.GetCollisionMesh;
                        }
                    }
                }
            }

            // DoorBL
            if (doorBL)
                Destroy(doorBL);
            if ((doorBL = veh.GetDoorBL)) {
                doorBL = GameObjectHelper.InstantiateLocal(doorBL, doorBLPoint);
                if (bodyMaterial)
                    doorBL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorBL.AddComponent<MeshCollider>().convex = true;
            }
            // DoorBR
            if (doorBR)
                Destroy(doorBR);
            if ((doorBR = veh.GetDoorBR)) {
                doorBR = GameObjectHelper.InstantiateLocal(doorBR, doorBRPoint);
                if (bodyMaterial)
                    doorBR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorBR.AddComponent<MeshCollider>().convex = true;
            }

            // DoorFL
            if (doorFL)
                Destroy(doorFL);
            if ((doorFL = veh.GetDoorFL)) {
                doorFL = GameObjectHelper.InstantiateLocal(doorFL, doorFLPoint);
                if (bodyMaterial)
                    doorFL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorFL.AddComponent<MeshCollider>().convex = true;
            }
            // DoorFR
            if (doorFR)
                Destroy(doorFR);
            if ((doorFR = veh.GetDoorFR)) {
                doorFR = GameObjectHelper.InstantiateLocal(doorFR, doorFRPoint);
                if (bodyMaterial)
                    doorFR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;

                if (garageState)
                    doorFR.AddComponent<MeshCollider>().convex = true;
            }

            // WindowBL
            if (windowBL)
                Destroy(windowBL);
            // Preview windows receive no material and keep the one from their prefab, but they
            // still get garage colliders.
            if ((windowBL = veh.GetWindowBL)) {
                windowBL = GameObjectHelper.InstantiateLocal(windowBL, windowBLPoint);

                if (garageState)
                    windowBL.AddComponent<MeshCollider>().convex = true;
            }
            // WindowBR
            if (windowBR)
                Destroy(windowBR);
            if ((windowBR = veh.GetWindowBR)) {
                windowBR = GameObjectHelper.InstantiateLocal(windowBR, windowBRPoint);

                if (garageState)
                    windowBR.AddComponent<MeshCollider>().convex = true;
            }

            // WindowFL
            if (windowFL)
                Destroy(windowFL);
            if ((windowFL = veh.GetWindowFL)) {
                windowFL = GameObjectHelper.InstantiateLocal(windowFL, windowFLPoint);

                if (garageState)
                    windowFL.AddComponent<MeshCollider>().convex = true;
            }
            // WindowFR
            if (windowFR)
                Destroy(windowFR);
            if ((windowFR = veh.GetWindowFR)) {
                windowFR = GameObjectHelper.InstantiateLocal(windowFR, windowFRPoint);

                if (garageState)
                    windowFR.AddComponent<MeshCollider>().convex = true;
            }

            // MirrorWindowL
            if (mirrorWindowL)
                Destroy(mirrorWindowL);
            if ((mirrorWindowL = veh.GetMirrorL)) {
                mirrorWindowL = GameObjectHelper.InstantiateLocal(mirrorWindowL, mirrorWindowLPoint);
                if (bodyMaterial)
                    mirrorWindowL.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;
            }
            // MirrorWindowR
            if (mirrorWindowR)
                Destroy(mirrorWindowR);
            if ((mirrorWindowR = veh.GetMirrorR)) {
                mirrorWindowR = GameObjectHelper.InstantiateLocal(mirrorWindowR, mirrorWindowRPoint);
                if (bodyMaterial)
                    mirrorWindowR.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;
            }

            // Exhaust
            if (exhaust)
                Destroy(exhaust);
            // The preview exhaust is spawned without nitro controllers. PlayPreviewNitro creates
            // those on demand from this instance.
            if ((exhaust = veh.GetPreviewExhaustPrefab)) {
                exhaust = GameObjectHelper.InstantiateLocal(exhaust, exhaustPoint);
            }

            // Shield Back
            if (shieldBack)
                Destroy(shieldBack);
            if ((shieldBack = veh.GetPreviewShieldBackPrefab)) {
                shieldBack = GameObjectHelper.InstantiateLocal(shieldBack, shieldBackPoint);
                shieldBack.transform.localScale = Vector3.one;

                if (shieldBack) {
                    if (shieldMaterial = veh.GetPreviewShieldColorPrefab) {
                        shieldBack.GetComponentInChildren<MeshRenderer>().material = shieldMaterial;
                    }
                }
            }

            // Shield Front
            if (shieldFront)
                Destroy(shieldFront);
            if ((shieldFront = veh.GetPreviewShieldFrontPrefab)) {
                shieldFront = GameObjectHelper.InstantiateLocal(shieldFront, shieldFrontPoint);
                shieldFront.transform.localScale = Vector3.one;

                if (shieldFront) {
                    if (shieldMaterial = veh.GetPreviewShieldColorPrefab) {
                        shieldFront.GetComponentInChildren<MeshRenderer>().material = shieldMaterial;
                    }
                }
            }

            // Shield Middle
            if (shieldMiddle)
                Destroy(shieldMiddle);
            if ((shieldMiddle = veh.GetPreviewShieldSidePrefab)) {
                shieldMiddle = GameObjectHelper.InstantiateLocal(shieldMiddle, shieldMiddlePoint);
                shieldMiddle.transform.localScale = Vector3.one;

                if (shieldMiddle) {
                    if (shieldMaterial = veh.GetPreviewShieldColorPrefab) {
                        foreach (var item in shieldMiddle.GetComponentsInChildren<MeshRenderer>())
                            item.material = shieldMaterial;
                    }
                }
            }

            // Siren
            if (siren)
                Destroy(siren);
            // The preview siren is spawned the same way as in Init but is not handed to
            // VehicleCarPlayerManager.
            if ((siren = veh.GetPreviewSirenPrefab)) {
                siren = GameObjectHelper.InstantiateLocal(siren, sirenPoint, Vector3.zero, Vector3.up * 180);
                if (siren) {
                    if ((sirenMaterial = veh.GetPreviewSirenColorPrefab)) {
                        siren.GetComponentInChildren<MeshRenderer>().material = sirenMaterial;
                    }
                }
            }

            // Horn
            if (horn)
                Destroy(horn);
            // The horn has no anchor of its own and is spawned under bodyPoint, so it follows the
            // body height set above.
            if ((horn = veh.GetPreviewHornPrefab)) {
                horn = GameObjectHelper.InstantiateLocal(horn, bodyPoint, Vector3.zero, Vector3.up * 180);
                if (horn) {
                    if ((hornMaterial = veh.GetPreviewHornColorPrefab)) {
                        horn.GetComponentInChildren<MeshRenderer>().material = hornMaterial;
                    }
                }
            }

            // Ring
            ringMaterial = veh.GetPreviewRingColorPrefab;

            // Wheels
            wheelBL.localPosition = DatabaseManager.Instance.VehiclesData.RearWheelLPosition(index);
            wheelBL.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;

            // TireBL
            if (tireBL)
                Destroy(tireBL);
            // Preview tires are mirrored by scale: left tires get the negated preview X scale and
            // right tires the positive one. For example, 1.1 becomes -1.1 on the left and 1.1 on
            // the right.
            if ((tireBL = veh.GetPreviewTirePrefab)) {
                tireBL = GameObjectHelper.InstantiateLocal(tireBL, wheelBL);
                tireBL.transform.localScale = new Vector3(-DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewTireScaleX, 1, 1);
            }

            // RingBL
            if (ringBL)
                Destroy(ringBL);
            // Preview rings use the same offset mirroring as in Init, but with the preview offset
            // and scale, and the same forcing of X to 1.
            if ((ringBL = veh.GetPreviewRingPrefab)) {
                ringBL = GameObjectHelper.InstantiateLocal(ringBL, wheelBL, -DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingOffset, Vector3.up * 180);
                ringBL.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingScale;
                ringBL.transform.localScale = new Vector3(1, ringBL.transform.localScale.y, ringBL.transform.localScale.z);
                if (ringMaterial) {
                    ringBL.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            wheelBR.localPosition = DatabaseManager.Instance.VehiclesData.RearWheelRPosition(index);
            wheelBR.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // TireBR
            if (tireBR)
                Destroy(tireBR);
            if ((tireBR = veh.GetPreviewTirePrefab)) {
                tireBR = GameObjectHelper.InstantiateLocal(tireBR, wheelBR);
                tireBR.transform.localScale = new Vector3(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewTireScaleX, 1, 1);
            }
            // RingBR
            if (ringBR)
                Destroy(ringBR);
            if ((ringBR = veh.GetPreviewRingPrefab)) {
                ringBR = GameObjectHelper.InstantiateLocal(ringBR, wheelBR, DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingOffset, Vector3.zero);
                ringBR.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingScale;
                ringBR.transform.localScale = new Vector3(1, ringBR.transform.localScale.y, ringBR.transform.localScale.z);
                if (ringMaterial) {
                    ringBR.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            wheelFL.localPosition = DatabaseManager.Instance.VehiclesData.FrontWheelLPosition(index);
            wheelFL.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // tireFL
            if (tireFL)
                Destroy(tireFL);
            if ((tireFL = veh.GetPreviewTirePrefab)) {
                tireFL = GameObjectHelper.InstantiateLocal(tireFL, wheelFL);
                tireFL.transform.localScale = new Vector3(-DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewTireScaleX, 1, 1);
            }
            // RingFL
            if (ringFL)
                Destroy(ringFL);
            if ((ringFL = veh.GetPreviewRingPrefab)) {
                ringFL = GameObjectHelper.InstantiateLocal(ringFL, wheelFL, -DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingOffset, Vector3.up * 180);
                ringFL.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingScale;
                ringFL.transform.localScale = new Vector3(1, ringFL.transform.localScale.y, ringFL.transform.localScale.z);
                if (ringMaterial) {
                    ringFL.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            wheelFR.localPosition = DatabaseManager.Instance.VehiclesData.FrontWheelRPosition(index);
            wheelFR.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TierScale;
            // TireFR
            if (tireFR)
                Destroy(tireFR);
            if ((tireFR = veh.GetPreviewTirePrefab)) {
                tireFR = GameObjectHelper.InstantiateLocal(tireFR, wheelFR);
                tireFR.transform.localScale = new Vector3(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewTireScaleX, 1, 1);
            }
            // RingFR
            if (ringFR)
                Destroy(ringFR);
            if ((ringFR = veh.GetPreviewRingPrefab)) {
                ringFR = GameObjectHelper.InstantiateLocal(ringFR, wheelFR, DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingOffset, Quaternion.identity);
                ringFR.transform.localScale = DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].TireUpgrade.GetPreviewRingScale;
                ringFR.transform.localScale = new Vector3(1, ringFR.transform.localScale.y, ringFR.transform.localScale.z);
                if (ringMaterial) {
                    ringFR.transform.GetChild(0).GetComponentInChildren<MeshRenderer>().material = ringMaterial;
                }
            }

            // Spoiler
            if (spoiler)
                Destroy(spoiler);
            // The preview spoiler takes the body material, which here is the preview body material
            // set by the body step.
            if ((spoiler = veh.GetPreviewSpoilerPrefab)) {
                spoiler = GameObjectHelper.InstantiateLocal(spoiler, spoilerPoint);
                if (bodyMaterial)
                    spoiler.GetComponentInChildren<MeshRenderer>().material = bodyMaterial;
            }

            // Character
            ChangeCharacterState(true);

            // LampMesh    
            if (lastIndexPreviewSelected != DatabaseManager.Instance.VehiclesData.indexPreviewSelected) {
                // Preview lamp meshes are rebuilt only when the preview index changed since it was
                // last stored. A change of the selected index alone does not trigger a rebuild
                // here.
                if (brakeLightMeshL)
                    Destroy(brakeLightMeshL);
                if (brakeLightMeshR)
                    Destroy(brakeLightMeshR);

                if ((brakeLightMeshL = brakeLightMeshR = veh.GetLight)) {
                    brakeLightMeshR = GameObjectHelper.InstantiateLocal(brakeLightMeshR, brakeLightMeshPoint);
                    // Both copies start inactive, and the garage coroutine below may switch them
                    // on after its delay.
                    brakeLightMeshR.SetActive(false);
                    brakeLightMeshL = GameObjectHelper.InstantiateLocal(brakeLightMeshL, brakeLightMeshPoint);
                    brakeLightMeshL.SetActive(false);

                    brakeLightMeshR.transform.localScale = new Vector3(-brakeLightMeshR.transform.localScale.x, brakeLightMeshR.transform.localScale.y, brakeLightMeshR.transform.localScale.z);

                    // Registration here depends only on the manager's singleton existing, not on
                    // this object's root, and it then reads controller.carLights.
                    if (SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance) {
                        VehicleCarPlayerManager.Instance.controller.carLights.LampMeshLeft = brakeLightMeshL;
                        VehicleCarPlayerManager.Instance.controller.carLights.LampMeshRight = brakeLightMeshR;
                    }
                }

                if (brakeLightL)
                    brakeLightL.localPosition = veh.rearLightLOffset;
                if (brakeLightR)
                    brakeLightR.localPosition = veh.rearLightROffset;
            }

            // Unlike Init, this starts LightFlaresOn without testing isActiveAndEnabled, so
            // callers need this object to be active.
            if (garageState) {
                StopAllCoroutines();
                StartCoroutine(LightFlaresOn());
            }

            // Only the preview tracker is updated, so the next Init still compares the selected
            // index against the value it stored itself.
            lastIndexPreviewSelected = DatabaseManager.Instance.VehiclesData.indexPreviewSelected;
        }

        /// <summary>
        /// Reads the category type from Custom. The Ring case only prints an empty line to the
        /// console, and every other type does nothing.
        /// </summary>
        public void InitCostumzieKit(DatabaseManager.VehiclesDataClass.VehicleDataClass.CustomizeCategoryClass<DatabaseManager.VehiclesDataClass.VehicleDataClass.CustomizeItemClass> Custom) {
            DatabaseManager.VehiclesDataClass.VehicleDataClass.ItemType type = Custom.type;
            switch (type) {
                case DatabaseManager.VehiclesDataClass.VehicleDataClass.ItemType.Ring:
                    print("");
                    break;
            }
        }

        /// <summary>
        /// Returns every part anchor and wheel to identity local rotation. Positions and scales set
        /// by Init stay, sirenPoint and brakeLightMeshPoint are left alone, and no part is rebuilt.
        /// </summary>
        public void ResetControllers() {
            bodyPoint.localRotation = Quaternion.identity;

            doorBLPoint.localRotation = Quaternion.identity;
            windowBLPoint.localRotation = Quaternion.identity;

            doorBRPoint.localRotation = Quaternion.identity;
            windowBRPoint.localRotation = Quaternion.identity;

            doorFLPoint.localRotation = Quaternion.identity;
            windowFLPoint.localRotation = Quaternion.identity;
            mirrorWindowLPoint.localRotation = Quaternion.identity;
            doorFRPoint.localRotation = Quaternion.identity;
            windowFRPoint.localRotation = Quaternion.identity;
            mirrorWindowRPoint.localRotation = Quaternion.identity;

            exhaustPoint.localRotation = Quaternion.identity;
            shieldBackPoint.localRotation = Quaternion.identity;
            shieldFrontPoint.localRotation = Quaternion.identity;
            shieldMiddlePoint.localRotation = Quaternion.identity;
            spoilerPoint.localRotation = Quaternion.identity;

            wheelBL.localRotation = Quaternion.identity;
            wheelBR.localRotation = Quaternion.identity;
            wheelFL.localRotation = Quaternion.identity;
            wheelFR.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Shows or hides the driver model. Showing it also moves it to the characterOffset of
        /// VehiclesData.vehicleNow, which comes from that database entry rather than from the index
        /// given to Init or InitPreview. Hiding it leaves its position unchanged.
        /// </summary>
        public void ChangeCharacterState(bool value) {
            if (characterRoot) {
                characterRoot.SetActive(value);
                if (value)
                    characterRoot.transform.localPosition = DatabaseManager.Instance.VehiclesData.vehicleNow.characterOffset;
            }
        }

        /// <summary>
        /// Database indices stored at the end of the last build; -1 means nothing has been stored
        /// yet. They gate the rebuild of the brake-light meshes.
        /// </summary>
        int lastIndexSelected = -1;
        int lastIndexPreviewSelected = -1;
        /// <summary>
        /// True when the last Init ran with GameManager.inGame false. It decides the colliders, the
        /// lamp coroutine and the active state the lamps are switched to.
        /// </summary>
        bool garageState;

        /// <summary>
        /// Runs the siren for four real-time seconds. It shows the first Animator found under
        /// sirenPoint, inactive ones included, calls ChangeState() on the siren's
        /// PoliceSirenController, waits, and then hides the animator and calls ChangeState(false).
        /// It needs an Animator under sirenPoint and that component on the siren. Real-time waits
        /// keep it running when Time.timeScale is 0.
        /// </summary>
        System.Collections.IEnumerator SirenOnInGarage() {
            if (siren) {
                sirenPoint.GetComponentInChildren<Animator>(true).gameObject.SetActive(true);
                siren.GetComponent<PoliceSirenController>().ChangeState();

                yield return new WaitForSecondsRealtime(4);
                sirenPoint.GetComponentInChildren<Animator>(true).gameObject.SetActive(false);
                siren.GetComponent<PoliceSirenController>().ChangeState(false);
            }
            // With no siren, the routine only waits for one end of frame and then finishes.
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// After one real-time second, this switches both lamp meshes to garageState and plays a
        /// click sound, but only if both meshes exist and both are still off. A repeat run while
        /// they are lit therefore changes nothing and plays no sound.
        /// </summary>
        System.Collections.IEnumerator LightFlaresOn() {
            // Garage only
            yield return new WaitForSecondsRealtime(1);
            if (brakeLightMeshR && brakeLightMeshL && !brakeLightMeshR.activeSelf && !brakeLightMeshL.activeSelf) {
                AudioManager.Instance.SFX.clickSetting[0].PlayOneShot();
                brakeLightMeshR.SetActive(garageState);
                brakeLightMeshL.SetActive(garageState);
            }
        }

        /// <summary>
        /// Immediate version used when coroutines cannot run. It sets both meshes to garageState
        /// with no delay, no sound and no check of their current state, and does nothing if either
        /// mesh is missing.
        /// </summary>
        private void LightFlaresOnActivate() {
            if (!brakeLightMeshR || !brakeLightMeshL)
                return;

            brakeLightMeshR.SetActive(garageState);
            brakeLightMeshL.SetActive(garageState);
        }

        /// <summary>
        /// Drives a nitro particle system by hand with unscaled time, so it animates even when the
        /// game is paused. Simulate advances the system and its children without restarting it. The
        /// timer counts down from 1 to below 0 at the authored emission, then climbs back to 1 with
        /// emission off. At 60 fps, with a delta of about 0.0167, each phase lasts roughly 60
        /// frames. Both loops also end once the particle system is destroyed.
        /// </summary>
        System.Collections.IEnumerator NitroPreview(ParticleSystem nitroParticle) {
            float timer = 1;
            while (timer >= 0 && nitroParticle != null) {
                nitroParticle.Simulate(Time.unscaledDeltaTime, true, false);
                timer -= Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }

            while (timer < 1 && nitroParticle != null) {
                // Setting the emission rate to 0 stops new particles, while the ones already
                // emitted keep being simulated frame by frame until the timer returns to 1.
                nitroParticle.emissionRate = 0;
                nitroParticle.Simulate(Time.unscaledDeltaTime, true, false);
                timer += Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Spawns one preview nitro effect per nitro point of the current exhaust, taken from the
        /// record at index, and animates each with its own NitroPreview coroutine. Only the first
        /// plays the preview sound. exhaust must exist and carry a PlayerExhaustController. The
        /// instances are kept in no field, and a later StopAllCoroutines in Init or InitPreview
        /// halts their animation.
        /// </summary>
        public void PlayPreviewNitro(int index, bool AudioPlay = false) {
            exhaustController = exhaust.GetComponent<PlayerExhaustController>();
            PlayerNitroController[] nitroControllers = new PlayerNitroController[exhaustController.nitroPoints.Length];
            for (int i = 0; i < exhaustController.nitroPoints.Length; i++) {
                nitroControllers[i] = Instantiate(DatabaseManager.Instance.VehiclesData.VehiclesSorted[index].GetPreviewNitroPrefab, exhaustController.nitroPoints[i]).GetComponent<PlayerNitroController>();
                // Zeroing the local transform puts each effect exactly on its nitro point,
                // whatever the prefab's own offset.
                nitroControllers[i].transform.localPosition = Vector3.zero;
                nitroControllers[i].transform.localRotation = Quaternion.identity;
                StartCoroutine(NitroPreview(nitroControllers[i].nitroParticle));
                if (i == 0)
                    nitroControllers[0].PlayPreviewSound();
            }
        }

        /// <summary>
        /// Restarts the garage siren by stopping any earlier run first. On an inactive component,
        /// nothing new starts, because coroutines cannot run there, and the stored handle keeps
        /// pointing at the old run.
        /// </summary>
        public void PlaySirenInGarage() {
            if (sirenCoroutine != null)
                StopCoroutine(sirenCoroutine);
            if (!isActiveAndEnabled)
                return;

            sirenCoroutine = StartCoroutine(SirenOnInGarage());
        }

        /// <summary>
        /// Handle of the latest siren run, kept so that PlaySirenInGarage can stop it before
        /// starting another. It is not cleared when the run ends.
        /// </summary>
        Coroutine sirenCoroutine;

        #endregion
    }
}
