/*
 * Shows, hides and re-skins one scene object to match the quality level saved in the player's
 * profile. On its first Start the object registers itself in GameManager's ObjectsList. It then
 * checks visibility against the last level it applied and, if the profile holds a different level,
 * calls SetQuality. SetQuality swaps in the material and mesh assigned for that level and records
 * it in tempQuality, so later calls with an unchanged profile return early. OnEnable repeats only
 * the visibility check, and TurnOnLight toggles the spotRoot child on its own.
 */
using UnityEngine;
using PolicePatrol2.Core.Managers;

namespace PolicePatrol2.Core.Managers
{
    public class QualityController : MonoBehaviour
    {
        /// <summary>
        /// Lowest quality level at which this object is shown; SetActiveCheck compares the integer
        /// values of the levels.
        /// </summary>
        [SerializeField]
        DatabaseManager.ProfileDataClass.QualityTypeEnum SetActiveQuality;

        /// <summary>
        /// Last quality level applied to the renderer. It starts at Normal, so nothing is swapped
        /// when the profile also says Normal.
        /// </summary>
        DatabaseManager.ProfileDataClass.QualityTypeEnum tempQuality = DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal;
        /// <summary>
        /// Keeps the GameManager registration to one time and stops OnEnable from acting before
        /// Start has run.
        /// </summary>
        bool firstStart = true;

        [SerializeField]
        ShaderQuality materials;
        [SerializeField]
        MeshQuality meshes;
        [SerializeField]
        Textures textures;

        /// <summary>
        /// Material for each quality level. A null slot leaves the renderer's current material in
        /// place.
        /// </summary>
        [System.Serializable] public struct ShaderQuality
        {
            public Material materialLow;
            public Material materialNormal;
            public Material materialHigh;
        }

        /// <summary>
        /// Mesh for each quality level. A null slot leaves the MeshFilter's current mesh in place.
        /// </summary>
        [System.Serializable] public struct MeshQuality
        {
            public Mesh meshLow;
            public Mesh meshNormal;
            public Mesh meshHigh;
        }

        [System.Serializable] public struct Textures
        {
            public Texture normal, night, rainy, snow;
        }

        public bool lightMode;

        public GameObject spotRoot;

        private void Start()
        {
            // Unity calls OnEnable before Start, so the first OnEnable sees firstStart still true
            // and does nothing.
            if (firstStart)
            {
                GameManager.Instance.ObjectsList.Add(this);
                firstStart = false;
            }
            // Visibility is checked against the level already applied, before any swap happens.
            SetActiveCheck((int)tempQuality);

            if (tempQuality == DatabaseManager.Instance.ProfileData.QualityType) return;

            // Only the three named levels call SetQuality; any other profile value leaves the
            // object unchanged.
            switch (DatabaseManager.Instance.ProfileData.QualityType)
            {
                case (DatabaseManager.ProfileDataClass.QualityTypeEnum.Low):
                    {
                        SetQuality((int)DatabaseManager.ProfileDataClass.QualityTypeEnum.Low);
                        break;
                    }

                case (DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal):
                    {
                        SetQuality((int)DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal);
                        break;
                    }

                case (DatabaseManager.ProfileDataClass.QualityTypeEnum.High):
                    {
                        SetQuality((int)DatabaseManager.ProfileDataClass.QualityTypeEnum.High);
                        break;
                    }
            }
        }

        private void OnEnable()
        {
            // Re-enabling the object re-checks visibility against the profile level. It can turn
            // the object straight back off if that level is too low.
            if (!firstStart) SetActiveCheck((int)DatabaseManager.Instance.ProfileData.QualityType);
        }

        public void SetQuality(int QualityIndex)
        {
            // Returns when the last applied level already equals the profile level, whatever
            // QualityIndex is.
            if (tempQuality == DatabaseManager.Instance.ProfileData.QualityType) return;
            SetActiveCheck(QualityIndex);
            switch (QualityIndex)
            {
                case (int)DatabaseManager.ProfileDataClass.QualityTypeEnum.Low:
                    {
                        if (materials.materialLow) GetComponent<Renderer>().material = materials.materialLow;
                        if (meshes.meshLow) GetComponent<MeshFilter>().mesh = meshes.meshLow;
                        tempQuality = DatabaseManager.ProfileDataClass.QualityTypeEnum.Low;

                        break;
                    }

                case (int)DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal:
                    {
                        if (materials.materialNormal) GetComponent<Renderer>().material = materials.materialNormal;
                        if (meshes.meshNormal) GetComponent<MeshFilter>().mesh = meshes.meshNormal;
                        tempQuality = DatabaseManager.ProfileDataClass.QualityTypeEnum.Normal;
                        break;
                    }

                case (int)DatabaseManager.ProfileDataClass.QualityTypeEnum.High:
                    {
                        if (materials.materialHigh) GetComponent<Renderer>().material = materials.materialHigh;
                        if (meshes.meshHigh) GetComponent<MeshFilter>().mesh = meshes.meshHigh;
                        tempQuality = DatabaseManager.ProfileDataClass.QualityTypeEnum.High;
                        break;
                    }

                // Unknown indices fall back to the Normal assets but leave tempQuality unchanged.
                default:
                    {
                        if (materials.materialNormal) GetComponent<Renderer>().material = materials.materialNormal;
                        if (meshes.meshNormal) GetComponent<MeshFilter>().mesh = meshes.meshNormal;
                        break;
                    }
            }
        }

        void SetActiveCheck(int qualityLevel)
        {
            // Example: if SetActiveQuality casts to 2 and qualityLevel is 1, the object is
            // deactivated; with a level of 2 or more it is shown.
            if ((int)SetActiveQuality <= qualityLevel) gameObject.SetActive(true);
            else gameObject.SetActive(false);
        }

        public void TurnOnLight(bool value)
        {
            // spotRoot must be assigned before this is called.
            spotRoot.SetActive(value);
        }
    }
}
