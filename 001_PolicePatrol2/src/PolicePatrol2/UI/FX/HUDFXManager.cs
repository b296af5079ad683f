/*
 * Turns the player vehicle's state flags into HUD popups, sounds and XP awards for drifts,
 * top-speed runs, jumps, sharp turns and overtakes. Update polls each check in turn, and each
 * check uses a pair of show/hide flags so that its popup opens once when a state begins and its XP
 * is paid once after the state ends. Turn and overtake popups share one animator and one coroutine
 * slot, so starting one stops the other, and an overtake combo that has not been paid yet is paid
 * first. Every payout goes through XpAdd, which scores it with CalculateXp and replays the XP
 * popup. The ShowHudFX setting gates visuals and most sounds, but not the XP.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace PolicePatrol2.UI.FX
{
    /// <summary>
    /// TimerClass reaches this component through
    /// MonoBehaviourSinglton&lt;HUDFXManager&gt;.Instance, so it expects a single live instance in
    /// the scene.
    /// </summary>
    public class HUDFXManager : MonoBehaviourSinglton<HUDFXManager>
    {
        /// <summary>
        /// Selects the formula in CalculateXp; the auto and pro drift types, and the max and nitro
        /// speed types, are picked at payout from the sign of a stored direction.
        /// </summary>
        public enum XpType
        {
            Drift_Auto, Drift_Pro, Jump, Speed_Max, Speed_Nitro, OverTake, PoliceTurnBack, Turnback180
        }

        /// <summary>
        /// Overwritten in Start by the controller held by the persistent player manager, so a value
        /// set in the Inspector does not survive.
        /// </summary>
        public VehicleController vehicle;
        /// <summary>
        /// Shared by drift and speed: the counter loop sound starts only while this is false, and
        /// both hide branches clear it.
        /// </summary>
        private bool SFXLoopPlaying;
        /// <summary>
        /// Seconds without a clean drift before the drift popup hides and its XP is paid.
        /// </summary>
        public float delayToShowDriftState = 1f;
        [Separator("Drift")]
        public Animator driftAnimator;
        public int autoDriftXpFactor = 10;
        public int proDriftXpFactor = 50;
        private float driftDelayTimer;
        public Image driftLineImg;
        public Text driftCounter;
        public Text driftTitle;
        public Color driftStartColor;
        public Color driftTargetColor;
        public int driftMaxTime = 10;
        /// <summary>
        /// Approximate drift duration in seconds, built from frame samples and used as the XP
        /// count.
        /// </summary>
        private float driftTimer;
        /// <summary>
        /// showDriftAnimate true means the next drifting sample opens the popup; hideDriftAnimate
        /// true means the popup is open and XP is still owed.
        /// </summary>
        private bool showDriftAnimate = true, hideDriftAnimate = false;
        private bool driftCounterSFX;
        /// <summary>
        /// +1 for auto and -1 for pro, fixed from the state on the first sample of a drift.
        /// </summary>
        private int driftXpDirection;
        private const string AUTODRIFT = "Drift : Auto", MANUALEDRIFT = "Drift : Pro";
        [Separator("TurnBack 180")]
        public int degreeToAddTurnBackCombo = 120;
        public int turnBack180Xp = 20;
        private bool startTurnBack180 = true;
        /// <summary>
        /// Starts at 0.9 and grows by decreasFactorPoliceTurn with each counted turn, so with
        /// defaults the first 180 turn pays 20/1.0 = 20 XP and the second pays 20/1.1 ≈ 18.
        /// </summary>
        private float decreasFactorTurnBack = 0.1f;
        private float decreasXpFactorTurnBack = .9f;
        /// <summary>
        /// Forward direction vectors at the start and end of the turn state, not positions.
        /// </summary>
        Vector3 startPosTurn180, endPosTurn180;
        private const string TURNBACKFRONTDRIFT = "TurnBack 180";

        [Separator("Police Turn")]
        public int degreeToAddTurnPoliceCombo = 90;
        public int policeTurnXp = 50;
        bool startTurnPolice = true;
        private float decreasFactorPoliceTurn = 0.1f;
        private float decreasXpFactorPoliceTurn = .9f;
        Vector3 startPosTurnPolice, endPosTurnPolice;
        private const string TURNBACKBACkDRIFT = "Police Turn";

        [Separator("Jump")]
        public Animator jumpAnimator;
        /// <summary>
        /// Last sampled jump length, truncated to two decimals; it is the value paid when the jump
        /// ends.
        /// </summary>
        private float jumplength;
        public float delayToShowJumpState = 1f;
        public int jumpXpFactor = 50;
        private float jumpDelayTimer;
        public Image jumpLineImg;
        public Text jumplengthCounter, jumplengthTitle;
        public Color jumpStartColor, jumpTargetColor;
        public int jumpMaxLength = 10;
        private bool showJumpAnimate = true, hideJumpAnimate = false, jumpfixAnimate = false;
        /// <summary>
        /// Distance in world units: a new jump that starts closer than this to the previous jump's
        /// start raises decreasXpFactorJump.
        /// </summary>
        float limitOfJump = 20;
        /// <summary>
        /// Divides jump XP; it resets to 1 when a jump starts far enough away.
        /// </summary>
        int decreasXpFactorJump = 1;
        Vector3 lastPosition;

        [Separator("Speed")]
        public Animator speedAnimator;
        /// <summary>
        /// Used as a seconds normalizer for the speed timer in both the colour and the XP curve,
        /// not as a speed.
        /// </summary>
        public int speedMax = 60;
        public int nitroMax = 10;
        public int maxSpeedXpFactor = 10;
        public int nitroMaxXpFactor = 50;
        public Image speedLineImg;
        public Text speedCounter, speedTitle;
        public Color speedStartColor, speedTargetColor;
        private float speedTimer;
        private bool showSpeedAnimate = true, hideSpeedAnimate = false;
        private bool speedCounterSFX = false;
        private int speedXpDirection;
        private const string SPEEDMAX = "Max Speed ", NITROSPEEDMAX = "Nitro Max";

        [Separator("OverTake")]
        public Animator overTakeAnimator;
        public int maxOverTakeCombo = 10;
        public int overTakeXpFactor = 50;
        public Image overTakeLineImg;
        public Text overTakeCounterTxt, overTakeTitle;
        public Color overTakeStartColor, overTakeTargetColor;
        [SerializeField]
        private TimerClass overTakeTimer;
        [System.Serializable]
        public class TimerClass
        {
            [HideInInspector] public int counterOverTake;
            public float overTakeRate = 2f;
            float lastOverTakeTime = 0f;
            /// <summary>
            /// Count with an "X" suffix, e.g. "3X".
            /// </summary>
            public string msgOverTake
            {
                get
                {
                    return counterOverTake + "X";
                }
            }
            public void AddComboOverTake(string titleName)
            {
                counterOverTake++;
                // The popup is started with the already incremented count, before the window
                // restarts from now.
                MonoBehaviourSinglton<HUDFXManager>.Instance.ShowOverTake(counterOverTake, titleName);
                lastOverTakeTime = Time.time;
            }
            public void UpdateOverTake()
            {
                if (counterOverTake == 0) return;
                // Runs every frame from Update, so the count expires at most one frame after the
                // window has passed.
                if (lastOverTakeTime + overTakeRate < Time.time) counterOverTake = 0;
            }
        }
        /// <summary>
        /// The single slot for the turn and overtake popups; only one of them runs at a time.
        /// </summary>
        private Coroutine showOverTakeComboCoroutine;
        /// <summary>
        /// Count captured by the latest ShowOverTake and paid by every overtake payout path.
        /// </summary>
        private int overTakeCounter;
        /// <summary>
        /// True from the start of an overtake popup until its XP is paid, in Update, ShowTurn or
        /// the coroutine itself.
        /// </summary>
        private bool checkHitProcces = false;

        [Separator("XP")]
        public Animator xpAnimator;
        public Text xpCounter;
        /// <summary>
        /// Multiplier read at the count divided by its category's maximum, e.g. a 5 s drift with
        /// driftMaxTime 10 reads the curve at 0.5.
        /// </summary>
        public AnimationCurve xpCurve;
        private Coroutine xpCotoutine;

        /// <summary>
        /// Fetches the vehicle before the first Update uses it, and hides every popup so that each
        /// one starts closed.
        /// </summary>
        void Start()
        {
            vehicle = SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller;
            driftAnimator.gameObject.SetActive(false);
            jumpAnimator.gameObject.SetActive(false);
            speedAnimator.gameObject.SetActive(false);
            xpAnimator.gameObject.SetActive(false);
            overTakeAnimator.gameObject.SetActive(false);
        }
        /// <summary>
        /// The order matters only for the shared SFXLoopPlaying flag and for the shared overtake
        /// slot used by turns; the overtake expiry runs last.
        /// </summary>
        void Update()
        {
            CheckDrift();
            CheckTurnBack();
            CheckTurnPolice();
            CheckJump();
            CheckSpeed();
            // checkHitProcces is set only while an overtake combo waits for its payout; a
            // collision then pays the current combo at once and resets it.
            if (checkHitProcces)
            {
                // A collision during a pending overtake payout pays the current count at once,
                // closes the popup and ends the combo.
                if (vehicle.collisionJustEnter && showOverTakeComboCoroutine != null)
                {
                    StopCoroutine(showOverTakeComboCoroutine);
                    showOverTakeComboCoroutine = null;
                    XpAdd(overTakeCounter, XpType.OverTake);
                    overTakeAnimator.gameObject.SetActive(false);
                    overTakeTimer.counterOverTake = 0;
                    checkHitProcces = false;
                }
            }
            overTakeTimer.UpdateOverTake();
        }

        #region Drift
        private void CheckDrift()
        {
            // Drifting and colliding falls through to the hide branch, exactly as not drifting
            // does.
            if (vehicle.DriftStateAuto || vehicle.DriftStateManual)
            {
                if (!vehicle.collisionJustEnter)
                {
                    // Samples every 10th frame and adds ten times the current deltaTime. At 60 fps
                    // that is about 0.167 s per sample, so about 1 s per 60 frames.
                    if (Time.frameCount % 10 != 0) return;
                    driftTimer += Time.deltaTime * 10f;
                    driftCounter.text = Truncate(driftTimer, 2) + " s";
                    // Color.Lerp clamps its factor, so past driftMaxTime the colour stays at the
                    // target colour.
                    Color newColor = Color.Lerp(driftStartColor, driftTargetColor, driftTimer / driftMaxTime);
                    driftCounter.color = driftTitle.color = driftLineImg.color = newColor;
                    // First sample of a drift: opens the popup, resets the gap timer and fixes the
                    // title and the XP type for the whole drift.
                    if (showDriftAnimate)
                    {
                        if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                        {
                            driftAnimator.gameObject.SetActive(true);
                            driftAnimator.Play("Show");
                            ShowHudSFX();
                        }
                        hideDriftAnimate = true;
                        showDriftAnimate = false;
                        driftDelayTimer = 0f;
                        driftCounterSFX = true;
                        if (vehicle.DriftStateAuto)
                        {
                            driftTitle.text = AUTODRIFT;
                            driftXpDirection = 1;
                        }
                        else
                        {
                            driftTitle.text = MANUALEDRIFT;
                            driftXpDirection = -1;
                        }
                    }
                    else if (driftCounterSFX)
                    {
                        if (!SFXLoopPlaying && DatabaseManager.Instance.CurrencyData.ShowHudFX)
                        {
                            CounterHudSFX(true);
                            SFXLoopPlaying = true;
                            driftCounterSFX = false;
                        }
                    }
                    return;
                }
            }
            {
                // Gap time accumulates only while a popup is open. It is reset only when a new
                // popup opens, so short gaps add up, and the drift keeps its count until the total
                // passes the delay.
                if (!showDriftAnimate) driftDelayTimer += Time.deltaTime;
                if (hideDriftAnimate && driftDelayTimer > delayToShowDriftState)
                {
                    if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                    {
                        driftAnimator.Play("Hide");
                        SFXLoopPlaying = false;
                        CounterHudSFX(false);
                        HideHudSFX();
                        driftCounter.text = "";
                    }
                    hideDriftAnimate = false;
                    showDriftAnimate = true;
                    // The XP is paid even with HUD effects off; the popup state is reset in either
                    // case.
                    XpAdd(driftTimer, driftXpDirection > 0 ? XpType.Drift_Auto : XpType.Drift_Pro);
                    driftTimer = 0f;
                }
            }
        }

        #endregion

        #region TurnBack

        /// <summary>
        /// Detects the edges of the vehicle's front turn-back state: the heading is stored when the
        /// state begins and compared with the heading when it ends.
        /// </summary>
        void CheckTurnBack()
        {
            if (vehicle.turnbackFrontState && startTurnBack180)
            {
                startPosTurn180 = vehicle.transform.forward;
                startTurnBack180 = false;
            }
            if (!vehicle.turnbackFrontState && !startTurnBack180)
            {
                endPosTurn180 = vehicle.transform.forward;
                var angle = Vector3.Angle(startPosTurn180, endPosTurn180);
                // Vector3.Angle gives 0–180 degrees, so with defaults only a heading change above
                // 120 degrees counts, and a collision on the ending frame cancels the reward.
                if (angle > degreeToAddTurnBackCombo && !vehicle.collisionJustEnter)
                {
                    decreasXpFactorTurnBack = decreasXpFactorTurnBack + decreasFactorPoliceTurn;
                    ShowTurn(XpType.Turnback180);
                }
                startTurnBack180 = true;
            }
        }
        /// <summary>
        /// Same edge detection for the back turn state, with a default threshold of 90 degrees.
        /// </summary>
        void CheckTurnPolice()
        {
            if (vehicle.turnBackBackState && startTurnPolice)
            {
                startPosTurnPolice = vehicle.transform.forward;
                startTurnPolice = false;
            }
            if (!vehicle.turnBackBackState && !startTurnPolice)
            {
                endPosTurnPolice = vehicle.transform.forward;
                var angle = Vector3.Angle(startPosTurnPolice, endPosTurnPolice);
                if (angle > degreeToAddTurnPoliceCombo && !vehicle.collisionJustEnter)
                {
                    // Each counted police turn raises the divisor, so later police turns pay less
                    // until ResetHUDFX restores 0.9.
                    decreasXpFactorPoliceTurn = decreasXpFactorPoliceTurn + decreasFactorPoliceTurn;
                    ShowTurn(XpType.PoliceTurnBack);
                }
                startTurnPolice = true;
            }
        }

        /// <summary>
        /// Takes over the shared popup slot; if an overtake combo was waiting for its payout, it is
        /// paid now so that its XP is not dropped.
        /// </summary>
        public void ShowTurn(XpType xpType)
        {
            if (showOverTakeComboCoroutine != null)
            {
                StopCoroutine(showOverTakeComboCoroutine);
                showOverTakeComboCoroutine = null;
                overTakeAnimator.gameObject.SetActive(false);
                // An overtake combo not yet paid is paid before its popup is replaced.
                if (checkHitProcces)
                {
                    XpAdd(overTakeCounter, XpType.OverTake);
                    overTakeTimer.counterOverTake = 0;
                    checkHitProcces = false;
                }
            }
            showOverTakeComboCoroutine = StartCoroutine(ShowTurnCombo(xpType));
        }
        /// <summary>
        /// Shows the turn title, then pays the turn after 2 s and hides the popup over 1 s before
        /// freeing the slot.
        /// </summary>
        IEnumerator ShowTurnCombo(XpType xpType)
        {
            if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
            {
                overTakeAnimator.gameObject.SetActive(true);
                overTakeAnimator.Play("Show");
                ShowHudSFX();
                // -1 stands for the police turn and 1 for the 180 turn; it maps back to the XP
                // type at payout.
                var directionValue = -1;
                switch (xpType)
                {
                    case XpType.PoliceTurnBack:
                        overTakeTitle.text = TURNBACKBACkDRIFT;
                        break;

                    case XpType.Turnback180:
                        overTakeTitle.text = "Turn 180";
                        directionValue = 1;
                        break;
                }
                Color newColor = overTakeStartColor;
                overTakeCounterTxt.color = overTakeTitle.color = overTakeLineImg.color = newColor;
                overTakeCounterTxt.text = "";

                yield return new WaitForSeconds(2f);
                // The count is 0 because both turn formulas ignore it and use their own divisors.
                XpAdd(0, directionValue > 0 ? XpType.Turnback180 : XpType.PoliceTurnBack);
                overTakeAnimator.Play("Hide");
                HideHudSFX();
                yield return new WaitForSeconds(1f);
                overTakeAnimator.gameObject.SetActive(false);
                showOverTakeComboCoroutine = null;
            }
            else
            {
                // With effects off, the turn is paid at once with no wait.
                XpAdd(0, xpType == XpType.Turnback180 ? XpType.Turnback180 : XpType.PoliceTurnBack);
            }
        }
        #endregion

        #region Jump
        /// <summary>
        /// Samples every 8th frame while airborne and shows the vehicle's reported jump length.
        /// </summary>
        private void CheckJump()
        {
            if (vehicle.jumpingState)
            {
                if (Time.frameCount % 8 != 0) return;
                jumplength = Truncate(vehicle.jumpingLength, 2);
                jumplengthCounter.text = jumplength + "m";
                Color newColor = Color.Lerp(jumpStartColor, jumpTargetColor, vehicle.jumpingLength / jumpMaxLength);
                jumplengthCounter.color = jumplengthTitle.color = jumpLineImg.color = newColor;
                if (showJumpAnimate)
                {
                    if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                    {
                        ShowHudSFX();
                        jumpAnimator.gameObject.SetActive(true);
                        jumpAnimator.Play("Show");
                    }
                    showJumpAnimate = false;
                    hideJumpAnimate = true;
                    jumpfixAnimate = true;
                    jumpDelayTimer = 0f;
                    // Example: a jump starting 15 units from the previous jump's start raises the
                    // divisor from 1 to 2, halving its XP; at 25 units the divisor returns to 1.
                    decreasXpFactorJump = Vector3.Distance(lastPosition, vehicle.transform.position) < limitOfJump ? decreasXpFactorJump + 1 : 1;
                    lastPosition = vehicle.transform.position;
                }
            }
            else
            {
                if (!showJumpAnimate) jumpDelayTimer += Time.deltaTime;
                // Plays the "Fixed" state once, on the first grounded frame after a sampled jump.
                if (jumpfixAnimate)
                {
                    jumpAnimator.Play("Fixed");
                    jumpfixAnimate = false;
                }
                if (hideJumpAnimate && jumpDelayTimer > delayToShowJumpState)
                {
                    if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                    {
                        HideHudSFX();
                        jumpAnimator.Play("Hide");
                    }
                    // Pays the last sampled length, then zeroes it so that the next jump starts
                    // fresh.
                    XpAdd(jumplength, XpType.Jump);
                    showJumpAnimate = true;
                    hideJumpAnimate = false;
                    jumplength = 0;
                }
            }
        }
        #endregion

        #region Speed
        /// <summary>
        /// Samples every 9th frame, adding nine times the current deltaTime. The title and XP type
        /// follow the latest flag on each sample, so the last one seen decides the payout.
        /// </summary>
        private void CheckSpeed()
        {
            if (vehicle.MaxSpeedHudFX || vehicle.NitroMaxSpeedHudFX)
            {
                if (Time.frameCount % 9 != 0) return;
                speedTimer += Time.deltaTime * 9f;
                speedCounter.text = Truncate(speedTimer, 2) + " s";
                Color newColor = Color.Lerp(speedStartColor, speedTargetColor, speedTimer / speedMax);
                speedCounter.color = speedTitle.color = speedLineImg.color = newColor;
                if (vehicle.MaxSpeedHudFX)
                {
                    speedTitle.text = SPEEDMAX;
                    speedXpDirection = 1;
                }
                else if (vehicle.NitroMaxSpeedHudFX)
                {
                    speedTitle.text = NITROSPEEDMAX;
                    speedXpDirection = -1;
                }
                if (showSpeedAnimate)
                {
                    if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                    {
                        ShowHudSFX();
                        speedAnimator.gameObject.SetActive(true);
                        speedAnimator.Play("Show");
                    }
                    showSpeedAnimate = false;
                    speedCounterSFX = true;
                    hideSpeedAnimate = true;
                    // The first sample only opens the popup; a later sample starts the loop sound.
                    return;
                }
                else if (speedCounterSFX)
                {
                    if (!SFXLoopPlaying)
                    {
                        if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                        {
                            CounterHudSFX(true);
                            SFXLoopPlaying = true;
                            speedCounterSFX = false;
                        }
                    }
                    return;
                }
            }
            else if (hideSpeedAnimate)
            {
                if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
                {
                    CounterHudSFX(false);
                    HideHudSFX();
                    speedAnimator.Play("Hide");
                    SFXLoopPlaying = false;
                }
                showSpeedAnimate = true;
                hideSpeedAnimate = false;
                XpAdd(speedTimer, speedXpDirection > 0 ? XpType.Speed_Max : XpType.Speed_Nitro);
                speedTimer = 0;
                speedCounter.text = "";
            }
        }

        #endregion

        #region OverTake

        /// <summary>
        /// Ignored during a collision or while the vehicle's OverTakeHudFX flag is off; otherwise
        /// it extends or starts the combo.
        /// </summary>
        public void AddOverTake(string titleName = "OverTake")
        {
            if (vehicle.collisionJustEnter) return;
            if (vehicle.OverTakeHudFX)
                overTakeTimer.AddComboOverTake(titleName);

        }

        /// <summary>
        /// Restarts the popup with the larger count. Stopping the earlier overtake coroutine drops
        /// its pending payout, so a combo is paid once, at its final count.
        /// </summary>
        public void ShowOverTake(int overTakeCounter, string titleName)
        {
            this.overTakeCounter = overTakeCounter;
            if (showOverTakeComboCoroutine != null)
            {
                StopCoroutine(showOverTakeComboCoroutine);
                showOverTakeComboCoroutine = null;
                overTakeAnimator.gameObject.SetActive(false);
            }
            showOverTakeComboCoroutine = StartCoroutine(ShowOverTakeComboCoroutine(titleName));
        }
        IEnumerator ShowOverTakeComboCoroutine(string titleName)
        {
            // The overtake sound plays even with HUD effects off.
            AudioManager.Instance.SFX.HudSFX.overTakeHudFX.PlayOneShot();
            if (DatabaseManager.Instance.CurrencyData.ShowHudFX)
            {
                checkHitProcces = true;
                overTakeAnimator.gameObject.SetActive(true);
                // Counts after the first play "Fixed" instead of replaying "Show", so the open
                // popup updates in place.
                if (overTakeCounter > 1)
                {
                    overTakeAnimator.Play("Fixed");
                    FixHudSFX();
                }
                else
                {
                    overTakeAnimator.Play("Show");
                    ShowHudSFX();
                }
                // The float cast avoids integer division: 5 of 10 gives 0.5 rather than 0.
                Color newColor = Color.Lerp(overTakeStartColor, overTakeTargetColor, (float)overTakeCounter / maxOverTakeCombo);
                overTakeCounterTxt.color = overTakeTitle.color = overTakeLineImg.color = newColor;
                overTakeTitle.text = titleName;
                overTakeCounterTxt.text = overTakeCounter.ToString();

                // Waits the same window TimerClass uses, so the payout lands about when the combo
                // expires.
                yield return new WaitForSeconds(overTakeTimer.overTakeRate);
                XpAdd(overTakeCounter, XpType.OverTake);
                checkHitProcces = false;
                overTakeAnimator.Play("Hide");
                HideHudSFX();
                yield return new WaitForSeconds(1f);
                overTakeAnimator.gameObject.SetActive(false);
                showOverTakeComboCoroutine = null;
            }
            else
            {
                // With effects off, the combo is paid without the popup once its window has
                // passed, as a new overtake in the window restarts this coroutine.
                checkHitProcces = true;
                yield return new WaitForSeconds(overTakeTimer.overTakeRate);
                XpAdd(overTakeCounter, XpType.OverTake);
                checkHitProcces = false;
                showOverTakeComboCoroutine = null;
            }
        }
        #endregion

        #region XP
        /// <summary>
        /// Stops any XP popup still on screen before scoring. The score is truncated to an int,
        /// e.g. 18.18 becomes 18, and a score of 0 or less shows nothing.
        /// </summary>
        void XpAdd(float counter, XpType type)
        {
            if (xpCotoutine != null)
            {
                StopCoroutine(xpCotoutine);
                xpAnimator.gameObject.SetActive(false);
                xpCotoutine = null;
            }
            int newXp = (int)CalculateXp(counter, type);
            if (newXp <= 0)
                return;

            // Only a free ride keeps a session XP total; a level has no free-ride manager.
            if (MonoBehaviourSinglton<Core.Managers.FreeRideManager>.Instance)
                MonoBehaviourSinglton<Core.Managers.FreeRideManager>.Instance.AddXpCache(newXp);
            // The amount is first added to the free-ride manager's total when that singleton
            // exists.
            xpCotoutine = StartCoroutine(XpCoroutine(newXp));
        }
        /// <summary>
        /// Shows the amount for 2 s, then hides it over 1 s before freeing the slot.
        /// </summary>
        IEnumerator XpCoroutine(int newXp)
        {
            xpAnimator.gameObject.SetActive(true);
            xpAnimator.Play("Show");
            XPHudSFX();
            xpCounter.text = "+ " + newXp + "  Xp";
            yield return new WaitForSeconds(2f);
            xpAnimator.Play("Hide");
            yield return new WaitForSeconds(1f);
            xpAnimator.gameObject.SetActive(false);
            xpCotoutine = null;
        }

        /// <summary>
        /// Each case scales the curve value by its own factors. Overtake example: count 3, max
        /// combo 10, factor 50 gives curve(0.3)·3·50·4/10 = 60·curve(0.3). Nitro uses the count
        /// only as the curve input, and the turns ignore it.
        /// </summary>
        float CalculateXp(float count, XpType type)
        {
            switch (type)
            {
                case XpType.Drift_Auto:
                    return xpCurve.Evaluate(count / driftMaxTime) * count * autoDriftXpFactor * vehicle.getSpeedFactor;
                case XpType.Drift_Pro:
                    return xpCurve.Evaluate(count / driftMaxTime) * count * proDriftXpFactor * vehicle.getSpeedFactor;
                case XpType.Jump:
                    return xpCurve.Evaluate(count / jumpMaxLength) * count * jumpXpFactor / decreasXpFactorJump;
                case XpType.Speed_Max:
                    return xpCurve.Evaluate(count / speedMax) * count * maxSpeedXpFactor * vehicle.getSpeedFactor;
                case XpType.Speed_Nitro:
                    return xpCurve.Evaluate(count / nitroMax) * nitroMaxXpFactor * vehicle.getSpeedFactor;
                case XpType.OverTake:
                    return xpCurve.Evaluate(count / maxOverTakeCombo) * count * overTakeXpFactor * (1 + count) / maxOverTakeCombo;
                case XpType.PoliceTurnBack:
                    return policeTurnXp / decreasXpFactorPoliceTurn;
                case XpType.Turnback180:
                    return turnBack180Xp / decreasXpFactorTurnBack;
                default:
                    return count;
            }
        }
        #endregion

        /// <summary>
        /// Closes every popup and restores the show/hide flags, the turn edge flags and the
        /// diminishing factors to their starting values. Running coroutines and the drift, speed
        /// and overtake counters are not touched.
        /// </summary>
        public void ResetHUDFX()
        {
            driftAnimator.gameObject.SetActive(false);
            jumpAnimator.gameObject.SetActive(false);
            speedAnimator.gameObject.SetActive(false);
            xpAnimator.gameObject.SetActive(false);
            overTakeAnimator.gameObject.SetActive(false);
            showSpeedAnimate = true; hideSpeedAnimate = false;
            showJumpAnimate = true; hideJumpAnimate = false;
            showDriftAnimate = true; hideDriftAnimate = false;

            startTurnBack180 = true;
            startTurnPolice = true;

            CounterHudSFX(false);

            decreasXpFactorJump = 1;
            lastPosition = Vector3.zero;
            decreasFactorPoliceTurn = 0.1f;
            decreasXpFactorPoliceTurn = .9f;
            decreasXpFactorTurnBack = .9f;
        }

        public void Turnoff(GameObject obj) { obj.SetActive(false); }

        /// <summary>
        /// Cuts toward zero instead of rounding, in double precision: (3.789, 2) gives 378.9, which
        /// truncates to 378, so 3.78; and -1.239 gives -1.23.
        /// </summary>
        public float Truncate(float value, int digits)
        {
            double mult = System.Math.Pow(10.0, digits);
            double result = System.Math.Truncate(mult * value) / mult;

            return (float)result;
        }

        /// <summary>
        /// One-shot HUD sounds played through the audio manager's HudSFX group.
        /// </summary>
        private void ShowHudSFX()
        {
            AudioManager.Instance.SFX.HudSFX.showHudFX.PlayOneShot();
        }

        private void FixHudSFX()
        {
            AudioManager.Instance.SFX.HudSFX.fixCounterHudFX.PlayOneShot();
        }

        private void HideHudSFX()
        {
            AudioManager.Instance.SFX.HudSFX.hideHudFX.PlayOneShot();
        }

        private void XPHudSFX()
        {
            AudioManager.Instance.SFX.HudSFX.XpHudFX.PlayOneShot();
        }

        private void CounterHudSFX(bool value)
        {
        }
    }
}
