/*
 * Drives one scene camera that follows the player's vehicle through a list of named view points
 * and can switch to a free-standing "director" shot. Awake sets the target, copies the vehicle's
 * view-point transforms, builds a hidden pivot object and runs StartGame. After that, Update
 * either eases the camera toward the current view, adding speed-driven shake, drift banking, speed
 * pull-back and FOV changes, or refreshes the director shot. View changes go through OffsetPos,
 * which re-parents the pivot and recomputes the follow distance, and then tell the HUD to resize
 * its aim. Director mode starts in DirectorCameraOn and ends through DirectorCameraOff, a
 * real-time stop coroutine, or ClearDirectorMode.
 */
using PolicePatrol2.Core.Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PolicePatrol2.UI;

namespace PolicePatrol2
{

    /// <summary>
    /// Kept as a singleton through its base class; expects a Camera component on the same object
    /// and a VehicleController on the target.
    /// </summary>
    public class VehicleCameraController : MonoBehaviourSingletonAwake<VehicleCameraController>
    {
        /// <summary>
        /// Vehicle the camera follows; when left empty, Awake falls back to the player manager's
        /// transform.
        /// </summary>
        public Transform target;
        VehicleController VehicleController;

        /// <summary>
        /// One entry per view, with the current view held as an index into this array;
        /// SetVehicleViewPoints may overwrite each entry's ViewLocation.
        /// </summary>
        [SerializeField]
        public CameraViews[] viewsPoint;

        /// <summary>
        /// Intro poses; StartGame picks one at random, so the array must not be empty.
        /// </summary>
        [SerializeField]
        public StartOffsets[] StartGameOffset;

        [HideInInspector]
        int viewIndex = 0;


        public int GetCurrentViewIndex => viewIndex;

        Camera cam = null;

        /// <summary>
        /// Follow distance the current view aims for, set by OffsetPos; tempOffsetDistance is the
        /// value Update actually uses, and it eases toward this one.
        /// </summary>
        float OffsetDistance = 0f;

        float vibrateDuration = 0f;

        /// <summary>
        /// Shake offsets added on top of the follow or director pose, written by the Vibrate
        /// overloads and VibrateDirector.
        /// </summary>
        Vector3 vibrateOffsetPos = Vector3.zero;
        Vector3 vibrateOffsetRot = Vector3.zero;
        /// <summary>
        /// Shake multiplier: 1 at rest, raised to 5–20 by the public Vibrate and reset to 1 by
        /// DelayVibrate.
        /// </summary>
        float vibrateAmount = 1f;

        Coroutine vibrateCoroution = null;

        /// <summary>
        /// Reads 3 while nitro is on and 1 otherwise, speeding up the FOV ease and the shake.
        /// </summary>
        int NitroActiveFactor { get => VehicleController.carSetting.nitroActiveState ? 3 : 1; set { } }
        /// <summary>
        /// Last FOV and shake strength given to DirectorCameraOn; Update passes them back in each
        /// frame while director mode runs.
        /// </summary>
        int defaultpDirectorFOV = 20;
        float defaultpDirectorShake = 1f;

        Vector3 OffsetDirection = Vector3.zero;
        /// <summary>
        /// Hidden pivot created in Awake; OffsetPos parks it in front of the current view point,
        /// and the camera is placed behind it.
        /// </summary>
        Transform LookTargetObject = null;
        Vector3 ClampZAngle = Vector3.zero;
        float tempOffsetDistance = 0f;

        float speedFactor = 0f;
        float LerpMultiplier = 0f;
        /// <summary>
        /// View that CameraDirector returns to when told to stop.
        /// </summary>
        int PreviousIndex = 0;

        Vector3 tempPos = Vector3.zero;

