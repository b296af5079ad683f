/*
 * Takes a screenshot of the game, saves it as a PNG in a fixed device pictures folder and the
 * gallery, and can open the native share sheet. Show sets per-capture options and the player-name
 * label. The button runs SnapshotProccess, which hides the button, pauses the game if it was
 * running, captures and saves, optionally shares, then after focusTime restores the UI and resumes
 * play only if it paused it.
 */
using PolicePatrol2;
using PolicePatrol2.Core.Managers;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    public class SnapshotPageController : MonoBehaviour
    {
        [SerializeField] GameObject root;
        [SerializeField] Button btn;
        [SerializeField] Text userName;
        [SerializeField] GameObject snapShotStuff;
        /// <summary>
        /// This is an absolute path on Android shared storage. It is created on each capture before
        /// writing.
        /// </summary>
        const string screeenshotPath = "/storage/emulated/0/Pictures/PolicePatrol2/";

        [SerializeField] float focusTime = 1;
        [SerializeField] string shareTtitle = "This is #GashtePolice2 ";
        [SerializeField, Multiline] string shareText = "Download #GashtePolice2 for free";
        bool isProcessing = false;
        bool SharePicture = true;
        bool newCameraDirecotrView = false;
        /// <summary>
        /// This records whether this capture paused the game, so a game that was already paused
        /// stays paused afterwards.
        /// </summary>
        bool forceResumeGame = false;

        void Awake()
        {

            ResetListener();
            Hide();
        }

        void ResetListener()
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(ApplySnapshot);
        }

        /// <summary>
        /// The options apply to the next capture. The name label is shown only when a username
        /// exists, and it prefers the profile name over the username.
        /// </summary>
        public void Show(bool CameraDirector = false, bool Share = true)
        {
            root.SetActive(true);
            snapShotStuff.SetActive(false);
            btn.gameObject.SetActive(true);
            SharePicture = Share;
            if (CameraDirector)
            {
                newCameraDirecotrView = true;
            }
            else
            {
                newCameraDirecotrView = false;
            }
            // Without a name label the options are already stored, so returning here still leaves
            // the page usable.
            if (!userName)
                return;
            if (!string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.username))
            {
                userName.gameObject.SetActive(true);
                if (!string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.name))
                {
                    userName.text = DatabaseManager.Instance.ProfileData.name.ToPersian(50);
                }
                else
                {
                    userName.text = DatabaseManager.Instance.ProfileData.username.ToPersian(50);
                }


            }
            else
            {
                userName.gameObject.SetActive(false);
            }


        }
        public void Hide()
        {
            root.SetActive(false);
        }
        void ApplySnapshot()
        {
            StartCoroutine(SnapshotProccess());
        }

        IEnumerator SnapshotProccess()
        {
            // On Android a denied write permission aborts the capture before any UI change,
            // leaving the button visible.
            if (OSHelper.IsAndroidDevice && (!AndroidPermissions.Request_Permission("android.permission.WRITE_EXTERNAL_STORAGE")))
            {
                yield break;
            }
            AudioManager.Instance.SFX.cameraShutter.PlayOneShot();
            if (newCameraDirecotrView)
            {
                MonoBehaviourSingletonAwake<VehicleCameraController>.Instance.DirectorCameraOn(Vector3.zero, 0, 0, Random.Range(5, 30), true);
            }
            btn.gameObject.SetActive(false);
            snapShotStuff.SetActive(true);
            // The assignment is intended: it stores whether the game was running and pauses it in
            // that case.
            if (forceResumeGame = !TimeManager.PauseGameState)
            {
                TimeManager.PauseGame();
            }

            isProcessing = true;
            // The short real-time wait lets the overlay and director camera appear. ReadPixels
            // then runs at end of frame, after rendering has finished.
            yield return new WaitForSecondsRealtime(.05f);
            Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
            yield return new WaitForEndOfFrame();
            screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenTexture.Apply();
            byte[] dataToSave = screenTexture.EncodeToPNG();
            // The texture is released right after encoding, and only the PNG bytes are kept.
            Destroy(screenTexture);
            Directory.CreateDirectory(screeenshotPath); // ensure screenshot directory exists

            // The file is named from the current vehicle's name and a local timestamp, so captures
            // taken in different seconds get different files.
            var destination = Path.Combine(screeenshotPath, "PolicePatrol2_" + DatabaseManager.Instance.VehiclesData.vehicleNow.name + "_" + System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
            File.WriteAllBytes(destination, dataToSave);
            NativeGallery.SaveToGallery(destination);

            yield return new WaitForSecondsRealtime(.1f);
            yield return new WaitForEndOfFrame();
            // Sharing is skipped in the editor. On Android it also needs READ_PHONE_STATE, and a
            // refusal is only logged.
            if (!Application.isEditor && SharePicture)
            {
                if (OSHelper.IsAndroidDevice)
                {
                    if (!AndroidPermissions.Request_Permission("android.permission.READ_PHONE_STATE"))
                    {
                        Console.Log("Need Android Permission: android.permission.READ_PHONE_STATE");
                    }
                    else
                    {
                        new NativeShare().AddFile(destination).SetSubject(shareTtitle).SetText(shareText).Share();

                    }
                }
                else
                    new NativeShare().AddFile(destination).SetSubject(shareTtitle).SetText(shareText).Share();

            }

            // After focusTime the overlay is hidden. While the vehicle HUD is showing, the capture
            // button stays hidden; otherwise the page and button are shown again.
            yield return new WaitForSecondsRealtime(focusTime);
            isProcessing = false;
            snapShotStuff.SetActive(false);
            if (MonoBehaviourUI<VehicleControlHUDController>.Instance && MonoBehaviourUI<VehicleControlHUDController>.Instance.show)
            {
                btn.gameObject.SetActive(false);
            }
            else
            {
                root.SetActive(true);
                btn.gameObject.SetActive(true);
            }
            if (forceResumeGame)
            {
                TimeManager.ResumeGame();
            }

        }
    }
}
