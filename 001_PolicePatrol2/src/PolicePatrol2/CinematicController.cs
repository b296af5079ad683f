/*
 * Plays a one-shot cutscene and then undoes every change it made for it. Init moves the player,
 * and optionally the nearest enemy car and colleague units, under this animated object. It picks a
 * random camera, turns the object until its path is clear, pauses the game and plays cinematic
 * audio while the game's volumes are lowered. EndCinematic runs from the clip timer, from Init
 * when no clear heading exists, or from outside. It restores the poses, parents, HUD, camera and
 * volumes that Init saved in the init fields, then destroys the object, so Init must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PolicePatrol2.UI;
using PolicePatrol2.Core.Managers;

namespace PolicePatrol2
{
    public class CinematicController : MonoBehaviourSinglton<CinematicController>
    {
        #region Inspector Fields
        /// <summary>
        /// When set, the player vehicle is placed under this object through SetRootCinematic and
        /// released again in EndCinematic.
        /// </summary>
        public bool playerChild = true;
        [Tooltip("if SkipTime == 0 => Don't Allow to Skip This Cinematic")]
        public float skipTime = 1f;
        [Tooltip("if you have signle clip in animator, Cinematic Auto Ended (Don't need to use call End System in Animation Event)")]
        [SerializeField] bool singleAnimationClip = true;
        public bool enemyChild = false;
        public bool colleagueChild = false;
        public bool collegueChildAir = false;
        [SerializeField] string enemyName;
        [SerializeField] string colleagueName;
        [SerializeField] string colleagueAirName;
        [SerializeField] private Camera[] Cameras;

        /// <summary>
        /// Divisor applied to the saved voice, music and SFX volumes while the cinematic plays; a
        /// saved music volume of 0.5 drops to 0.1, and SFX is halved once more.
        /// </summary>
        const float DecreaseSouund = 5f;
        float playTime;
        [SerializeField] AudioClip[] dialogueSource, musicSource, sfxSource;

        [Tooltip("the space subjects come from backward deapth to forward deapth for perventing colliding environment")]
        public int lengthOfIntro;
        public int lengthOfExit;
        public LayerMask layerMask;

        [Separator("Enemy Car Rig")]
        public Transform rigEnemyBody;
        public Transform rigEnemyCtrlBody, rigEnemyWheelFL, rigEnemyWheelFR, rigEnemyWheelBL, rigEnemyWheelBR;


        #endregion

        #region Fields

        public EnemyCarController Enemy { get; private set; } = null;
        /// <summary>
        /// Pose captured in Init and put back in EndCinematic; the wheel values are local positions
        /// relative to EnemyWheelRoot.
        /// </summary>
        private Vector3 initEnemyPosition = Vector3.zero;
        private Quaternion initEnemyRotation = Quaternion.identity;
        private Vector3 initEnemyBodyPosition = Vector3.zero;
        private Vector3 initEnemyWheel1 = Vector3.zero, initEnemyWheel2 = Vector3.zero, initEnemyWheel3 = Vector3.zero, initEnemyWheel4 = Vector3.zero;
        /// <summary>
        /// Written by both colleague branches in Init; EndCinematic reads them only for the air
        /// colleague.
        /// </summary>
        private Vector3 initColleaguePosition = Vector3.zero;
        private Quaternion initColleagueRotation = Quaternion.identity;

        /// <summary>
        /// Active ground colleague: the entry at colleagueCounter, the first entry when the counter
        /// is out of range, or null when the list is empty.
        /// </summary>
        GameObject colleague { get { return ColleagueManager.Instance.colleagueList.Count > 0 ? ColleagueManager.Instance.colleagueList[ColleagueManager.Instance.colleagueCounter < ColleagueManager.Instance.colleagueList.Count ? ColleagueManager.Instance.colleagueCounter : 0] : null; } }
        GameObject colleagueAir { get { return ColleagueManager.Instance.airCollegue; } }


        Animator animator;
        /// <summary>
        /// After Init, index 0 plays dialogue, 1 music and 2 SFX.
        /// </summary>
        AudioSource[] Speakers;

        float initDialogue, inintSFX, inintMusic;

        /// <summary>
        /// Only the first wheel's original parent is stored, and EndCinematic reattaches all four
        /// wheels to it.
        /// </summary>
        private Transform EnemyWheelRoot;


        #endregion
        bool showRaysEditor = false;
        /// <summary>
        /// Captures every value EndCinematic restores, so it must run before EndCinematic; if the
        /// clearance check finds no clear heading it ends the cinematic at once and returns.
        /// </summary>
        public void Init(Transform targetPoint = null)
        {
            VehicleCarPlayerManager.Instance.CharacterArashState(true);
            VehicleCarPlayerManager.Instance.CharacterFarhadState(true);
            VehicleCarPlayerManager.Instance.controller.ShadowObjectRoot.SetActive(false);
            animator = GetComponent<Animator>();
            animator.updateMode = AnimatorUpdateMode.Normal;
            animator.StopPlayback();
            playTime = Time.unscaledTime;
            if (playerChild)
                VehicleCarPlayerManager.Instance.SetRootCinematic(transform);

            if (enemyChild)
            {
                // Keeps the EnemyCarController among the level targets that is closest to the
                // player; with no LevelManager, or no targets, the free-ride mission enemy is used
                // instead.
                float distance = 100000000f;
                if (LevelManager.Instance && LevelManager.Instance.TargetData.Targets.Length > 0)
                {
                    foreach (LevelManager.TargetDataClass.TargetClass item in LevelManager.Instance.TargetData.Targets)
                        if (item != null)
                            if (item.GetObject() && item.GetObject().GetComponent<EnemyCarController>())
                                if (Vector3.Distance(VehicleCarPlayerManager.Instance.transform.position, item.GetObject().GetComponent<EnemyCarController>().transform.position) < distance)
                                {
                                    distance = Vector3.Distance(VehicleCarPlayerManager.Instance.transform.position, item.GetObject().GetComponent<EnemyCarController>().transform.position);
                                    Enemy = item.GetObject().GetComponent<EnemyCarController>();
                                }
                }
                else if (FreeRideManager.Instance)
                    Enemy = FreeRideManager.Instance.mission.enemyController;

                if (Enemy)
                {
                    initEnemyPosition = Enemy.transform.position;
                    initEnemyRotation = Enemy.transform.rotation;
                    if (Enemy.bodyMeshRoot)
                        initEnemyBodyPosition = Enemy.bodyMeshRoot.localPosition;
                    initEnemyWheel1 = Enemy.wheels[0].wheelTrans.localPosition;
                    initEnemyWheel2 = Enemy.wheels[1].wheelTrans.localPosition;
                    initEnemyWheel3 = Enemy.wheels[2].wheelTrans.localPosition;
                    initEnemyWheel4 = Enemy.wheels[3].wheelTrans.localPosition;
                    EnemyWheelRoot = Enemy.wheels[0].wheelTrans.parent;
                    Enemy.transform.parent = rigEnemyBody;
                    Enemy.transform.localRotation = Quaternion.identity;
                    // Lifts the car so its wheels sit on the rig: height is the absolute wheel
                    // local y plus the collider radius, e.g. wheel y -0.4 and radius 0.35 give
                    // 0.75.
                    Enemy.transform.localPosition = (Vector3.zero + (new Vector3(0, 1, 0) * Mathf.Abs(Enemy.wheels[0].wheelTrans.localPosition.y)) + (new Vector3(0, 1, 0) * Enemy.wheels[0].wheelCol.radius));
                    if (Enemy.bodyMeshRoot)
                        Enemy.bodyMeshRoot.parent = rigEnemyCtrlBody;

                    // Wheel bones are moved onto the current wheel positions before reparenting so
                    // the wheels keep their place; wheel 0 maps to FL, 1 to BR, 2 to FR and 3 to
                    // BL.
                    rigEnemyWheelFL.position = Enemy.wheels[0].wheelTrans.position;
                    rigEnemyWheelBR.position = Enemy.wheels[1].wheelTrans.position;
                    rigEnemyWheelFR.position = Enemy.wheels[2].wheelTrans.position;
                    rigEnemyWheelBL.position = Enemy.wheels[3].wheelTrans.position;
                    Enemy.wheels[0].wheelTrans.parent = rigEnemyWheelFL;
                    Enemy.wheels[1].wheelTrans.parent = rigEnemyWheelBR;
                    Enemy.wheels[2].wheelTrans.parent = rigEnemyWheelFR;
                    Enemy.wheels[3].wheelTrans.parent = rigEnemyWheelBL;
                    if (Enemy.bodyMeshRoot)
                    {
                        Enemy.bodyMeshRoot.localRotation = Quaternion.identity;
                        Enemy.bodyMeshRoot.localPosition = Vector3.zero;
                    }
                    if (!string.IsNullOrEmpty(enemyName))
                        Enemy.name = enemyName;
                    if (Enemy.shadowMObject)
                        Enemy.shadowMObject.SetActive(false);
                    // Disabled for the length of the cinematic and re-enabled in EndCinematic.
                    Enemy.enabled = false;
                }
            }

            if (colleagueChild && colleague)
            {
                colleague.name = colleagueName;
                initColleaguePosition = colleague.transform.position;
                initColleagueRotation = colleague.transform.rotation;
                colleague.transform.parent = transform;
            }
            if (collegueChildAir && colleagueAir)
            {
                colleagueAir.name = colleagueAirName;
                initColleaguePosition = colleagueAir.transform.position;
                initColleagueRotation = colleagueAir.transform.rotation;
                colleagueAir.transform.parent = transform;
            }
            if (VehicleControlHUDController.Instance.show)
                VehicleControlHUDController.Instance.ChangeStateRoot(false);



            // An empty Cameras array falls back to the child cameras; one is picked at random and
            // only it stays active.
            if (Cameras.Length == 0)
                Cameras = transform.GetComponentsInChildren<Camera>();

            var r = UnityEngine.Random.Range(0, Cameras.Length);
            for (int i = 0; i < Cameras.Length; i++)
                Cameras[i].gameObject.SetActive(r == i);
            // Copies the main camera's SleekRender post-process settings onto the chosen camera
            // when that effect is enabled there.
            if (Camera.main && Camera.main.GetComponent<SleekRender.SleekRenderPostProcess>().enabled)
            {
                Cameras[r].gameObject.AddComponent<SleekRender.SleekRenderPostProcess>();
                Cameras[r].gameObject.GetComponent<SleekRender.SleekRenderPostProcess>().settings = Camera.main.GetComponent<SleekRender.SleekRenderPostProcess>().settings;
            }

            VehicleCameraController.Instance.ChangeState(false);

            // Unscaled time makes the animation independent of Time.timeScale, like the realtime
            // waits in the coroutines.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            animator.enabled = true;

            transform.position = targetPoint ? targetPoint.position : Vector3.zero;
            transform.rotation = targetPoint ? targetPoint.rotation : Quaternion.identity;
            // Drops any roll taken from the target point so the cinematic stays level.
            Vector3 eullerRotate = transform.eulerAngles;
            eullerRotate.z = 0;
            transform.eulerAngles = eullerRotate;

            // Saved before the clearance check, so an early EndCinematic still restores these
            // volumes.
            initDialogue = DatabaseManager.Instance.ProfileData.VoiceVolume;
            inintSFX = DatabaseManager.Instance.ProfileData.SFXVolume;
            inintMusic = DatabaseManager.Instance.ProfileData.MusicVolume;

            // A ray starts 0.5 above the target and lengthOfExit ahead, then runs back over
            // lengthOfIntro plus lengthOfExit; while it hits layerMask, this object and
            // targetPoint both turn 5 degrees in yaw. Intro 20 and exit 10 test a 30-unit path.
            if ((lengthOfIntro > 0 || lengthOfExit > 0))
            {
                float yRotate = 0;
                if (showRaysEditor)
                    Debug.DrawRay(targetPoint.position + (Vector3.up * 0.5f) + (targetPoint.forward * lengthOfExit), -targetPoint.forward * (lengthOfIntro + lengthOfExit), Color.red, 10);

                while (Physics.Raycast(targetPoint.position + (Vector3.up * 0.5f) + (targetPoint.forward * lengthOfExit), -targetPoint.forward, lengthOfIntro + lengthOfExit, layerMask) && yRotate <= 360)
                {
                    yRotate += 5;
                    eullerRotate.y += 5f;
                    transform.eulerAngles = targetPoint.eulerAngles = eullerRotate;
                    if (showRaysEditor)
                        print("false pos" + yRotate);
                }
                if (showRaysEditor)
                    Debug.DrawRay(targetPoint.position + (Vector3.up * 0.5f) + (targetPoint.forward * lengthOfExit), -targetPoint.forward * (lengthOfIntro + lengthOfExit), Color.green, 10);


                // Reaching 360 means a full turn found no clear heading, so the cinematic ends
                // instead of playing.
                if (yRotate >= 360)
                {
                    EndCinematic();
                    return;
                }
            }

            // Playback begins only once a clear heading is found: pause, show the object, then
            // start the timers.
            TimeManager.PauseGame();
            gameObject.SetActive(true);
            StartCoroutine(ShowScreenCapture());
            if (skipTime > 0)
                StartCoroutine(SkipProcess());

            if (singleAnimationClip)
                StartCoroutine(CheckEndCinematic());


            // Ensures at least three AudioSources and then re-reads them, so indices 0 to 2 exist;
            // one existing source gets two more added.
            Speakers = GetComponents<AudioSource>();
            if (Speakers.Length < 3)
                for (int k = 3 - Speakers.Length; k > 0; k--)
                    gameObject.AddComponent<AudioSource>();
            Speakers = GetComponents<AudioSource>();

            if (dialogueSource.Length > 0)
            {
                Speakers[0].volume = DatabaseManager.Instance.ProfileData.VoiceVolume;
                Speakers[0].clip = dialogueSource[Random.Range(0, dialogueSource.Length)];
                Speakers[0].Play();
            }
            if (musicSource.Length > 0)
            {
                Speakers[1].volume = DatabaseManager.Instance.ProfileData.MusicVolume;
                Speakers[1].clip = musicSource[Random.Range(0, musicSource.Length)];
                Speakers[1].Play();
                AudioManager.Instance.ChangeVolumeMusic(false, 1);
            }
            if (sfxSource.Length > 0)
            {
                Speakers[2].volume = DatabaseManager.Instance.ProfileData.SFXVolume;
                Speakers[2].clip = sfxSource[Random.Range(0, sfxSource.Length)];
                Speakers[2].Play();
            }
            // Game audio is lowered only for the channels this cinematic plays: voice and music to
            // a fifth, SFX to a tenth.
            if (Speakers[0].clip)
                AudioManager.Instance.VolumeVoice = initDialogue / DecreaseSouund;
            if (Speakers[2].clip)
                AudioManager.Instance.VolumeSFX = inintSFX / DecreaseSouund / 2f;
            if (Speakers[1].clip)
                AudioManager.Instance.VolumeMusic = (inintMusic / DecreaseSouund);
            VehicleCarPlayerManager.Instance.controller.StopCarSound();
        }
        
        IEnumerator ShowScreenCapture()
        {
            yield return new WaitForSecondsRealtime(1);
            VehicleControlHUDController.Instance.ScreenCaptureShow(false, false);
        }
        IEnumerator SkipProcess()
        {
            yield return new WaitForSecondsRealtime(skipTime);
            if (VehicleControlHUDController.Instance)
                VehicleControlHUDController.Instance.ChangeStateCinematicButton(true);
        }

        IEnumerator CheckEndCinematic()
        {
            // Reads the length of the state playing on layer 0 when the coroutine starts and waits
            // that many real seconds; an 8-second clip ends the cinematic after about 8 seconds.
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            float timer = 0;
            while (timer < state.length)
            {
                timer += Time.unscaledDeltaTime;
                yield return new WaitForEndOfFrame();
            }
            EndCinematic();
        }

        /// <summary>
        /// Reverses Init: returns each reparented object to the level or free-ride manager,
        /// restores the saved poses, HUD, camera and volumes, resumes the game and destroys this
        /// cinematic.
        /// </summary>
        public void EndCinematic()
        {
            if (playerChild)
                VehicleCarPlayerManager.Instance.SetRootCinematic(null);

            if (enemyChild && Enemy)
            {
                if (Enemy.bodyMeshRoot)
                    Enemy.bodyMeshRoot.parent = Enemy.transform;
                Enemy.transform.SetParent(LevelManager.Instance ? LevelManager.Instance.transform : FreeRideManager.Instance.transform);
                Enemy.transform.position = initEnemyPosition;
                Enemy.transform.rotation = initEnemyRotation;
                if (Enemy.bodyMeshRoot)
                {
                    Enemy.bodyMeshRoot.localRotation = Quaternion.identity;
                    Enemy.bodyMeshRoot.localPosition = initEnemyBodyPosition;
                }

                Enemy.wheels[0].wheelTrans.parent = EnemyWheelRoot;
                Enemy.wheels[1].wheelTrans.parent = EnemyWheelRoot;
                Enemy.wheels[2].wheelTrans.parent = EnemyWheelRoot;
                Enemy.wheels[3].wheelTrans.parent = EnemyWheelRoot;

                Enemy.wheels[0].wheelTrans.localPosition = initEnemyWheel1;
                Enemy.wheels[1].wheelTrans.localPosition = initEnemyWheel2;
                Enemy.wheels[2].wheelTrans.localPosition = initEnemyWheel3;
                Enemy.wheels[3].wheelTrans.localPosition = initEnemyWheel4;

                if (Enemy.shadowMObject)
                    Enemy.shadowMObject.SetActive(true);
                Enemy.enabled = true;
            }
            if (colleagueChild && colleague)
            {
                colleague.transform.SetParent(LevelManager.Instance ? LevelManager.Instance.transform : FreeRideManager.Instance.transform);
                // Unlike the air colleague, its saved pose is not reapplied here; ResetColleague
                // is called instead.
                colleague.GetComponent<EnemyAIController>().ResetColleague();
            }
            if (collegueChildAir && colleagueAir)
            {
                colleagueAir.transform.SetParent(LevelManager.Instance ? LevelManager.Instance.transform : FreeRideManager.Instance.transform);
                colleagueAir.transform.position = initColleaguePosition;
                colleagueAir.transform.rotation = initColleagueRotation;
            }

            VehicleControlHUDController.Instance.ChangeStateRoot(true);
            VehicleControlHUDController.Instance.ScreenCaptureHide();
            VehicleControlHUDController.Instance.ChangeStateCinematicButton(false);

            VehicleCameraController.Instance.ChangeState(true);
            AudioManager.Instance.VolumeVoice = initDialogue;
            AudioManager.Instance.VolumeSFX = inintSFX;
            AudioManager.Instance.VolumeMusic = inintMusic;
            AudioManager.Instance.ChangeVolumeMusic(true, 1);
            VehicleCarPlayerManager.Instance.controller.ShadowObjectRoot.SetActive(true);
            VehicleCarPlayerManager.Instance.CharacterArashState(false);
            // Farhad is switched off again only when a level disallows guns; without a
            // LevelManager it stays as Init left it.
            if (LevelManager.Instance && !LevelManager.Instance.GeneralProperty.allowUsingGun)
                VehicleCarPlayerManager.Instance.CharacterFarhadState(false);
            VehicleCarPlayerManager.Instance.controller.PlayCarSound();
            TimeManager.ResumeGame();
            Destroy(gameObject);
        }
        
    }
}