        /// <summary>
        /// VehicleController is read only after StartGame, so no code before that line may use it;
        /// the director helper objects are created here, before any DirectorCameraOn call needs
        /// them.
        /// </summary>
        protected override void Awake()
        {
            if (!target)
                target = VehicleCarPlayerManager.Instance.transform;
            base.Awake();
            cam = GetComponent<Camera>();

            if (VehicleCarPlayerManager.Instance) SetVehicleViewPoints();

            GameObject lookTargetObject = new GameObject();
            LookTargetObject = lookTargetObject.transform;
            if (target)
            {
                LookTargetObject.parent = target;
                LookTargetObject.localPosition = Vector3.zero;
            }

            OffsetPos();

            StartGame();

            VehicleController = target.GetComponent<VehicleController>();
            DirectorTemp= new GameObject();
            DirectorLookPos = new GameObject();

        }
        void Update()
        {
            if (!target || !cam) return;


            if (viewIndex < 4) Vibrate(); //Disable Vibration: 4-5-6-7  Enable Vibration: 0-1-2-3



            if (!DirectorMode)
            {
                // Follow mode: rotation eases toward the view point's rotation, then the shake
                // rotation is added; multiplying by Time.timeScale removes the shake while time is
                // paused.
                transform.rotation = Quaternion.Lerp(transform.rotation, viewsPoint[viewIndex].ViewLocation.rotation, Time.deltaTime * viewsPoint[viewIndex].LerpSpeedRotation);
                transform.eulerAngles += vibrateOffsetRot * Time.timeScale;
                
                ClampZAngle = transform.eulerAngles;


                // Banks the roll toward the drift angle while keeping the target on the same side
                // of the 0/360 wrap: with z = 2 and bank 5 the target is 5, but with z = 355 and
                // bank -5 the sum 350 is not under 180, so the target is 355 rather than -5.
                ClampZAngle.z = Mathf.Lerp(ClampZAngle.z, ClampZAngle.z + VehicleController.driftCameraBank < 180f ? 0f + VehicleController.driftCameraBank : 360f + VehicleController.driftCameraBank, Time.deltaTime * viewsPoint[viewIndex].LerpSpeedRotation / 3f);
                transform.eulerAngles = ClampZAngle;

                OffsetDirection = transform.rotation * -Vector3.forward;

                // A zero transition speed is treated as 1000, which in practice snaps straight to
                // the new distance.
                tempOffsetDistance = Mathf.Lerp(tempOffsetDistance, OffsetDistance, Time.deltaTime * (viewsPoint[viewIndex].LerpSpeedTransition == 0f ? 1000f : viewsPoint[viewIndex].LerpSpeedTransition));

                // The pivot sits OffsetDistance ahead of the view point, so placing the camera
                // that far behind it along its own back axis lands it on the view point once the
                // rotations agree.
                transform.position = LookTargetObject.position + OffsetDirection * tempOffsetDistance + vibrateOffsetPos;

                // Pulls the camera back as speed rises: speed 50, limit 200 and LerpSppedPosition
                // 50 give 50 / 200 * 100 / 50 = 0.5 units.
                transform.position -= VehicleController.speed / VehicleController.carSetting.limitForwardSpeed * 100f / viewsPoint[viewIndex].LerpSppedPosition * transform.forward;


                // While shooting in view 0, the FOV eases to 75% of the view's value at a quarter
                // of the usual rate; otherwise nitro widens it by 30% and triples the rate.
                if (viewIndex == 0 && VehicleCarPlayerManager.Instance.GunshootingState)
                {
                    cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, viewsPoint[viewIndex].FOV * 0.75f, Time.deltaTime * viewsPoint[viewIndex].LerpSpeedFOV/4f);
                }
                else
                {
                    cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, viewsPoint[viewIndex].FOV * (VehicleController.carSetting.nitroActiveState ? 1.3f : 1f), Time.deltaTime * viewsPoint[viewIndex].LerpSpeedFOV* NitroActiveFactor);
                }
            }
            else
            {
                // Director mode is refreshed every frame with the FOV and shake stored from the
                // last DirectorCameraOn call.
                DirectorCameraOn(Vector3.zero, 0f, defaultpDirectorShake, defaultpDirectorFOV);
            }

        }
        /// <summary>
        /// Steps forward with wrap-around and skips views not marked Reachable, so at least one
        /// view must qualify for the loop to end.
        /// </summary>
        public void NextViewPoint()
        {
            PreviousIndex = viewIndex;
            // When guns are allowed, the FPS view is passed over like an unreachable one.
            do
            {
                viewIndex = viewIndex < viewsPoint.Length - 1 ? viewIndex + 1 : 0;
            } while (!viewsPoint[viewIndex].Reachable || (viewsPoint[viewIndex].Name == "FPS" && LevelManager.Instance && LevelManager.Instance.GeneralProperty.allowUsingGun));

            OffsetPos();

            VehicleControlHUDController.Instance.ChangeAimSizByCam(viewsPoint[viewIndex].Name);

        }
        /// <summary>
        /// Picks the first view whose Name matches; with no match nothing changes, not even
        /// PreviousIndex.
        /// </summary>
        public void SetView(string Name)
        {
            int i = 0;
            foreach (CameraViews cameraViews in viewsPoint)
            {
                if (cameraViews.Name == Name)
                {
                    PreviousIndex = viewIndex;
                    viewIndex = i;
                    OffsetPos();
                    VehicleControlHUDController.Instance.ChangeAimSizByCam(viewsPoint[viewIndex].Name);
                    return;
                }
                i++;
            }
        }

        /// <summary>
        /// Count is used directly as the index, so it must lie within viewsPoint.
        /// </summary>
        public void SetView(int Count)
        {
            PreviousIndex = viewIndex;
            viewIndex = Count;
            OffsetPos();
            VehicleControlHUDController.Instance.ChangeAimSizByCam(viewsPoint[viewIndex].Name);
        }

        /// <summary>
        /// Sets a random intro pose that uses only the target's yaw, so vehicle pitch and roll
        /// never tilt it; because tempOffsetDistance starts at the intro distance, Update then
        /// eases it out to the view's OffsetDistance.
        /// </summary>
        public void StartGame()
        {
            int offsetNumber = Random.Range(0, StartGameOffset.Length);

            Vector3 targetEuler = target.eulerAngles;
            targetEuler = new Vector3(0, targetEuler.y, 0);

            transform.eulerAngles = StartGameOffset[offsetNumber].StartOffsetRoation + targetEuler;
            tempOffsetDistance = StartGameOffset[offsetNumber].StartOffsetDistance;

            // The clamps still turn this into a 0.2 s shake at strength 5, and the call cancels
            // any shake already running.
            Vibrate(0f, 0f);

            if (viewIndex != 0) SetView(0);
            DirectorMode =false;
        }

        /// <summary>
        /// Only the stop case does anything: when inactive or given a zero timer, it returns to the
        /// view saved in PreviousIndex; CameraName is not read.
        /// </summary>
        public void CameraDirector(string CameraName, bool Active, float Timer)
        {
            if (!Active || Timer == 0f)
            {
                viewIndex = PreviousIndex;
                OffsetPos();
                VehicleControlHUDController.Instance.ChangeAimSizByCam(viewsPoint[viewIndex].Name);
                return;
            }
        }

        /// <summary>
        /// Re-parents the pivot under the view point and resets its world rotation, then sets
        /// OffsetDistance: a view point with no vertical local offset uses the straight distance to
        /// the target, and any other uses the hypotenuse of a right triangle with the height as one
        /// leg.
        /// </summary>
        void OffsetPos()
        {

            Transform currentPoint = viewsPoint[viewIndex].ViewLocation;

            LookTargetObject.parent = currentPoint;
            LookTargetObject.localPosition = Vector3.zero;
            LookTargetObject.rotation = Quaternion.identity;

            float height = 0f;

            height = Mathf.Abs(currentPoint.localPosition.y);

            if (height == 0f)
            {
                OffsetDistance = Vector3.Distance(currentPoint.position, target.position);
            }
            else
            {
                OffsetDistance = Mathf.Pow(Mathf.Pow(height, 2f) + Mathf.Pow(height * Mathf.Tan(90f - LookTargetObject.eulerAngles.x), 2f), 0.5f);
            }

            // Moves the pivot OffsetDistance along the view point's local forward axis.
            LookTargetObject.localPosition = new Vector3(0, 0, OffsetDistance);
        }

        void Vibrate()
        {
            // Shake grows with vehicle speed and any active Vibrate boost, capped at 15: a speed
            // factor of 0.5 at rest strength gives 0.5 * 1.8 * 1 = 0.9.
            speedFactor = Mathf.Clamp(VehicleController.getSpeedFactor * 1.8f * vibrateAmount, 0f, 15f);
            NitroActiveFactor = vibrateAmount > 1f ? 1 : NitroActiveFactor;

            Vector3 PosRan = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f), Random.Range(-1f, 1f));
            // Position shake drifts very slowly (deltaTime / 500), while rotation shake uses a far
            // faster rate; its x range is lopsided, from -0.17 to 0.11.
            vibrateOffsetPos = Vector3.Slerp(vibrateOffsetPos, PosRan * speedFactor * NitroActiveFactor * 0.01f, Time.deltaTime / 500f * NitroActiveFactor * speedFactor);

            PosRan = new Vector3(Random.Range(-0.17f, 0.11f), Random.Range(-0.16f, 0.16f), Random.Range(-0.05f, 0.05f));
            vibrateOffsetRot = Vector3.Lerp(vibrateOffsetRot, PosRan * speedFactor * NitroActiveFactor, Time.deltaTime * 12f * NitroActiveFactor * speedFactor);
        }
        /// <summary>
        /// Restarts the shake boost: a running boost is cancelled, Amount is clamped to 5–20 and
        /// the duration to 0.2–0.5 s, so the default call gives strength 5 for 0.2 s.
        /// </summary>
        public void Vibrate(float Amount = 1f, float DurationTime = 0.1f)
        {
            if (vibrateCoroution != null)
            {
                StopCoroutine(vibrateCoroution);
                vibrateAmount = 1f;
            }
            vibrateAmount = Mathf.Clamp(Amount, 5f, 20f);
            vibrateCoroution = StartCoroutine(DelayVibrate(Mathf.Clamp(DurationTime, 0.2f, 0.5f)));

        }
        /// <summary>
        /// Shake for director shots, scaled by the ratio of speed to speed limit; ShakeDomain
        /// scales only the rotation, whose roll stays near zero.
        /// </summary>
        void VibrateDirector(float ShakeDomain = 1f)
        {
            Vector3 PosRan = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            vibrateOffsetPos = Vector3.Slerp(vibrateOffsetPos, PosRan * (VehicleController.speed / VehicleController.carSetting.limitForwardSpeed) * NitroActiveFactor * 0.005f * vibrateAmount, Time.deltaTime / 1000f * NitroActiveFactor * vibrateAmount);


            PosRan = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f),Random.Range(-0.01f, 0.01f)) * ShakeDomain;
            vibrateOffsetRot = Vector3.Lerp(vibrateOffsetRot, PosRan * (1f + VehicleController.speed / VehicleController.carSetting.limitForwardSpeed), Time.deltaTime / 2f);

        }
        /// <summary>
        /// Waits in scaled time, so slow motion stretches the boost.
        /// </summary>
        IEnumerator DelayVibrate(float Timer)
        {
            yield return new WaitForSeconds(Timer);
            vibrateAmount = 1f;
        }

        public void ChangeState(bool value)
        {
            cam.enabled = value;
        }

        /// <summary>
        /// Copies view-point transforms from the player's vehicle by index, ignoring extra entries
        /// on either side; the array holds structs, so assigning through the index changes the
        /// stored element.
        /// </summary>
        public void SetVehicleViewPoints()
        {
            for (int i = 0; i < VehicleCarPlayerManager.Instance.controller.carCameraViews.Length; i++)
            {
                if (i < viewsPoint.Length) viewsPoint[i].ViewLocation = VehicleCarPlayerManager.Instance.controller.carCameraViews[i];
            }
        }


        #region "Camera Director V2"
        /// <summary>
        /// The placement block runs only on the first call of a director session; later calls, made
        /// each frame by Update, only re-aim, shake and adjust the FOV.
        /// </summary>
        public void DirectorCameraOn(Vector3 OffsetDirectorPos, float Timer = 0, float ShakeDomain = 1, int FOV = 20, bool CutCamera = false)
        {
            defaultpDirectorFOV = FOV;
            defaultpDirectorShake = ShakeDomain;

            if (!DirectorMode)
            {
                RaycastHit hit;
                int attempts = 0;
                Vector3 _Direction = Vector3.zero;
                if (OffsetDirectorPos == Vector3.zero)
                {
                    // Tries up to 20 random points around the vehicle (integer Random.Range: right
                    // -20 to 19, forward -20 to 39, up -4 to 7), rejecting any whose line from
                    // just ahead of the vehicle is blocked or that lies within 4 units of the
                    // camera.
                    do
                    {
                        DirectorPos = VehicleController.transform.position + VehicleController.transform.right * Random.Range(-20, 20) + VehicleController.transform.forward * Random.Range(-20, 40) + VehicleController.transform.up * Random.Range(-4, 8);
                        _Direction = DirectorPos - VehicleController.transform.position;
                        attempts++;
                    } while ((Physics.Raycast(VehicleController.transform.position + VehicleController.transform.forward, _Direction.normalized, out hit, _Direction.magnitude, -11) || Vector3.Distance(transform.position, DirectorPos) < 4) && attempts < 20);
                }
                else DirectorPos = OffsetDirectorPos;

                // Close random shots widen the FOV: at 6 units, 10 + (10 - 6) * 10 = 50; from 10
                // units on, the FOV passed in is kept.
                if (OffsetDirectorPos == Vector3.zero)
                    defaultpDirectorFOV = FOV = _Direction.magnitude < 10 ? (int)(10 + (10 - _Direction.magnitude) * 10) : FOV;

                // When the loop has used all 20 attempts, the shot is dropped and director mode is
                // cleared.
                if (attempts >= 20)
                {
                    DirectorCameraOff();
                    return;
                }

                VehicleControlHUDController.Instance.ScreenCaptureShow(false, false);

                transform.position = DirectorPos;
                transform.LookAt(VehicleController.transform);

                // DirectorTemp keeps the fixed shot pose so later frames can aim it at the look
                // point without moving the camera itself.
                DirectorTemp.transform.position = transform.position;
                DirectorTemp.transform.rotation = transform.rotation;
                DirectorPos = DirectorTemp.transform.position;

                if (Timer > 0f)
                {
                    // The stop timer runs in real time, so slow motion does not lengthen the shot.
                    StartCoroutine(DirectorCameraStop(Timer));
                }
            }
            // Aims at a point 1 unit ahead of and 1.5 above the vehicle; the turn uses unscaled
            // time so it keeps pace in slow motion, and it turns faster at higher speed.
            DirectorLookPos.transform.position = VehicleController.transform.position + VehicleController.transform.forward * 1 + VehicleController.transform.up * 1.5f;
           
            DirectorTemp.transform.LookAt(DirectorLookPos.transform);
            transform.rotation = Quaternion.Lerp(transform.rotation, DirectorTemp.transform.rotation, Time.unscaledDeltaTime * (4 + VehicleController.speed / 20));

            VibrateDirector(ShakeDomain);
            transform.eulerAngles += vibrateOffsetRot * Time.timeScale * 2f;

            // Position shake is scaled by timeScale, so it shrinks in slow motion.
            transform.position = DirectorPos + vibrateOffsetPos * Time.timeScale;

            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, FOV, Time.deltaTime * viewsPoint[viewIndex].LerpSpeedFOV);

            // In slow motion or on a cut, the FOV snaps to its value instead of easing.
            if (TimeManager.slowmotionStateCheck() || CutCamera) cam.fieldOfView = FOV;

            DirectorMode = true;
        }
        /// <summary>
        /// Ends a director shot by clearing the mode, turning slow motion off and hiding the
        /// screen-capture HUD and the dialog; Update resumes easing toward the current view on the
        /// next frame.
        /// </summary>
        public void DirectorCameraOff()
        {
            DirectorMode = false;
            TimeManager.SlowMotion(false);
            VehicleControlHUDController.Instance.ScreenCaptureHide();
            DialogManager.Instance.Hide();
        }
        /// <summary>
        /// Ends the shot after the real-time delay unless it has already ended.
        /// </summary>
        IEnumerator DirectorCameraStop(float Timer)
        {
            yield return new WaitForSecondsRealtime(Timer);
                        if (!DirectorMode) yield break;
            TimeManager.SlowMotion(false);
            DirectorMode = false;
            VehicleControlHUDController.Instance.ScreenCaptureHide();
            DialogManager.Instance.Hide();
        }
        /// <summary>
        /// Clears only the flag, leaving slow motion and the HUD as they are.
        /// </summary>
        public void ClearDirectorMode()
        {
            DirectorMode = false;
        }
        #endregion


        #region Setting

        /// <summary>
        /// Per-view settings; LerpSppedPosition divides the speed pull-back in Update, so larger
        /// values pull back less.
        /// </summary>
        [System.Serializable]
        public struct CameraViews
        {
            public string Name;
            public Transform ViewLocation;
            public float FOV;
            public float LerpSppedPosition;
            public float LerpSpeedRotation;
            public float LerpSpeedFOV;
            public float LerpSpeedTransition;
            public bool Reachable;
        }


        /// <summary>
        /// StartOffsetRoation is added to the target's yaw, and StartOffsetDistance is the follow
        /// distance the intro eases out from.
        /// </summary>
        [System.Serializable]
        public struct StartOffsets
        {
            public Vector3 StartOffsetRoation;
            public float StartOffsetDistance;
        }
        #endregion

        #region "Fields"

        /// <summary>
        /// True while a director shot owns the camera; Update then skips the follow logic.
        /// </summary>
        bool DirectorMode = false;
        /// <summary>
        /// World position of the current director shot.
        /// </summary>
        Vector3 DirectorPos = Vector3.zero;
        GameObject DirectorLookPos;
        GameObject DirectorTemp;
        #endregion
    }
}
